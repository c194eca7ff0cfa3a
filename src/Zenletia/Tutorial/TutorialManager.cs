using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Tutorial
{
	/// <summary>
	/// The practice boards of the tutorial scene ("UI Root/TutorialManager"), one for each tutorial
	/// under "Type". Their TutorialBlocks report presses here: a released block is selected, and a
	/// second block of the same shape clears the pair (a different shape takes the selection
	/// over). When no block is left the player goes back to the world map.
	/// </summary>
	public class TutorialManager : MonoBehaviour
	{
		private static readonly Color SELECTED = new Color(0.6f, 0.6f, 0.6f);

		private List<TutorialBlock> blocks = new List<TutorialBlock>();
		private TutorialBlock pressed;
		private TutorialBlock selected;

		private void Start()
		{
			// The board of the tutorial asked for (SharedData.tutorialType; NONE is the basic
			// one) is the child of "Type" named after it; the other boards are hidden. A first
			// showing counts as shown; a replay from the tutorial list does not.
			TutorialType type = SharedData.instance.tutorialType;
			foreach (Transform board in transform.Find("Type"))
				board.gameObject.SetActive(board.name == type.ToString());
			if (!SharedData.instance.tutorialReplay && !ZenleTiaUtils.IsShowedTutorial(type))
				ZenleTiaUtils.SetShowedTutorial(type);
			SharedData.instance.tutorialReplay = false;

			blocks.AddRange(GetComponentsInChildren<TutorialBlock>());
			foreach (TutorialBlock block in blocks)
				block.Show();
		}

		public void OnPressBlock(GameObject go)
		{
			pressed = go.GetComponent<TutorialBlock>();
		}

		public void OnReleaseBlock(GameObject go)
		{
			TutorialBlock block = go.GetComponent<TutorialBlock>();
			if (block == null || block != pressed)
				return;
			pressed = null;

			if (selected == null)
			{
				Select(block);
			}
			else if (selected == block)
			{
				Deselect();
			}
			else if (selected.shape == block.shape)
			{
				TutorialBlock first = selected;
				Deselect();
				Clear(first);
				Clear(block);
				if (blocks.Count == 0)
					SceneManager.instance.GoToScene("World", null);
			}
			else
			{
				Deselect();
				Select(block);
			}
		}

		private void Select(TutorialBlock block)
		{
			selected = block;
			block.frame.color = SELECTED;
		}

		private void Deselect()
		{
			if (selected != null)
				selected.frame.color = Color.white;
			selected = null;
		}

		private void Clear(TutorialBlock block)
		{
			block.Hide();
			blocks.Remove(block);
		}
	}
}
