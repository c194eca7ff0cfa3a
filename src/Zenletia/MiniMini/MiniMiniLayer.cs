/*
 * Scrolls the user's mini list across the screen as a banner, changing direction on each pass.
 * SetMiniMini chooses the normal or collaboration front art and clones one MiniMiniItem per list
 * entry from a hidden template. If the list is empty, it shows the empty view instead, and then it
 * starts MoveMiniMini. Each pass sets up the contents tween, restarts the item bounces, and on
 * finish resets the tween and starts the next pass. Pressing pauses the scroll; releasing resumes
 * it and gives every item one high jump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenletia.Support;

namespace Zenletia.MiniMini
{
	public class MiniMiniLayer : MonoBehaviour
	{
		UIPanel rootPanel;
		
		UIAnchor backgroundAnchor;
		UIAnchor panelAnchor;
		
		TweenPosition contentsTP;
		
		GameObject miniMiniNone;
		GameObject miniMiniNoneRight;
		GameObject miniMiniNoneLeft;
		UIGrid miniMiniList;
		GameObject miniMiniListItem;
		
		GameObject frontNormal;
		GameObject frontCollabo;
		
		GameObject frontRight;
		GameObject frontLeft;
		
		bool isMoveRight;
		
		/// <summary>
		/// Items in creation order, so position i matches entry i of the user's mini list.
		/// </summary>
		List<MiniMiniItem> miniMiniItems = new List<MiniMiniItem>();
		
		void Awake()
		{
			Transform trans = transform;
			
			rootPanel = GetComponent<UIPanel>();
			
			backgroundAnchor = trans.Find("Background").GetComponent<UIAnchor>();
			panelAnchor = trans.Find("Panel").GetComponent<UIAnchor>();
			
			contentsTP = trans.Find("Panel/Contents").GetComponent<TweenPosition>();
			
			miniMiniNone = trans.Find("Panel/Contents/MiniMiniNone").gameObject;
			miniMiniNoneRight = trans.Find("Panel/Contents/MiniMiniNone/Right").gameObject;
			miniMiniNoneLeft = trans.Find("Panel/Contents/MiniMiniNone/Left").gameObject;
			
			miniMiniList = trans.Find("Panel/Contents/MiniMiniList").GetComponent<UIGrid>();
			miniMiniListItem = trans.Find("Panel/Contents/MiniMiniList/MiniMiniItem").gameObject;
			
			frontNormal = trans.Find("Panel/Contents/FrontNormal").gameObject;
			frontCollabo = trans.Find("Panel/Contents/FrontCollabo").gameObject;
		}
		
		public void SetMiniMini(GameObject resolutionFrameCameraView)
		{
			backgroundAnchor.container = resolutionFrameCameraView;
			panelAnchor.container = resolutionFrameCameraView;
			
			if (!SharedData.instance.collaboEventAvailable) {
				frontNormal.SetActive(true);
				frontCollabo.SetActive(false);
				
				// frontRight and frontLeft point into whichever front object is active, so
				// MoveMiniMini needs this selection to have run first.
				frontRight = frontNormal.transform.Find("Right").gameObject;
				frontLeft = frontNormal.transform.Find("Left").gameObject;
			} else {
				frontNormal.SetActive(false);
				frontCollabo.SetActive(true);
				
				frontRight = frontCollabo.transform.Find("Right").gameObject;
				frontLeft = frontCollabo.transform.Find("Left").gameObject;
			}
			
			if (SharedData.instance.userMiniList != null && SharedData.instance.userMiniList.Count > 0) {
				miniMiniNone.SetActive(false);
				miniMiniList.gameObject.SetActive(true);
				
				// The template is kept inactive so it is not laid out as an item; each clone is
				// activated by itself.
				miniMiniListItem.SetActive(false);
				for (int i = 0; i < SharedData.instance.userMiniList.Count; i++) {
					GameObject newCell = NGUITools.AddChild(miniMiniList.gameObject, miniMiniListItem);
					newCell.SetActive(true);
					MiniMiniItem comp = newCell.GetComponent<MiniMiniItem>();
					comp.Init(i, SharedData.instance.userMiniList[i]);
					
					miniMiniItems.Add(comp);
				}
			} else {
				miniMiniNone.SetActive(true);
				miniMiniList.gameObject.SetActive(false);
			}
			
			StartCoroutine(MoveMiniMini());
		}
		
		IEnumerator MoveMiniMini()
		{
			// isMoveRight starts false, so the first pass takes the else branch and scrolls from
			// -820 toward the right.
			if (isMoveRight) {
				if (SharedData.instance.userMiniList != null && SharedData.instance.userMiniList.Count > 0) {
					contentsTP.from = new Vector3(820, 0, 0);
					// Example: with cellWidth 100 and 3 entries, the contents tween goes from 820
					// to -900 over 3.5 + 1.5 = 5 seconds.
					contentsTP.to = new Vector3(-600 - (miniMiniList.cellWidth * SharedData.instance.userMiniList.Count), 0, 0);
					contentsTP.duration = 3.5f + (0.5f * SharedData.instance.userMiniList.Count);
					
					// The pivot is set before Reposition, so the grid is laid out from this side
					// before each item's x is read for its bounce.
					miniMiniList.pivot = UIWidget.Pivot.Left;
					
					frontLeft.SetActive(true);
					frontRight.SetActive(false);
					
					miniMiniList.Reposition();
					
					for (int i = 0; i < miniMiniItems.Count; i++) {
						// Init clears each item's isInit so the first bounce is staggered again,
						// and Jump bounces at the x that Reposition just set.
						miniMiniItems[i].Init(i, SharedData.instance.userMiniList[i]);
						miniMiniItems[i].Jump(miniMiniItems[i].transform.localPosition.x);
					}
				} else {
					contentsTP.from = new Vector3(820, 0, 0);
					contentsTP.to = new Vector3(-810, 0, 0);
					contentsTP.duration = 5;
					
					frontLeft.SetActive(true);
					frontRight.SetActive(false);
					
					miniMiniNoneLeft.SetActive(true);
					miniMiniNoneRight.SetActive(false);
				}
			} else {
				if (SharedData.instance.userMiniList != null && SharedData.instance.userMiniList.Count > 0) {
					contentsTP.from = new Vector3(-820, 0, 0);
					// Mirror of the other direction: with cellWidth 100 and 3 entries, the tween
					// goes from -820 to 900.
					contentsTP.to = new Vector3(600 + (miniMiniList.cellWidth * SharedData.instance.userMiniList.Count), 0, 0);
					contentsTP.duration = 3.5f + (0.5f * SharedData.instance.userMiniList.Count);
					
					miniMiniList.pivot = UIWidget.Pivot.Right;
					
					frontLeft.SetActive(false);
					frontRight.SetActive(true);
					
					miniMiniList.Reposition();
					
					for (int i = 0; i < miniMiniItems.Count; i++) {
						// The items are walked from last to first. The last item gets index 0 and
						// the first entry's icon, so in this direction both the icon order and the
						// stagger order run backwards across the grid.
						miniMiniItems[miniMiniItems.Count - 1 - i].Init(i, SharedData.instance.userMiniList[i]);
						miniMiniItems[miniMiniItems.Count - 1 - i].Jump(miniMiniItems[miniMiniItems.Count - 1 - i].transform.localPosition.x);
					}
				} else {
					contentsTP.from = new Vector3(-820, 0, 0);
					contentsTP.to = new Vector3(810, 0, 0);
					contentsTP.duration = 5;
					
					frontLeft.SetActive(false);
					frontRight.SetActive(true);
					
					miniMiniNoneLeft.SetActive(false);
					miniMiniNoneRight.SetActive(true);
				}
			}
			
			// Each finished pass rewinds the tween and starts another pass, which keeps the banner
			// looping.
			contentsTP.SetOnFinished(() => {
				contentsTP.ResetToBeginning();
				StartCoroutine(MoveMiniMini());
			});
			
			contentsTP.PlayForward();
			
			// The direction flip waits one frame after the tween starts. It still lands well
			// before the pass ends, so the next pass reads the opposite direction.
			yield return null;
			
			isMoveRight = !isMoveRight;
		}
		
		void OnPressMiniMini()
		{
			// Disabling the tween freezes the scroll in place. The items' own bounce tweens are
			// separate and keep running.
			contentsTP.enabled = false;
		}
		
		void OnReleaseMiniMini()
		{
			contentsTP.enabled = true;
			
			if (SharedData.instance.userMiniList != null && SharedData.instance.userMiniList.Count > 0) {
				for (int i = 0; i < miniMiniItems.Count; i++) {
					miniMiniItems[i].HighJump();
				}
			}
		}
	}
}
