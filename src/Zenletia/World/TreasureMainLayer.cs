/*
 * Opening asks the server for the treasure book and, only once it answers, fills the browser with
 * all treasures and shows the layer; a failed request just closes it. The list and inventory
 * buttons deactivate the browser before opening their layer on top, and the scroll layer's return
 * callback brings it back either as it was or on the treasure that was picked.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The treasure room: the treasure browser (TreasureInfoPanel) over the treasure book, asked
	/// from the server on open, with the list scroll (TreasureScrollLayer, whose pick is shown
	/// here) and the player's inventory (TreasureInventoryLayer). The first visit shows the
	/// treasure tutorial.
	/// </summary>
	public class TreasureMainLayer : LayerManager
	{
		private TreasureInfoPanel infoPanel;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			infoPanel.onClickTab = OnClickTab;
			ApiRequest.TreasureBook().Call(
				(Result result) =>
				{
					ShowTreasure(TreasureType.NONE);
					// ShowTutorialOnce goes to Show, and the flag is set before the tutorial
					// opens, so later visits skip it.
					Show(ShowTutorialOnce, null);
				},
				(ApiErrorType apiErrorType) =>
				{
					Close();
				});
		}

		protected override void GetRefObject()
		{
			infoPanel = transform.Find("InfoPanel").GetComponent<TreasureInfoPanel>();
		}

		private void ShowTreasure(TreasureType type)
		{
			infoPanel.Init(type);
			infoPanel.Show();
			infoPanel.VisibleParticle(true);
		}

		private void ShowTutorialOnce()
		{
			if (ZenleTiaUtils.IsShowedTreasureTutorial())
				return;
			ZenleTiaUtils.SetShowedTreasureTutorial(true);
			SceneManager.instance.ShowLayer("TreasureTutorialLayer", SceneManager.HidePrevLayerType.NONE, new object[] { null });
		}

		private void OnClickTab(int nIndex)
		{
			// Tab 0 shows all treasures (NONE); any other index shows the MAGIC_MATCH ones.
			ShowTreasure(nIndex == 0 ? TreasureType.NONE : TreasureType.MAGIC_MATCH);
		}

		void OnClickList()
		{
			infoPanel.Deactivate();
			LayerManager scroll = SceneManager.instance.ShowLayer("TreasureScrollLayer", SceneManager.HidePrevLayerType.NONE);
			if (scroll == null)
				return;
			scroll.param = null;
			scroll.OnActivatedFromBack2 = (string treasureId) =>
			{
				// An empty ID means the player came back without a pick, so the panel is shown
				// again without reinitialising.
				if (string.IsNullOrEmpty(treasureId))
				{
					infoPanel.Show();
					infoPanel.VisibleParticle(true);
					return;
				}
				Treasure treasure = TreasureInspector.instance.GetTreasureByID(treasureId);
				// An ID with no known treasure falls back to the NONE view before displaying it.
				infoPanel.Init(treasure != null && treasure.type == TreasureType.MAGIC_MATCH ? TreasureType.MAGIC_MATCH : TreasureType.NONE);
				infoPanel.displayItem(treasureId);
				infoPanel.VisibleParticle(true);
			};
		}

		void OnClickInventory()
		{
			infoPanel.Deactivate();
			SceneManager.instance.ShowLayer("TreasureInventoryLayer", SceneManager.HidePrevLayerType.NONE);
		}

		void OnClickClose()
		{
			Close();
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
