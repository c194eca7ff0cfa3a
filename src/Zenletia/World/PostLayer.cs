using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The mailbox: the list of the player's posts (hearts, requests, gifts, rewards), one PostItem
	/// row each, asked from the server on open. A received post leaves the list (ReceivePost), a
	/// heart request answered reloads it (Reload). The first row under the grid is the template.
	/// </summary>
	public class PostLayer : LayerManager
	{
		private GameObject grid;
		private GameObject itemTemplate;
		private GameObject emptyMessage;
		private UILabel countLabel;

		private List<Post> posts = new List<Post>();
		private List<PostItem> items = new List<PostItem>();

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			LoadPosts(() => Show(null, null));
		}

		protected override void GetRefObject()
		{
			grid = transform.Find("Body/ScrollView/Grid").gameObject;
			itemTemplate = grid.transform.Find("0").gameObject;
			emptyMessage = transform.Find("Body/Empty").gameObject;
			countLabel = transform.Find("Top/Count").GetComponent<UILabel>();
		}

		protected override void SetActiveStatus()
		{
			itemTemplate.SetActive(false);
			emptyMessage.SetActive(false);
		}

		private void LoadPosts(System.Action onLoaded)
		{
			ApiRequest.Post().Call(
				(Result result) =>
				{
					posts = result.posts ?? new List<Post>();
					LocalInfo.instance.User.newPostArrived = false;
					Refresh();
					if (onLoaded != null)
						onLoaded();
				},
				(ApiErrorType apiErrorType) =>
				{
					Close();
				});
		}

		/// <summary>
		/// Builds one row per post, reusing the rows already made and hiding the rest.
		/// </summary>
		private void Refresh()
		{
			for (int i = 0; i < posts.Count; i++)
			{
				if (i >= items.Count)
				{
					GameObject row = NGUITools.AddChild(grid, itemTemplate);
					row.name = i.ToString();
					items.Add(row.GetComponent<PostItem>());
				}
				items[i].gameObject.SetActive(true);
				items[i].Init(i, posts[i], this);
				items[i].ShowPicture();
			}
			for (int i = posts.Count; i < items.Count; i++)
				items[i].gameObject.SetActive(false);

			grid.GetComponent<UIGrid>().Reposition();
			emptyMessage.SetActive(posts.Count == 0);
			countLabel.text = posts.Count.ToString();
		}

		/// <summary>
		/// Drops the received post at index from the list.
		/// </summary>
		public void ReceivePost(int index)
		{
			if (index < 0 || index >= posts.Count)
				return;
			posts.RemoveAt(index);
			Refresh();
			if (Menu.MenuManager.instance != null)
				Menu.MenuManager.instance.UpdateCoins();
		}

		public void Reload()
		{
			LoadPosts(null);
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
