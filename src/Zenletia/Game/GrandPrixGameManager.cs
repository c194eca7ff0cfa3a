/*
 * Runs the grand prix ending. Finish shows the battle result animation with its dim overlay and
 * asks ResultManager for the game result. A coroutine then polls every 0.1 s until the result
 * arrives, waits 1 s more, and hides the animation with the player's rank. Only after that does it
 * open ResultGrandPrixLayer with the result as its parameter. References are resolved in Awake,
 * which Finish depends on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    public class GrandPrixGameManager : MonoBehaviour
    {
        private ResultManager resultManager;
        private BattleResultAnimation resultAnimation;

        void Awake()
        {
            SetRefObject();
        }

        private void SetRefObject()
        {
            resultManager = GetComponent<ResultManager>();
            resultAnimation = SceneManager.instance.FindGameObject ("BattleResultAnimation").GetComponent<BattleResultAnimation>();
        }

        private void ShowDim()
        {
            resultAnimation.gameObject.transform.Find("Dim").gameObject.SetActive(true);
        }

        public void Finish(bool isClear)
        {
            ShowDim();
            resultAnimation.Show(isClear, true);
            resultManager.GetGameResult();
            StartCoroutine(GetResult());
        }

        private IEnumerator GetResult()
        {
            // There is no timeout: if the result never arrives, polling continues.
            while (resultManager.result == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(1.0f);

            resultAnimation.Hide(GetMyRank(), () =>
            {
                ShowResult();
            });
        }

        /// <summary>
        /// Defaults to rank 1 when there is no rankings list or no USER entry. With several USER
        /// entries, the last one wins.
        /// </summary>
        private int GetMyRank()
        {
            int rank = 1;

            if (resultManager.result.grandPrixSingleRankings != null)
            {
                for (int i = 0; i < resultManager.result.grandPrixSingleRankings.Count; i++)
                {
                    var rankData = resultManager.result.grandPrixSingleRankings[i];
                    if (rankData.racerType == GrandPrixRacerType.USER)
                    {
                        rank = rankData.rank;
                    }
                }
            }

            return rank;
        }

        private void ShowResult()
        {
            SceneManager.instance.ShowLayer (
                "ResultGrandPrixLayer",
                SceneManager.HidePrevLayerType.NONE,
                new object[] { resultManager.result },
                null);
        }
    }
}
