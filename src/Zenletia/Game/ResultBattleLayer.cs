using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Game
{
	/// <summary>
	/// The result of a battle (BattleGameManager.ShowResult, with the match's key): the server's
	/// records of the match, one ResultBattleUserItem row a player in the order of their places,
	/// and the buttons back to the lobby, to a new match and, after a friend match, to a rematch.
	/// </summary>
	public class ResultBattleLayer : LayerManager
	{
		private string matchKey;
		private GameObject users;
		private GameObject rematchButton;

		protected override void GetRefObject()
		{
			users = transform.Find("Body/Users").gameObject;
			rematchButton = transform.Find("Button/Rematch").gameObject;
		}

		public override void Initialize(object[] param)
		{
			matchKey = (string)param[0];

			base.Initialize(param);

			Hashtable ht = new Hashtable();
			ht.Add("matchKey", matchKey);
			ApiRequest.BattleResult(ht).Call(
				(Result result) =>
				{
					AddUsers(result.matchResult.userMatchRecords);
					Show();
				},
				(ApiErrorType apiErrorType) =>
				{
					SceneManager.instance.GoToScene("Battle");
				});
		}

		private void AddUsers(List<UserMatchRecord> records)
		{
			for (int i = 0; i < records.Count; i++)
			{
				GameObject item = NGUITools.AddChild(users, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "ResultBattleUserItem"));
				item.name = i.ToString();
				item.GetComponent<ResultBattleUserItem>().Init(records[i], i, true);
			}

			// A rematch is offered only after a friend match whose room is still open.
			rematchButton.SetActive(SharedData.instance.isMatchWithFriend && BattleManager().IsFriendMatch());
		}

		private BattleGameManager BattleManager()
		{
			return SceneManager.instance.FindGameObject("GameManager").GetComponent<BattleGameManager>();
		}

		private void GoToLobby()
		{
			SceneManager.instance.GoToScene("Battle");
		}

		private void NewMatch()
		{
			BattleManager().SetNewMatch();
		}

		private void Rematch()
		{
			BattleManager().SetReMatch();
		}
	}
}
