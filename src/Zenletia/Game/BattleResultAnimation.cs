using System;
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
	/// <summary>
	/// The end-of-match banners of the battle and grand prix boards: the time-over banner, the
	/// finish banner (won or lost, with the loading mark while the result is fetched), the
	/// infinite-blocks result, and the rank reached before the result screen. Each banner is a
	/// child shown for its animation's time.
	/// </summary>
	public class BattleResultAnimation : MonoBehaviour
	{
		private const float BANNER_TIME = 1.5f;

		public void ShowTimeOver(Action onEnd)
		{
			gameObject.SetActive(true);
			StartCoroutine(PlayBanner("TimeOver", onEnd));
		}

		/// <summary>
		/// The finish banner of a won (isClear) or lost match; with showLoading the loading mark
		/// stays on after it.
		/// </summary>
		public void Show(bool isClear, bool showLoading)
		{
			gameObject.SetActive(true);
			StartCoroutine(PlayBanner(isClear ? "Clear" : "Fail", () =>
			{
				transform.Find("Loading").gameObject.SetActive(showLoading);
			}));
		}

		public void ShowInfiniteBattleResult(bool isClear, Action onEnd)
		{
			gameObject.SetActive(true);
			StartCoroutine(PlayBanner(isClear ? "InfiniteWin" : "InfiniteLose", onEnd));
		}

		public void ShowBattleResult(bool isClear)
		{
			Show(isClear, true);
		}

		/// <summary>
		/// Takes the loading mark off and shows the rank reached, then calls onEnd.
		/// </summary>
		public void Hide(int rank, Action onEnd)
		{
			transform.Find("Loading").gameObject.SetActive(false);
			transform.Find("Rank/Label").GetComponent<UILabel>().text = rank.ToString();
			StartCoroutine(PlayBanner("Rank", onEnd));
		}

		private IEnumerator PlayBanner(string child, Action onEnd)
		{
			GameObject banner = transform.Find(child).gameObject;
			banner.SetActive(true);
			yield return new WaitForSeconds(BANNER_TIME);
			banner.SetActive(false);
			if (onEnd != null)
			{
				onEnd();
			}
		}
	}
}
