/*
 * Fills one row of the grand prix result table from a ranking entry. Awake caches the child
 * widgets. Init then stores the entry and applies it through setters for medal, figure, rank
 * badge, name and time. A non-zero record is revealed by a coroutine that flickers random digits
 * first.
 */
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.TableMaster;
using UnityEngine;

namespace Zenletia.Game
{
	public class ResultGrandPrixItem : MonoBehaviour
	{
		UISprite medal;
		GameObject border;
		GameObject userPlayer;
		GameObject npcPlayer;
		GameObject rankImage;
		GameObject rankText;
		UILabel playerName;
		UILabel time;

		GrandPrixSingleRanking ranking;

		private void Awake()
		{
			SetRefObject();
		}

		void SetRefObject()
		{
			// Paths are relative to this row; a missing child makes Find return null and this line
			// throw.
			medal = transform.Find("Medal").GetComponent<UISprite>();
			border = transform.Find("Border").gameObject;
			userPlayer = transform.Find("Player/User").gameObject;
			npcPlayer = transform.Find("Player/Npc").gameObject;
			rankImage = transform.Find("Rank/Image").gameObject;
			rankText = transform.Find("Rank/Text").gameObject;
			playerName = transform.Find("Name").GetComponent<UILabel>();
			time = transform.Find("Time").GetComponent<UILabel>();
		}

		#region init

		/// <summary>
		/// Needs the references cached in Awake; the entry is stored first because each setter
		/// reads it.
		/// </summary>
		public void Init(GrandPrixSingleRanking ranking)
		{
			this.ranking = ranking;
			SetMedal();
			SetPlayer();
			SetRank();
			SetUserName();
			SetTime();
		}
		void SetMedal()
		{
			// Rank 2 selects "medal_2"; rank 4 or higher hides the medal.
			if (ranking.rank < 4)
				medal.spriteName = "medal_" + ranking.rank;
			else
				medal.gameObject.SetActive(false);
		}
		void SetPlayer()
		{
			// Only activates objects: USER shows the user figure and border, and each NPC type
			// shows the shared NPC figure with its own Spine skin.
			switch (ranking.racerType)
			{
				case GrandPrixRacerType.USER:
					userPlayer.SetActive(true);
					border.SetActive(true);
					break;
				case GrandPrixRacerType.NPC_A:
					npcPlayer.SetActive(true);
					npcPlayer.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SetSkin("robin");
					break;
				case GrandPrixRacerType.NPC_B:
					npcPlayer.SetActive(true);
					npcPlayer.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SetSkin("Little Bear");
					break;
				case GrandPrixRacerType.NPC_C:
					npcPlayer.SetActive(true);
					npcPlayer.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SetSkin("pinocchio");
					break;
			}
		}
		void SetRank()
		{
			if (ranking.rank < 4)
			{
				rankText.SetActive(false);
				rankImage.GetComponent<UISprite>().spriteName = "medal_" + ranking.rank + "_txt";
			}
			else
				rankImage.SetActive(false);
		}

		void SetUserName()
		{
			// The local user's name stays for USER; the NPC types swap in names looked up by fixed
			// ids.
			string name = LocalInfo.instance.User.GetDisplayName();
			switch (ranking.racerType)
			{
				case GrandPrixRacerType.NPC_A:
					name = PetInspector.instance.GetName(201);
					break;
				case GrandPrixRacerType.NPC_B:
					name = PetInspector.instance.GetName(204);
					break;
				case GrandPrixRacerType.NPC_C:
					name = PetInspector.instance.GetName(194);
					break;	
			}
			playerName.text = name;
		}

		void SetTime()
		{
			if (ranking.record == 0)
				time.text = "Retire";
			else
				StartCoroutine(TimerAnimation());
		}
		IEnumerator TimerAnimation()
		{
			// After 1.5 s, 40 steps of random 0–98 values padded by D2 (7 → "07") come before the
			// real record string.
			yield return new WaitForSeconds(1.5f);

			for (int i = 0; i < 40; i++)
			{
				int min = Random.Range(0, 99);
				int sec = Random.Range(0, 99);
				int mili = Random.Range(0, 99);

				time.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec) + ":" + string.Format("{0:D2}", mili);
				yield return new WaitForSeconds(0.02f);
			}
			time.text = ranking.recordString;
		}

		#endregion init
	}
}
