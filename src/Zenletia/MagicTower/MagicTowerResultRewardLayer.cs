/*
 * Shows a result popup that lists either the area-clear rewards or the final all-clear rewards,
 * chosen by SharedData.isMagicTowerAreaRewardReceived. Initialize takes the opening
 * MagicTowerUIManager in param[0], adds one reward item per entry to the grid, sets the title,
 * speech text and spine, then slides the layer in. Closing chains the next step: when both flags
 * are set, the area popup reopens this same layer for the final rewards; otherwise it asks the
 * manager to play its open-area event.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using Zenletia.Support;
using static Zenletia.Model.QuestWorld;

namespace Zenletia.MagicTower
{
	public class MagicTowerResultRewardLayer : LayerManager
	{
		private UIPanel rootPanel;

		public GameObject _titleTower;
		public GameObject _titleArea;
		public UILabel _SpeakZenleTia;
		public GameObject _spineAreaClear;
		public GameObject _spineAllClear;

		public MagicTowerUIManager _nextStageItem;

		public UIGrid _grid;

		public StringBuilder _builder = new StringBuilder();

		public override void Initialize(object[] param)
		{
			// param must be non-null with at least one element; a non-manager value becomes null
			// through the as cast.
			if(param[0] != null)
			{
				_nextStageItem = param[0] as MagicTowerUIManager;
			}

			base.Initialize(param);

			SetRewardIcon();

			// The same flag chooses the reward list in SetRewardIcon, so the texts and the items
			// always describe the same reward set.
			if(SharedData.instance.isMagicTowerAreaRewardReceived)
			{
				_SpeakZenleTia.text = ScriptLocalization.Get("Text.Tower.AreaClear");
				_titleTower.SetActive(false);
				_titleArea.SetActive(true);
				_spineAreaClear.SetActive(true);
			}
			else
			{
				_SpeakZenleTia.text = ScriptLocalization.Get("Text.Tower.AllClear");
				_titleTower.SetActive(true);
				_titleArea.SetActive(false);
				_spineAllClear.SetActive(true);
			}

			Show();
		}

		void SetRewardIcon()
		{
			_builder.Remove(0, _builder.Length);

			List<CommonRewardView> rewards = new List<CommonRewardView>();
			int count = 0;

			if(SharedData.instance.isMagicTowerAreaRewardReceived)
			{
				count = SharedData.instance.magicTowerArenaRewards.Count;
				rewards = SharedData.instance.magicTowerArenaRewards;
			}
			else
			{
				count = SharedData.instance.magicTowerFinalRewards.Count;
				rewards = SharedData.instance.magicTowerFinalRewards;
			}

			// One prefab instance is added per reward, so an empty list leaves the grid empty.
			for(int i = 0; i < count; i++)
			{
				GameObject rewardItem = NGUITools.AddChild(_grid.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("magictower", "MagicTowerResultRewardItem", true));
				rewardItem.GetComponent<MagicTowerRewardItem>().SetIcon(rewards[i]);
			}

			// Lays out the newly added children.
			_grid.Reposition();
		}

		protected override void GetRefObject()
		{
			rootPanel = GetComponent<UIPanel>();
		}

		void Show()
		{
			Hashtable args = new Hashtable();
			args.Add("direction", LayerManager.Direction.TOP);
			args.Add("duration", 0.3f);
			Show(null, args);
		}

		public void OnClickClose()
		{
			Close();
		}

		void Close()
		{
			// The flags are read only after the layer is hidden. Example with both flags true: the
			// area popup closes, the area flag is cleared and this layer reopens; the new instance
			// sees only the final flag and lists the final rewards; closing that clears the final
			// flag.
			SceneManager.instance.HideLayer(() =>
			{
				if(SharedData.instance.isMagicTowerAreaRewardReceived)
				{
					SharedData.instance.isMagicTowerAreaRewardReceived = false;

					if(SharedData.instance.isMagicTowerFinalRewardReceived)
					{
						// The manager is passed on so that a reopened popup can still reach it.
						SceneManager.instance.ShowLayer("MagicTowerResultRewardLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _nextStageItem }, null);
					}
					else
					{
						_nextStageItem.ShowOpenAreaEvent();
					}
				}
				else if(SharedData.instance.isMagicTowerFinalRewardReceived)
				{
					SharedData.instance.isMagicTowerFinalRewardReceived = false;
				}
			});
		}
	}
}
