using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Game
{
    /// <summary>
    /// 피버모드 유저 인터페이스
    /// </summary>
    public class FeverModeUi : MonoBehaviour
    {
        public ProgressBarTweener scoreUi;              // 피버모드 점수 진척도
        public ProgressBarTweener feverScoreUi;         // 피버모드 잔여시간 진척도
        public UILabel feverTimeUi;                     // 피버모드 시간
        public UIButton startButtonUi;
        public AnimGroup normalStateAnimGroup;          // 평상시 애니메이션
        public AnimGroup feverEnableAnimGroup;          // 피버모드 가능 애니메이션
        public AnimGroup applyFeverAnimGroup;           // 피버모드 적용 애니메이션
        public AnimGroup comboBonusAnimGroup;           // 피버모드가 되는 콤보 애니메이션
        public AnimGroup itemBonusAnimGroup;            // 피버모드로 바뀌는 아이템 애니메이션
        public AnimGroup petBonusAnimGroup;             // 펫한테 보너스 받는 애니메이션

        private FeverMode feverMode;                    // 피버모드 데이터
        private Func<bool> CanUseFeverModeFunc;         // 피버모드 전환이 가능한지 검사하는 함수 포인터
        private List<int> ComboCountToShowBonuseAnim = new List<int>() { 3, 6, 8, 10 };
        private float feverModeMaxScore;                // 피버모드 최대 점수
        private Coroutine feverTimeAppendCoroutine;     // 피버모드 시간 진척도를 증가시키는 코루틴 객체

        public void Initialize(FeverMode feverMode, GameManager gameManager, Func<bool> CanUseFeverModeFunc)
        {
            this.feverMode = feverMode;
            this.CanUseFeverModeFunc = CanUseFeverModeFunc;

            feverModeMaxScore = feverMode.FeverModeMaxScore;

            scoreUi.ResetValue(0f);
            feverScoreUi.ResetValue(0f);
            normalStateAnimGroup.Play(null);

            // Keep the click delegates registered after they fire, so the button can start fever
            // mode again in later rounds.
            startButtonUi.onClick.ForEach(e => e.oneShot = false);

            // 피버모드 관련 이벤트 핸들러 등록
            feverMode.onFeverModeScore += OnFeverModeScore;
            feverMode.onFeverModeEnable += OnFeverModeEnable;
            feverMode.onFeverModeStart += OnFeverModeStart;
            feverMode.onFeverModeLeftTime += OnFeverModeLeftTime;
            feverMode.onFeverModeEnd += OnFeverModeEnd;

            gameManager.onRemoveBlocks -= OnRemoveBlocks;
            // Removing before adding keeps one subscription when Initialize runs more than once.
            gameManager.onRemoveBlocks += OnRemoveBlocks;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        private void PrintLeftSeconds(float leftSeconds)
        {
            // At most one decimal, for example 7.26 shows "7.3 sec" and 5 shows "5 sec".
            feverTimeUi.text = string.Format("{0:0.#} sec", leftSeconds);
        }

        private void OnRemoveBlocks(Block firstBlock, int comboCount, BlockItem.ItemType itemType)
        {
            if (feverMode.IsNormalMode)
            {
                // Only in normal mode, and only at the listed combo counts. The combo animation
                // takes precedence, so an item bonus on the same removal is not shown.
                if (ComboCountToShowBonuseAnim.Contains(comboCount))
                {
                    comboBonusAnimGroup.Play(null);
                    return;
                }

                if (feverMode.HasBonusScore(itemType))
                {
                    itemBonusAnimGroup.Play(null);
                    return;
                }
            }
        }

        /// <summary>
        /// 점수가 변경되었을때 처리할 함수
        /// </summary>
        private void OnFeverModeScore(int score)
        {
            // The float cast keeps the fraction, for example 150 of 300 gives 0.5 rather than 0.
            scoreUi.SetValue((float)score / feverModeMaxScore, 0.1f);
        }

        /// <summary>
        /// 피버모드 가능 상태가 되었을때 호출할 함수
        /// </summary>
        private void OnFeverModeEnable()
        {
            feverEnableAnimGroup.Play(null);

            // Show the default time first. If a pet bonus exists, the coroutine replaces it with
            // the total after 0.2 seconds.
            PrintLeftSeconds(feverMode.DefaultFeverTime);

            if (feverMode.AddedFeverTime > 0f)
            {
                petBonusAnimGroup.Play(null);

                // 이전에 숫자 증가중인 코루틴이 수행중이라면 정지
                if (feverTimeAppendCoroutine != null)
                {
                    StopCoroutine(feverTimeAppendCoroutine);
                }

                feverTimeAppendCoroutine = StartCoroutine(StartToShowSecondAdded(feverMode.AddedFeverTime));
            }
        }

        /// <summary>
        /// 피버모드가 활성화되었을때 호출할 함수
        /// </summary>
        private void OnFeverModeStart()
        {
            // Stop the pending total-time display so it cannot overwrite the label once the mode
            // has started. Clear the handle so OnFeverModeEnable sees nothing running.
            if (feverTimeAppendCoroutine != null)
            {
                StopCoroutine(feverTimeAppendCoroutine);
                feverTimeAppendCoroutine = null;
            }
            applyFeverAnimGroup.Play(null);
        }

        /// <summary>
        /// 피버모드 잔여시간이 갱신될때 호출할 함수
        /// </summary>
        private void OnFeverModeLeftTime(float leftSeconds)
        {
            // Clamp at 0 so an overshooting timer never drives the bar below empty, for example 3
            // of 10 seconds gives 0.3.
            float value = Mathf.Max(leftSeconds / feverMode.FeverModeTime, 0f);
            feverScoreUi.SetValue(value, 0.01f);
            PrintLeftSeconds(leftSeconds);
        }

        /// <summary>
        /// 피버모드가 비활성화되었을때 호출할 함수
        /// </summary>
        private void OnFeverModeEnd()
        {
            scoreUi.ResetValue(0f);
            feverScoreUi.ResetValue(1f);
            normalStateAnimGroup.Play(null);
        }

        /// <summary>
        /// 피버 시간에 보너스 시간이 추가되는 과정 보여주기
        /// </summary>
        private IEnumerator StartToShowSecondAdded(float addTime)
        {
            yield return new WaitForSeconds(0.2f);
            PrintLeftSeconds(feverMode.FeverModeTime);
            // Clear the handle once finished so no later stop targets a completed coroutine.
            feverTimeAppendCoroutine = null;
        }

        /// <summary>
        /// 피버모드 시작 버튼을 눌렀을때 처리할 함수
        /// </summary>
        public void OnStartFeverModeClicked()
        {
            // Ignore clicks while fever mode runs or when the supplied check refuses.
            if (feverMode.IsFeverMode || CanUseFeverModeFunc() == false)
            {
                return;
            }

            feverMode.ApplyFeverMode();
        }
    }
}
