using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The big picture of the treasure shown in the treasure browser, dimmed while the player has
	/// none of it. A tap opens its story (OnClickItem); a sideways swipe asks for the next or
	/// previous page (OnMovePage with the new index).
	/// </summary>
	public class TreasureItemMain : MonoBehaviour
	{
		public delegate void __OnMovePage(int nIndex);
		public delegate void __OnClickItem();

		public __OnMovePage OnMovePage;
		public __OnClickItem OnClickItem;

		private const float SWIPE_DISTANCE = 80f;
		private static readonly Color DIM_COLOR = new Color(0.3f, 0.3f, 0.3f);

		private List<Treasure> _list;
		private int _index;
		private string _treasureID;
		private float _dragX;
		private bool _dragged;

		public void init(TreasureType type)
		{
			// NONE uses the magic list, the same as MAGIC_MATCH.
			_list = (type == TreasureType.MAGIC_MATCH || type == TreasureType.NONE)
				? TreasureInspector.instance.magicTreasureList
				: TreasureInspector.instance.rewardTreasureList;
			// init resets the index but shows no treasure until movePage or treasureID is called.
			_index = 0;
		}

		public string treasureID
		{
			get { return _treasureID; }
			set
			{
				_treasureID = value;
				UITexture texture = transform.Find("Treasure").GetComponent<UITexture>();
				texture.mainTexture = TreasureInspector.instance.GetTextureLarge(value);
				// The picture is dimmed when the player owns none of this treasure.
				dimTreasure = TreasureInspector.instance.GetMyTreasure(value) == null;
			}
		}

		public bool dimTreasure
		{
			set { transform.Find("Treasure").GetComponent<UITexture>().color = value ? DIM_COLOR : Color.white; }
		}

		public void movePage(int nIndex)
		{
			// The index is stored even when out of range, but the picture then stays as it was.
			_index = nIndex;
			if (_list != null && nIndex >= 0 && nIndex < _list.Count)
				treasureID = _list[nIndex].id;
		}

		public void VisibleParticle(bool val)
		{
			transform.Find("Particle").gameObject.SetActive(val);
		}

		void OnPress(bool isPressed)
		{
			if (isPressed)
			{
				// Each press starts a new drag measurement.
				_dragX = 0f;
				_dragged = false;
				return;
			}
			// A swipe needs a net horizontal drag of at least 80. Moving back and forth cancels
			// out.
			if (!_dragged || Mathf.Abs(_dragX) < SWIPE_DISTANCE)
				return;

			// A drag to the left goes to the next page, a drag to the right to the previous one.
			int next = _dragX < 0 ? _index + 1 : _index - 1;
			// Paging stops at both ends of the list; it does not wrap.
			if (_list == null || next < 0 || next >= _list.Count)
				return;
			movePage(next);
			if (OnMovePage != null)
				OnMovePage(next);
		}

		void OnDrag(Vector2 delta)
		{
			_dragged = true;
			_dragX += delta.x;
		}

		void OnClick()
		{
			// Any drag since the last press, however short, stops the tap from opening the story.
			if (_dragged)
				return;
			if (OnClickItem != null)
				OnClickItem();
		}
	}
}
