/*
 * Shows the grand prix result screen for a finished race. Initialize takes the GameResult from
 * param[0] and adds four ranking rows under Body/Friends. It fills the stage number, new-record
 * badge, total time and next/retry buttons, then starts a looping title animation. Coroutines loop
 * the badge frames and flicker the total time before its real value; Retry and Close leave the
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Game
{
	public class ResultGrandPrixLayer : LayerManager
	{
		UILabel stageNum;

		UISprite topDeco;
		GameObject newRecord;
		UISprite newRecordText;
		UILabel totalRecordTime;

		GameResult result;

		GameObject items;

		GameObject nextButton;
		GameObject retryButton;

		private void Awake()
		{
			SetRefObject();
		}

		void SetRefObject()
		{
			stageNum = transform.Find("Top/Title/Stage").GetComponent<UILabel>();

			topDeco = transform.Find("Top/Title/Deco").GetComponent<UISprite>();
			newRecord = transform.Find("Body/TotalRecord/NewRecord").gameObject;
			newRecordText = transform.Find("Body/TotalRecord/NewRecord/Text").GetComponent<UISprite>();
			totalRecordTime = transform.Find("Body/TotalRecord/Time").GetComponent<UILabel>();
			items = transform.Find("Body/Friends").gameObject;

			nextButton = transform.Find("Button/Next").gameObject;
			retryButton = transform.Find("Button/Retry").gameObject;
		}

		protected override Vector3 GetInitPosition()
		{
			// ここで画面外の位置を指定する
			return new Vector3(0.0f, 400.0f, 0.0f);
		}

		#region initialize
		public override void Initialize(object[] param)
		{
			// Assigned before anything else because AddItem and SetData read it.
			result = (GameResult)param[0];

			base.Initialize(param);


			AddItem();
			SetData();
			StartCoroutine(ShowAnimation());
			Show();

		}

		void AddItem()
		{
			// Reads entries 0–3, so grandPrixSingleRankings needs at least four; rows are named
			// "0" to "3".
			for (int i = 0; i < 4; i++)
			{
				GameObject item = NGUITools.AddChild(items, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "ResultGrandPrixItem"));
				item.name = i.ToString();
				item.GetComponent<ResultGrandPrixItem>().Init(result.grandPrixSingleRankings[i]);
			}
		}

		void SetData()
		{
			// Shown relative to the grand prix base, e.g. a stage of GRAND_PRIX_STAGE_NUM + 3
			// shows "3".
			stageNum.text = (SharedData.instance.stage - Constant.GRAND_PRIX_STAGE_NUM).ToString();

			if (result.newScore)
			{
				newRecord.SetActive(true);
				StartCoroutine(NewRecordAnimation());
			}
			else
			{
				newRecord.SetActive(false);
			}

			// A total of 0 shows "Retire" without the timer animation.
			if (result.grandPrixMyTotalScore == 0)
				totalRecordTime.text = "Retire";
			else
				StartCoroutine(TimerAnimation());

			// Exactly one of Next and Retry is visible, chosen by cleared.
			if (result.cleared)
			{
				nextButton.SetActive(true);
				retryButton.SetActive(false);
			}
			else
			{
				nextButton.SetActive(false);
				retryButton.SetActive(true);
			}
		}
		#endregion initialize

		#region animation
		IEnumerator ShowAnimation()
		{
			int num = 1;

			for (; ; )
			{
				topDeco.spriteName = "Stage_title_ani" + num;
				float waitTime = num == 1 ? 1.0f : 0.1f;
				// Cycles frames 1–6, since 6 % 6 + 1 = 1; frame 1 holds 1 s and the rest 0.1 s, so
				// one loop takes 1.5 s.
				num = num % 6 + 1;
				yield return new WaitForSeconds(waitTime);
			}
		}
		IEnumerator NewRecordAnimation()
		{
			int idx = 1;

			while (true)
			{
				newRecordText.spriteName = "badge_NewRecord_" + idx + "_en";
				// Alternates between frames 1 and 2 each second.
				idx = (idx % 2) + 1;
				yield return new WaitForSeconds(1.0f);
			}
		}
		IEnumerator TimerAnimation()
		{
			yield return new WaitForSeconds(1.5f);

			for (int i = 0; i < 40; i++)
			{
				int min = Random.Range(0, 99);
				int sec = Random.Range(0, 99);
				int mili = Random.Range(0, 99);

				totalRecordTime.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec) + ":" + string.Format("{0:D2}", mili);
				// Plays the count sound on each of the 40 random steps.
				SoundManager.instance.PlaySound("result_count_time");
				yield return new WaitForSeconds(0.02f);
			}
			totalRecordTime.text = result.grandPrixMyTotalScoreString;
		}

		#endregion animation

		void Retry()
		{
			SceneManager.instance.ShowLayer("StageInfoLayer");
		}
		void Close()
		{
			SceneManager.instance.GoToScene("GrandPrix");
		}
	}

}
