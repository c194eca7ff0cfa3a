/*
 * Opens and closes a full-screen world navigation layer from a menu button. OnClick opens the
 * layer when it is inactive, and closes it only once the layer reports that it has finished
 * initializing. The layer's own OnClose callback also leads to the hide path. Showing lowers each
 * side panel's depth by two, activates the dim, hides the world particles and enlarges the box
 * collider to 2000 by 3000. Hiding reverses each of these steps and resets the collider to 134 by
 * 138. Depths are saved on show and written back on hide, so a hide must follow a show.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Menu
{
	public class WorldMenuWorldNavigator : WorldMenuBase
	{
		public GameObject dim;
		public BoxCollider boxCollider;
		public GameObject worldNavigateLayer;
		public UIPanel[] worldMenuSidePanels;
		private int[] worldMenuSidePanelsOriginalDepth;
		
		protected override void Awake ()
		{
			base.Awake();
			
			if (dim != null) {
				dim.SetActive(false);
			}
			
			if (worldNavigateLayer != null) {
				worldNavigateLayer.SetActive(false);
			}
			
			// Sized once to match the side panels; it holds the depths saved by SetRightMenuDepth
			// and indexed in step with that array.
			worldMenuSidePanelsOriginalDepth = new int[worldMenuSidePanels.Length];
		}
		
		
		private void ShowWorldMenuWorldNavigator()
		{
			SetRightMenuDepth();
			
			if (dim != null) {
				dim.SetActive(true);
			}
			
			SceneManager.instance.HideWorldParticles();
			boxCollider.size = new Vector3(2000, 3000, 1);
			worldNavigateLayer.SetActive(true);
			worldNavigateLayer.GetComponent<World.WorldNavigateLayer>().Init();
			// Assigned with = on every show, so it replaces any earlier callback instead of adding
			// another.
			worldNavigateLayer.GetComponent<World.WorldNavigateLayer>().OnClose = () => {
				HideWorldMenuWorldNavigator();
			};
		}

		private void HideWorldMenuWorldNavigator()
		{
			RestoreRightMenuDepth();
			
			if (dim != null) {
				dim.SetActive(false);
			}
			
			SceneManager.instance.RestoreWorldParticles();
			boxCollider.size = new Vector3(134, 138, 1);
			worldNavigateLayer.SetActive(false);
		}
		
		private void SetRightMenuDepth()
		{
			if (worldMenuSidePanels != null && worldMenuSidePanels.Length > 0) {
				for (int i = 0; i < worldMenuSidePanels.Length; i++) {
					if (worldMenuSidePanels[i] != null) {
						worldMenuSidePanelsOriginalDepth[i] = worldMenuSidePanels[i].depth;
						// Example: a panel at depth 10 has 10 saved here and is set to 8 until
						// RestoreRightMenuDepth writes 10 back.
						worldMenuSidePanels[i].depth = worldMenuSidePanelsOriginalDepth[i] - 2;
					}
				}
			}
		}
		
		private void RestoreRightMenuDepth()
		{
			if (worldMenuSidePanels != null && worldMenuSidePanels.Length > 0) {
				for (int i = 0; i < worldMenuSidePanels.Length; i++) {
					if (worldMenuSidePanels[i] != null) {
						worldMenuSidePanels[i].depth = worldMenuSidePanelsOriginalDepth[i];
					}
				}
			}
		}
		
		protected override void OnClick()
		{
			if (!worldNavigateLayer.activeSelf) {
				ShowWorldMenuWorldNavigator();
			} else if (worldNavigateLayer.GetComponent<World.WorldNavigateLayer>().isInit) {
				HideWorldMenuWorldNavigator();
			}
		}
	}
}
