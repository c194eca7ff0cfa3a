/*
 * Fills a stage ranking panel with a world-best section and friend rank slots, and lets the player
 * slide between two views of those slots. ShowRanking switches the exists and not-exists groups
 * and writes each ranking into ranks[i] through AttachRankingInfo. AttachRankingInfo looks up the
 * child objects named Rank, Name, Score and Bg. ShowMyRank and ShowFriendRank mirror each other:
 * each hides the bars, tweens the strip 220 px, swaps the frame sprites of slots 1 and 2, and
 * rewires swapButtonMessage to call the other. The bars come back when the tween finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.World
{
	public class StageRanking : MonoBehaviour
	{
		public GameObject worldBestExist;
		public GameObject worldBestNotExist;
		public UserProfileUI worldBestprofileUi;
		public UILabel worldBestScore;
		public GameObject worldBestNotFriendDefaultPic;
		public UILabel worldBestDisplayName;

		public GameObject rankingExist;
		public GameObject rankingNotExist;

		public GameObject[] ranks;
		public GameObject swap;
		public UILabel swapText;
		public UIButtonMessage swapButtonMessage;
		public GameObject[] bars;
		public GameObject[] backGroundBg;

		public TweenPosition rankingsTweenPosition;

		private Color myRankColor = new Color(1f, 1f, 1f);
		/// <summary>
		/// An orange outline (192, 72, 0 out of 255) used only on the player's own rank label.
		/// </summary>
		private Color myRankBorderColor = new Color(192f/255f, 72f/255f, 0f);
		/// <summary>
		/// The suffix is picked by the entry's position in the list, from "st" at position 0 to
		/// "th" at position 3.
		/// </summary>
		private string[] rankPostFix = {"st", "nd", "rd", "th" };

		public void ShowRanking(List<Zenletia.Model.Ranking> friendRankings, Zenletia.Model.Ranking bestRanking)
		{
			// A null best ranking shows the not-exists placeholder instead.
			if (bestRanking != null)
			{
				worldBestExist.SetActive(true);
				worldBestNotExist.SetActive(false);
				worldBestprofileUi.Refresh(bestRanking.gameFriend);
				worldBestDisplayName.text = bestRanking.gameFriend.GetDisplayName();
				worldBestScore.text = bestRanking.score.ToString("n0");

			}
			else
			{
				worldBestExist.SetActive(false);
				worldBestNotExist.SetActive(true);
			}

			if (friendRankings != null && friendRankings.Count > 0)
			{
				rankingExist.SetActive(true);
				rankingNotExist.SetActive(false);


				Int32 showCount = friendRankings.Count;

				for (Int32 i = 0; i < showCount; ++i)
				{
					ranks[i].SetActive(true);
				}

				// 빈칸은 백그라운드 만 출력하게..
				for (Int32 i = showCount; i < 3; ++i)
				{
					backGroundBg[i].SetActive(true);
				}


				for (Int32 i = 0; i < friendRankings.Count; ++i)
				{
					AttachRankingInfo(ranks[i], friendRankings[i], friendRankings[i].rank.ToString() + rankPostFix[i]);
				}

				// The swap button appears only when exactly four rankings are given, since slot 3
				// is reached only through the swap views.
				if (friendRankings.Count == 4)
				{
					swap.SetActive(true);
				}
			}
			else
			{
				rankingExist.SetActive(false);
				rankingNotExist.SetActive(true);
			}
		}

		/// <summary>
		/// The player's own entry gets a white label with an outline and its Bg hidden, while other
		/// entries keep the prefab styling. go must have the Rank, Name and Score children and a
		/// UserProfileUI component.
		/// </summary>
		private void AttachRankingInfo(GameObject go, Zenletia.Model.Ranking ranking, string rank)
		{
			UILabel rankLabel = go.transform.Find("Rank").GetComponent <UILabel>();
			rankLabel.text = rank;
			if (ranking.mine)
			{
				rankLabel.color = myRankColor;
				rankLabel.effectStyle = UILabel.Effect.Outline;
				rankLabel.effectColor = myRankBorderColor;
				go.transform.Find("Bg").gameObject.SetActive(false);

			}
			go.transform.Find("Name").GetComponent<UILabel>().text = ranking.gameFriend.GetDisplayName();
			go.transform.Find("Score").GetComponent<UILabel>().text = ranking.score.ToString("n0");
			go.GetComponent<UserProfileUI>().Refresh(ranking.gameFriend);

		}

		void ShowMyRank()
		{
			for (int i = 0; i < bars.Length; ++i)
			{
				bars[i].SetActive(false);
			}
			// This view shows slot 3, hides slot 0 and slides the strip 220 px left.
			ranks[3].SetActive(true);
			rankingsTweenPosition.ResetToBeginning();
			rankingsTweenPosition.from = new Vector3(0, 0, 0);
			rankingsTweenPosition.to = new Vector3(-220f, 0, 0);
			rankingsTweenPosition.duration = 0.3f;
			rankingsTweenPosition.PlayForward();
			// Find returns null only when no child named Bg exists. Hidden children are still
			// found, so the sprite swap applies to them as well.
			if (ranks[1].transform.Find("Bg") != null) {
				ranks [1].transform.Find ("Bg").GetComponent<UISprite> ().spriteName = "03_up_frame02_ld";
			}
			if (ranks[2].transform.Find("Bg") != null) {
				ranks [2].transform.Find ("Bg").GetComponent<UISprite> ().spriteName = "03_up_frame03_ld";
			}
			ranks[0].SetActive(false);

			// The button is rewired to the opposite view, so successive clicks alternate between
			// the two methods.
			swapButtonMessage.functionName = "ShowFriendRank";
			swapText.text = Zenletia.Support.ScriptLocalization.Get("Text.Button.Friends");
			swapText.transform.localPosition = new Vector3(5f,0f,0f);

			// The bars stay hidden during the slide and return only when the tween's onFinished
			// fires.
			EventDelegate.Add(rankingsTweenPosition.onFinished, delegate {
				for (int i = 0; i < bars.Length; ++i)
				{
					bars[i].SetActive(true);
				}
			});
		}

		void ShowFriendRank()
		{
			for (int i = 0; i < bars.Length; i++)
			{
				bars[i].SetActive(false);
			}
			// The reverse of ShowMyRank: the strip slides back from -220 to 0, slot 0 returns and
			// slot 3 is hidden.
			ranks[0].SetActive(true);
			rankingsTweenPosition.ResetToBeginning();
			rankingsTweenPosition.from = new Vector3(-220f, 0, 0);
			rankingsTweenPosition.to = new Vector3(0, 0, 0);
			rankingsTweenPosition.duration = 0.3f;
			rankingsTweenPosition.PlayForward();
			if (ranks[1].transform.Find("Bg") != null) {
				ranks [1].transform.Find ("Bg").GetComponent<UISprite> ().spriteName = "03_up_frame03_ld";
			}
			if (ranks[2].transform.Find("Bg") != null) {
				ranks [2].transform.Find ("Bg").GetComponent<UISprite> ().spriteName = "03_up_frame02_ld";
			}
			ranks[3].SetActive(false);

			swapButtonMessage.functionName = "ShowMyRank";
			swapText.text = Zenletia.Support.ScriptLocalization.Get("Text.Button.My");
			swapText.transform.localPosition = new Vector3(0,0,0);
			EventDelegate.Add(rankingsTweenPosition.onFinished, delegate {
				for (int i = 0; i < bars.Length; ++i)
				{
					bars[i].SetActive(true);
				}
			});

		}

		void InviteFriend()
		{
			// The friend layer is opened inside the callback passed to SwitchToLoginUserIfGuest,
			// not directly.
			Zenletia.Support.SNS.instance.SwitchToLoginUserIfGuest(() => {
				
				SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE);
			});

		}

	}

}
