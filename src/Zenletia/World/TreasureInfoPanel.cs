/*
 * Runs a paged treasure browser. Awake finds the child containers by path, attaches the gauge,
 * viewer, story window, arrow, tutorial and two tab components to them, and records each widget's
 * starting Y. Init must run after Awake and before any display call: it picks the treasure list by
 * type, and every display path indexes _list at _currentIndex. Arrow buttons and displayItem
 * change the index and call _updateItem, which pushes the current id to the viewer, gauge and page
 * label and raises onChangedItem. Page moves that start in the viewer come back through
 * _onMovePage instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class TreasureInfoPanel : MonoBehaviour
	{
		public delegate void __onChangedItem(string sItemCode);
		public delegate void __onClickTab(int nIndex);

		/// <summary>
		/// Raised with the id of the shown item after each page change from _updateItem or
		/// _onMovePage; may be left null.
		/// </summary>
		public __onChangedItem onChangedItem;
		/// <summary>
		/// Receives the clicked tab index, but only while _enableTab is true.
		/// </summary>
		public __onClickTab onClickTab;
		List<Treasure>  _list;
		UILabel         _label_page;
		Button          _btn_prev;
		Button          _btn_next;
		Button          _btn_tutorial;

		RadioButton     _tab_0;
		RadioButton     _tab_1;

		TreasureGuage      _guage;
		TreasureStoryWindow _storyWindow;
		TreasureItemMain   _treasureViewer;

		GameObject[] _arr_tintTargets;

		/// <summary>
		/// Index into _list; the arrow handlers and _onMovePage keep it within 0..Count-1, and Init
		/// resets it to 0.
		/// </summary>
		int _currentIndex;
		/// <summary>
		/// Six Y positions set in Awake, in this order: viewer, prev, next, gauge, tab 0, tab 1;
		/// tweenShake reads them by these indices.
		/// </summary>
		float[]  _originPosY;

		/// <summary>
		/// Mirrors the last EnableTouch value and gates _onClickTab.
		/// </summary>
		bool  _enableTab = true;

		public void OnDestroy()
		{
			// Undoes, through the static manager, the tab group registered in Awake with SetGroup.
			MGRRadioButtons.Reset();
		}

		public void Init(TreasureType type){
			// MAGIC_MATCH and NONE both browse the magic list; any other type browses the reward
			// list.
			if (type == TreasureType.MAGIC_MATCH || type == TreasureType.NONE) {
				_list = TreasureInspector.instance.magicTreasureList;
			} else {
				_list = TreasureInspector.instance.rewardTreasureList;
			}

			// Tab 0 is on only for NONE, so MAGIC_MATCH shows the magic list with tab 1 on.
			if (type == TreasureType.NONE) {
				_tab_0.On();
				_tab_1.Off();
			} else {
				_tab_0.Off();
				_tab_1.On();
			}
			_tab_0.activateOnOff = false;
			_tab_1.activateOnOff = false;

			// Init does not refresh the label, gauge or arrows; a later Show, displayItem or
			// paging call does that.
			_currentIndex = 0;

			_treasureViewer.init(type);
			// The viewer reports page moves here; _onMovePage does not call movePage back, because
			// the viewer already moved.
			_treasureViewer.OnMovePage = new TreasureItemMain.__OnMovePage(_onMovePage);
		}

		public void Awake()
		{
			// Each path must exist under this object: Find returns null otherwise, and the
			// .gameObject access throws.
			_guage             = transform.Find("ContainerGuage").gameObject.AddComponent<TreasureGuage>();
			_treasureViewer    = transform.Find("ContainerItemMain").gameObject.AddComponent<TreasureItemMain>();
			_storyWindow       = transform.Find("ContainerStory").gameObject.AddComponent<TreasureStoryWindow>();
			_btn_prev          = transform.Find("BtnPrev").gameObject.AddComponent<Button>();
			_btn_next          = transform.Find("BtnNext").gameObject.AddComponent<Button>();
			_btn_tutorial      = transform.Find("BtnTutorial").gameObject.AddComponent<Button>();

			_tab_0             = transform.Find("ContainerTab/Tab_0").gameObject.AddComponent<RadioButton>();
			_tab_1             = transform.Find("ContainerTab/Tab_1").gameObject.AddComponent<RadioButton>();

			// Tab clicks are added with +=, while the buttons below assign with =, which replaces
			// any earlier handler.
			_tab_0.OnMouseClick += _onClickTab;
			_tab_1.OnMouseClick += _onClickTab;
			// The tab objects must also carry a Button, or GetComponent returns null here.
			_tab_0.GetComponent<Button>().soundOnPress = "treasure_tap";
			_tab_1.GetComponent<Button>().soundOnPress = "treasure_tap";

			// The radio group is keyed by this object's name.
			MGRRadioButtons.SetGroup(gameObject.name, new RadioButton[]{_tab_0, _tab_1});

			_btn_prev.OnMouseClick       = _displayPrevItem;
			_btn_next.OnMouseClick       = _displayNextItem;
			_btn_tutorial.OnMouseClick   = _showTutorial; 

			_storyWindow.visible                   = false;
			_treasureViewer.OnClickItem            = _toggleDisplayStoryWindow;

			// Captured before any tween runs, so a later shake settles back on the layout
			// positions rather than on a mid-tween position.
			_originPosY = new float[6];
			_originPosY[0] = _treasureViewer.transform.localPosition.y;
			_originPosY[1] = _btn_prev.transform.localPosition.y;
			_originPosY[2] = _btn_next.transform.localPosition.y;
			_originPosY[3] = _guage.transform.localPosition.y;
			_originPosY[4] = _tab_0.transform.localPosition.y;
			_originPosY[5] = _tab_1.transform.localPosition.y;

			_label_page                              = transform.Find("LabelPage").GetComponent<UILabel>();
		}
		

		/// <summary>
		/// Linear scan in which the last matching id wins; if no id matches, the index stays put
		/// and the current item is redrawn.
		/// </summary>
		public void displayItem(string sItemCode){
			for(int i = 0;i < _list.Count;i++){
				if(_list[i].id == sItemCode){
					_currentIndex = i;
				}
			}
			_updateItem();
		}

		public void Deactivate()
		{
			// Resets the viewer to the current id (undoing the dim set by the story window),
			// closes the story and hides particles.
			string sItemCode = _list[_currentIndex].id;
			_treasureViewer.treasureID = sItemCode;
			_storyWindow.visible = false;
			VisibleParticle(false);
		}

		public void Show()
		{
			_updateItem();
		}

		public bool tweenShake
		{
			set
			{
				// True ping-pongs each widget 5 units off its stored Y over 0.05 s. The viewer,
				// prev and tab 0 move up, and next, gauge and tab 1 move down. X keeps its current
				// value and Z is forced to 0.
				if(value == true)
				{
					TweenPosition tweenPos = TweenPosition.Begin(_treasureViewer.gameObject, 0.05f, new Vector3(_treasureViewer.transform.localPosition.x, _originPosY[0] + 5, 0));
					tweenPos.style = UITweener.Style.PingPong;

					tweenPos = TweenPosition.Begin(_btn_prev.gameObject, 0.05f, new Vector3(_btn_prev.transform.localPosition.x, _originPosY[1] + 5, 0));
					tweenPos.style = UITweener.Style.PingPong;

					tweenPos = TweenPosition.Begin(_btn_next.gameObject, 0.05f, new Vector3(_btn_next.transform.localPosition.x, _originPosY[2] - 5, 0));
					tweenPos.style = UITweener.Style.PingPong;

					tweenPos = TweenPosition.Begin(_guage.gameObject, 0.05f, new Vector3(_guage.transform.localPosition.x, _originPosY[3] - 5, 0));
					tweenPos.style = UITweener.Style.PingPong;

					tweenPos = TweenPosition.Begin(_tab_0.gameObject, 0.05f, new Vector3(_tab_0.transform.localPosition.x, _originPosY[4] + 5, 0));
					tweenPos.style = UITweener.Style.PingPong;

					tweenPos = TweenPosition.Begin(_tab_1.gameObject, 0.05f, new Vector3(_tab_1.transform.localPosition.x, _originPosY[5] - 5, 0));
					tweenPos.style = UITweener.Style.PingPong;
				}
				else
				{
					// False tweens every widget once back to its stored Y.
					TweenPosition tweenPos = TweenPosition.Begin(_treasureViewer.gameObject, 0.05f, new Vector3(_treasureViewer.transform.localPosition.x, _originPosY[0], 0));
					tweenPos.style = UITweener.Style.Once;

					tweenPos = TweenPosition.Begin(_btn_prev.gameObject, 0.05f, new Vector3(_btn_prev.transform.localPosition.x, _originPosY[1], 0));
					tweenPos.style = UITweener.Style.Once;

					tweenPos = TweenPosition.Begin(_btn_next.gameObject, 0.05f, new Vector3(_btn_next.transform.localPosition.x, _originPosY[2], 0));
					tweenPos.style = UITweener.Style.Once;

					tweenPos = TweenPosition.Begin(_guage.gameObject, 0.05f, new Vector3(_guage.transform.localPosition.x, _originPosY[3], 0));
					tweenPos.style = UITweener.Style.Once;

					tweenPos = TweenPosition.Begin(_tab_0.gameObject, 0.05f, new Vector3(_tab_0.transform.localPosition.x, _originPosY[4], 0));
					tweenPos.style = UITweener.Style.Once;

					tweenPos = TweenPosition.Begin(_tab_1.gameObject, 0.05f, new Vector3(_tab_1.transform.localPosition.x, _originPosY[5], 0));
					tweenPos.style = UITweener.Style.Once;
				}
			}
		}

		public void VisibleParticle(bool val)
		{
			_treasureViewer.VisibleParticle(val);
		}

		public bool EnableTouch
		{
			// Write-only. It covers the tabs and the three buttons, not the viewer's own item
			// click or page moves.
			set
			{
				_tab_0.enable = value;
				_tab_1.enable = value;
				_btn_next.enable = value;
				_btn_prev.enable = value;
				_btn_tutorial.enable = value;

				_enableTab = value;
			}
		}

		void _onClickTab(int nIndex)
		{
			// Before forwarding, the viewer is reset to the current id and the story window is
			// closed, so the target tab opens in a clean state.
			if (onClickTab == null || _enableTab == false) return;

			string sItemCode = _list[_currentIndex].id;
			_treasureViewer.treasureID = sItemCode;
			_storyWindow.visible = false;

			onClickTab(nIndex);
		}

		/// <summary>
		/// In-place bubble sort by ascending order. A swap happens only when the earlier entry's
		/// order is strictly greater, so equal orders keep their sequence. Orders 3,1,2 become
		/// 1,3,2 and then 1,2,3.
		/// </summary>
		void _sort(List<Treasure> list)
		{
			int nIndex1 = 0;
			int nIndex2 = 0;
			Treasure tmp;

			for (int i = 0; i < list.Count; i++)
			{
				// After pass i, the last i+1 slots already hold the largest orders, so the inner
				// bound shrinks.
				for (int j = 0; j < list.Count - i - 1; j++)
				{
					nIndex1 = list[j].order;
					nIndex2 = list[j+1].order;

					if (nIndex1 > nIndex2)
					{
						tmp = list[j];
						list[j] = list[j+1];
						list[j+1] = tmp;
					}
				}
			}
		}

		void _showTutorial()
		{
			ZenleTiaUtils.ShowTutorialPagesLayer(Tutorial.TutorialPagesLayer.TutorialType.TREASURE, () => {}, false);
		}

		void _hideTutorial()
		{
			SceneManager.instance.HideLayer();
		}

		/// <summary>
		/// Shows both arrows and then hides the ones at the ends. With Count 1 and index 0, both
		/// are hidden; with Count 5 and index 4, only next is hidden.
		/// </summary>
		void _displayArrowBtns()
		{
			_btn_prev.gameObject.SetActive(true);
			_btn_next.gameObject.SetActive(true);


			if (_currentIndex >= _list.Count - 1)
			{
				_btn_next.gameObject.SetActive(false);
			}

			if (0 >= _currentIndex)
			{
				_btn_prev.gameObject.SetActive(false);
			}

		}

		void _onMovePage(int nIndex)
		{
			// Out-of-range or unchanged indices are ignored, so a repeated page raises no
			// onChangedItem.
			if (0 > nIndex || _list.Count - 1 < nIndex) return;
			if (_currentIndex == nIndex) return;
			_currentIndex = nIndex;
			// One-based display: index 2 of 5 reads "3/5".
			_label_page.text = "" + (_currentIndex + 1) + "/" + _list.Count + "";
			
			string sItemCode = _list[_currentIndex].id;

			_storyWindow.visible          = false;
			_treasureViewer.treasureID    = sItemCode;
			_guage.treasureID             = sItemCode;
			_displayArrowBtns();

			if (onChangedItem != null)
			{
				onChangedItem(_list[_currentIndex].id);
			}
		}

		void _updateItem()
		{
			// Expects a non-empty _list; with zero items, the index access below throws.
			_label_page.text = "" + (_currentIndex + 1) + "/" + _list.Count + "";
			
			string sItemCode = _list[_currentIndex].id;

			_storyWindow.visible          = false;
			_treasureViewer.treasureID    = sItemCode;
			// Unlike _onMovePage, this path drives the viewer to the page itself.
			_treasureViewer.movePage(_currentIndex);
			_guage.treasureID             = sItemCode;
			_displayArrowBtns();

			if (onChangedItem != null)
			{
				onChangedItem(_list[_currentIndex].id);
			}
		}

		void _displayNextItem()
		{

			// Increments first and then clamps. At the last item, Count 5 and index 4 become 5 and
			// then 4 again, and the same item is redrawn.
			if ((_currentIndex+=1) >= _list.Count)
			{
				_currentIndex=_list.Count - 1;
			}

			_updateItem();
		}

		void _displayPrevItem()
		{
			// Same clamp at the start: index 0 becomes -1 and then 0.
			if((_currentIndex-=1) < 0)
			{
				_currentIndex = 0;
			}

			_updateItem();
		}

		void _toggleDisplayStoryWindow()
		{
			Treasure treasureData              = _list[_currentIndex];
			_storyWindow.treasureID            = treasureData.id;
			_storyWindow.visible               = !_storyWindow.visible;
			SoundManager.instance.PlaySound("treasure_scroll_1", false);
			// Opening the story dims the viewer. Closing it runs _updateItem, which restores the
			// viewer id and raises onChangedItem again.
			if (_storyWindow.visible)
				_treasureViewer.dimTreasure = true;
			else
				_updateItem();

			// Particles show only while the story window is closed.
			VisibleParticle(!_storyWindow.visible);
		}
	}
}
