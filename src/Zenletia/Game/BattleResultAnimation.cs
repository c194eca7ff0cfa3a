using System;
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
    /// <summary>
    /// The end-of-match banners of the battle and grand prix boards: the time-over banner, the
    /// finish banner (won or lost, then the loading mark while the result is fetched), the
    /// infinite-blocks result, and the rank reached before the result screen.
    /// </summary>
    public class BattleResultAnimation : MonoBehaviour
    {
        public void ShowTimeOver(Action onEnd)
        {
            gameObject.SetActive(true);
            StartCoroutine(PlayThen("TimeOver", onEnd));
        }

        /// <summary>
        /// The finish banner of a won (isClear) or lost match; with showLoading the loading mark
        /// stays on after it.
        /// </summary>
        public void Show(bool isClear, bool showLoading)
        {
            gameObject.SetActive(true);
            StartCoroutine(PlayThen(isClear ? "Clear" : "Fail", () =>
            {
                if (showLoading)
                    transform.Find("Loading").gameObject.SetActive(true);
            }));
        }

        public void ShowInfiniteBattleResult(bool isClear, Action onEnd)
        {
            gameObject.SetActive(true);
            StartCoroutine(PlayThen(isClear ? "InfiniteWin" : "InfiniteLose", onEnd));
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
            StartCoroutine(PlayThen("Rank", onEnd));
        }

        private IEnumerator PlayThen(string child, Action onEnd)
        {
            yield return AnimationPlayer.Play(transform.Find(child).gameObject);
            if (onEnd != null)
                onEnd();
        }
    }
}
