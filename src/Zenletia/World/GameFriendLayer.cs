using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The game friends (a page of the player's friends from the game server), each row offering the request that
	/// param[0], a GAMEFRIENDLAYER_TYPE, names: a key for the gate, a heart asked for or a heart sent.
	/// </summary>
	public class GameFriendLayer : LayerManager
	{
		private const int PageSize = 100;

		private UIGrid grid;
		private GameObject friendEmpty;
		private BoxCollider closeBoxCollider;

		public GAMEFRIENDLAYER_TYPE Type { get; private set; }

		protected override void GetRefObject()
		{
			grid = transform.Find("Body/FriendList/Grid").GetComponent<UIGrid>();
			friendEmpty = transform.Find("Body/Empty").gameObject;
			closeBoxCollider = transform.Find("Top/Close").GetComponent<BoxCollider>();
		}

		protected override void SetActiveStatus()
		{
			friendEmpty.SetActive(false);
		}

		protected override Vector3 GetInitPosition()
		{
			return new Vector3(0f, -50f, 0f);
		}

		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			Type = (GAMEFRIENDLAYER_TYPE)param[0];

			SingletonGameobject<SNS>.instance.snsFriend.RequestGameFriends(1, PageSize, container =>
			{
				// Row "0" is the template; each further friend gets a copy of it in the grid, named by its index.
				GameObject source = grid.transform.Find("0").gameObject;
				for (int i = 0; i < container.gameFriends.Count; i++)
				{
					GameObject row = i == 0 ? source : NGUITools.AddChild(grid.gameObject, source);
					row.name = i.ToString();
					row.GetComponent<GameFriendItem>().Init(container.gameFriends[i], this);
				}
				source.SetActive(container.gameFriends.Count > 0);
				friendEmpty.SetActive(container.gameFriends.Count == 0);
				grid.Reposition();

				Show(null, null);
			});
		}

		/// <summary>
		/// The close button is off while a row's request is asked and sent.
		/// </summary>
		public void DisableClose()
		{
			closeBoxCollider.enabled = false;
		}

		public void EnableClose()
		{
			closeBoxCollider.enabled = true;
		}

		private void Close()
		{
			SceneManager.instance.HideLayer(null);
		}
	}
}
