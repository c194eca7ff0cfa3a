/*
 * Shows the player's friends in a scrolling list that reuses a fixed pool of 20 row objects,
 * fetching friends page by page from the SNS friend service. Initialize starts the first request
 * and the Show coroutine. Show waits until the first response sets isLineFriendInit, then hooks
 * the scroll callbacks and sets up the invitation rewards panel. Update requests the next page
 * when the list nears the end of the loaded friends, and OnMove recycles rows that scroll far out
 * of view. isLineFriendUpdating blocks overlapping requests and pauses recycling while a request
 * is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class LineFriendLayer : LayerManager
	{
		//LineFriendPanel
		private GameObject lineFriendPanel = null;
		private GameObject friendEmpty = null;
		private UIGrid		 grid = null;
		private BoxCollider closeBoxCollider = null;
		private TweenScale giftIconTweenScale = null;
		private int page = 1;
		/// <summary>
		/// Each request asks for 100 friends. page is the next page to request and grows after
		/// every response.
		/// </summary>
		private int pageSize = 100;
		private int frameHeight = 120;
		private List<Model.LineUser> lineFriends = null;
		private bool isLineFriendUpdating;
		private bool isLastPage;
		private bool isLineFriendInit;

		//Item
		private BetterList<LineFriendItem> items = new BetterList<LineFriendItem>();
		private float lastPanelPositionY;

		// Invitation Feature
		private Model.Result result;
		private InvitationRewardsPanel _invitationRewardsPanel = null;		
		// Invitation Feature End

		protected override void GetRefObject ()
		{
			//LineFriend List
			lineFriendPanel = transform.Find("Body/FriendList").gameObject;
			friendEmpty = transform.Find("Body/Empty").gameObject;
			grid = lineFriendPanel.transform.Find("Grid").GetComponent<UIGrid>();

			//Close
			closeBoxCollider = transform.Find("Top/Close").GetComponent<BoxCollider>();

			//Gift icon tweenScale
			giftIconTweenScale = transform.Find("Bottom/Guage/Gift").GetComponent<TweenScale>();

			//LineFriends
			lineFriends = new List<Model.LineUser>();

			//Item
			{
				// The scene holds one row named 0. It becomes the first pooled item, and 19 clones
				// named 1 to 19 are made beside it under the grid.
				GameObject source = grid.transform.Find("0").gameObject;
				
				//Init
				int itemCount = 20;
				for (int i = 0; i < itemCount; ++i)
				{
					GameObject	item;

					//Clone
					if (0 < i)
					{
						item = GameObject.Instantiate(source);
						item.layer = source.layer;
						item.transform.parent = source.transform.parent;
						item.transform.localScale = new Vector3(1f, 1f, 1f);
						item.transform.localPosition = new Vector3(0f, 0f, 0f);
						item.name = i.ToString();
					}
					//source
					else
					{
						item = source;
					}
					
					items.Add(item.GetComponent<LineFriendItem>());
				}
			}
		}

		protected override void SetActiveStatus ()
		{
			//Panel
			friendEmpty.SetActive(false);
			lineFriendPanel.SetActive(false);
		}

		// Update is called once per frame
		private void Update ()
		{
			// Paging starts only when a SpringPanel is on the panel, no request is pending and
			// more pages remain. With 100 friends loaded, the next page is requested once the
			// panel y reaches (100 - 2) × 120 = 11760.
			if(lineFriendPanel.GetComponent<SpringPanel>() != null
			  && isLineFriendUpdating == false
			  && isLastPage == false)
			{
				if(lineFriendPanel.transform.localPosition.y >= (lineFriends.Count - 2) * frameHeight)
				{
					isLineFriendUpdating = true;
					StartCoroutine ( GetLineFriends() );
				}
			}
		}

		private void OnMove (UIPanel panel)
		{
			if (isLineFriendUpdating)
			{
				return;
			}
			
			// A rising panel y moves rows far above the centre down to the bottom; a falling y
			// does the reverse.
			if(panel.transform.localPosition.y > lastPanelPositionY)
			{
				ItemRepositionByDown();
			}
			else if(panel.transform.localPosition.y < lastPanelPositionY)
			{
				ItemRepositionByUp();
			}
			
			lastPanelPositionY = panel.transform.localPosition.y;
		}

		private void ShowProfilePictures()
		{
			for(int i = 0; i < items.size; i++)
			{
				items[i].ShowPicture();
			}
		}

		private void ItemRepositionByDown()
		{
			// With 20 rows of height 120, frameDistance is 1200. A row more than 1200 units from
			// the panel centre jumps by 2400, one full pool height, to the other end.
			float frameDistance = frameHeight * items.size * 0.5f;
			
			Vector3[] panelCorners = lineFriendPanel.GetComponent<UIPanel>().worldCorners;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 v = panelCorners[i];
				v = grid.transform.InverseTransformPoint(v);
				panelCorners[i] = v;
			}
			
			Vector3 localCenter = Vector3.Lerp(panelCorners[0], panelCorners[2], 0.5f);
			
			int bottomItemIndex = items[items.size - 1].index;
			for(int j = 0; j < items.size; j++)
			{
				Transform trans = items[j].gameObject.transform;
				float distance = trans.localPosition.y - localCenter.y;
				
				if(distance > frameDistance)
				{
					// A row is recycled only while a later friend exists, and it takes the friend
					// after the current bottom row. The pool is re-sorted afterwards because the
					// next pass reads the first and last items as top and bottom.
					if(bottomItemIndex < lineFriends.Count - 1)
					{
						trans.localPosition = trans.localPosition - new Vector3(0f, frameDistance * 2, 0f);
						bottomItemIndex++;
						
						items[j].Reposition(bottomItemIndex, lineFriends[bottomItemIndex]);
					}
				}
			}
			items.Sort(LineFriendItem.Order);
		}
		
		private void ItemRepositionByUp()
		{
			float frameDistance = frameHeight * items.size * 0.5f;
			
			Vector3[] panelCorners = lineFriendPanel.GetComponent<UIPanel>().worldCorners;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 v = panelCorners[i];
				v = grid.transform.InverseTransformPoint(v);
				panelCorners[i] = v;
			}
			
			Vector3 localCenter = Vector3.Lerp(panelCorners[0], panelCorners[2], 0.5f);
			
			int topItemIndex = items[0].index;
			for(int j = items.size - 1; j >= 0; j--)
			{
				Transform trans = items[j].gameObject.transform;
				float distance = trans.localPosition.y - localCenter.y;
				
				if(distance < -frameDistance)
				{
					// Mirrors the downward case: a row moves up only while an earlier friend
					// exists, and it takes the index before the current top row.
					if(topItemIndex > 0)
					{
						trans.localPosition = trans.localPosition + new Vector3(0f, frameDistance * 2, 0f);
						topItemIndex--;
						
						items[j].Reposition(topItemIndex, lineFriends[topItemIndex]);
					}
				}
			}
			items.Sort(LineFriendItem.Order);
		}

		protected override Vector3 GetInitPosition ()
		{
			return new Vector3(0f, -50f, 0f);
		}

		public override void Initialize (object[] param)
		{
			base.Initialize(param);

			// Reuses an InvitationRewardsPanel already on Bottom, so repeated Initialize calls do
			// not add a second one.
			if (null == transform.Find("Bottom").gameObject.GetComponent<InvitationRewardsPanel> ()) {				
				_invitationRewardsPanel = transform.Find("Bottom").gameObject.AddComponent<InvitationRewardsPanel> ();
			} else {
				_invitationRewardsPanel = transform.Find("Bottom").gameObject.GetComponent<InvitationRewardsPanel> ();
			}
			StartCoroutine(GetLineFriends());
			StartCoroutine(Show());
		}

		private IEnumerator Show()
		{
			while(!isLineFriendInit)
			{
				yield return new WaitForSeconds(0.01f);
			}

			lineFriendPanel.GetComponent<UIPanel>().onClipMove = OnMove;
			lastPanelPositionY = lineFriendPanel.transform.localPosition.y;

			lineFriendPanel.GetComponent<UIScrollView>().onDragFinished = ShowProfilePictures;
			// result holds the response that GetLineFriends saved from the first friend request.
			_invitationRewardsPanel.Init (result.cumulativeInviteRewards);
			UpdateInvitationStatus ();

			//Litfriend存在的场合
			if(lineFriends == null || lineFriends.Count == 0)
			{
				// With no friends the empty notice shows, but the list panel is activated in both
				// branches.
				friendEmpty.SetActive(true);
				lineFriendPanel.SetActive(true);
			}
			else
			{
				friendEmpty.SetActive(false);
				lineFriendPanel.SetActive(true);
			}

			foreach (LineFriendItem item in items)
			{
				if (item.gameObject.activeSelf)
				{
					item.UpdateInfo();
				}
			}

			ShowProfilePictures();
			
			Show(null, null);
		}

		public void UpdateInvitationStatus()
		{
			_invitationRewardsPanel.UpdateInvitationStatus ();
		}

		
		private IEnumerator GetLineFriends()
		{
			isLineFriendUpdating = true;
			
			// The callback runs when the response arrives, after this coroutine has already ended.
			// It saves the response, appends the friends, marks init done, clears the busy flag
			// and advances page.
			SingletonGameobject<SNS>.instance.snsFriend.RequestFriendList(page, pageSize, (Model.Result result) => {
				this.result = result; 
				LineFriendContainer container = result.lineFriendContainer;
				AttachLineFriend(container);
				isLineFriendInit = true;
				isLineFriendUpdating = false;
				page++;
			});
			
			yield return null;
		}
		
		private void AttachLineFriend(LineFriendContainer container)
		{			
			// An empty page hides every row and stops paging, even if earlier pages were shown.
			if(container.lineFriends == null || container.lineFriends.Count == 0)
			{
				for (int i = 0; i < items.size; ++i)
				{
					items[i].gameObject.SetActive(false);
				}
				
				isLastPage = true;
				return;
			}
			
			// Only the first page binds rows, up to the pool size. Later pages only extend
			// lineFriends, so recycling can reach the new friends.
			if(!isLineFriendInit)
			{
				foreach(Model.LineUser friend in container.lineFriends)
				{
					lineFriends.Add(friend);
				}
				
				int maxIndex = Mathf.Min(lineFriends.Count, items.size);
				for(int i = 0; i < maxIndex; i++)
				{
					items[i].Init(container.lineFriends[i], i, this);
				}

				for(int i = items.size - 1; i >= maxIndex; i--)
				{
					items[i].gameObject.SetActive(false);
				}
			}
			else
			{
				foreach(Model.LineUser friend in container.lineFriends)
				{
					lineFriends.Add(friend);
				}
			}
			
			//Is Lastpage?
			if(container.total <= page * pageSize)
			{
				// This check runs before page is advanced. With total 150, the first response (1 ×
				// 100) is not the last page and the second (2 × 100) is.
				isLastPage = true;
			}
		}

		private IEnumerator ShowGiftEffect()
		{
			while(true)
			{
				// Replays the gift icon's scale tween from its start every 1.2 seconds for as long
				// as the coroutine runs.
				giftIconTweenScale.ResetToBeginning();
				giftIconTweenScale.PlayForward();

				yield return new WaitForSeconds(1.2f);
			}
		}

		private void Close()
		{
			SceneManager.instance.RemoveMiniMiniLayer();

			//hideLayer -> goToScene
			SceneManager.instance.HideLayer(() => {
				// After the layer hides, a close from the Ingame scene returns to QuestWorld or
				// World, depending on whether the game was a quest.
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ingame")
				{
					if (ZenleTiaUtils.IsQuestIngame())
					{
						SceneManager.instance.GoToScene("QuestWorld");
					}
					else
					{
						SceneManager.instance.GoToScene("World");
					}
				}
			});
		}
		
		public void DisableClosedButton()
		{
			// Disabling the collider stops taps on the close button until EnableClosedButton turns
			// it back on.
			closeBoxCollider.enabled = false;
		}
		
		public void EnableClosedButton()
		{
			closeBoxCollider.enabled = true;
		}
	}
}
