/*
 * Runs two polled countdowns as coroutines. The paid-hint countdown highlights the two blocks from
 * the logic manager's `GetHint` with animated border objects. The free-hint countdown calls the
 * game manager's `UseFreeHint` and then restarts itself. Both timers advance in 0.1 s ticks only
 * while `IsPlay` reports counted play, and both wait out shuffle mode before firing. `Initialize`
 * must run before `StartAutoHint`, because it caches the managers that `IsPlay` and `UsePayHint`
 * read and creates the border objects. `ReleaseHint` zeroes the free timer, hides the borders and
 * restarts the paid countdown.
 */
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
    public class AutoHint : SingletonGameobject<AutoHint>
    {
        /// <summary>
        /// The loop exits only after the counter passes this value, so the paid hint comes after
        /// roughly 5 seconds of counted play.
        /// </summary>
        const float PAY_HINT_TIME = 5.0f;
        /// <summary>
        /// Not constant despite its name: set by `Initialize` and `InitFreeHintINFO`, and forced to
        /// 3 for beginners.
        /// </summary>
        float FREE_HINT_TIME = 0;

        private TimeManager timeManager;
        private BossTimeManager bossTimeManager;
        private GridItem gridManager;
        private GameObject blocks;
        private GameObject[] blockBorder;
        /// <summary>
        /// Slot in `blockBorder` for the next border shown; it wraps modulo the array length, 2
        /// here.
        /// </summary>
        private int blockBorderIndex = 0;

        // 유료 힌트 사용 여부
        private bool hasPayHint;
        // 무료 힌트 사용 여부
        private bool hasFreeHint;

        /// <summary>
        /// Seconds of counted play. The running coroutine rereads these each tick, so setting one
        /// to 0 restarts its countdown without a new coroutine.
        /// </summary>
        float payHintTimer = 0;
        float freeHintTimer = 0;

        /// <summary>
        /// True while a paid hint is on screen; `UsePayHint` returns early while it is set, and
        /// only `ReleasePayHintMode` clears it.
        /// </summary>
        public bool isPayHintMode = false;
        public GameObject[] autoHintBlock = new GameObject[2];
        /// <summary>
        /// Each row holds the three position values passed to `GetGameObjectByPos` for one hinted
        /// block.
        /// </summary>
        int[,] newHintBlock = new int[2, 3];

        /// <summary>
        /// `SetBeginnerHintTime` runs last so it can override the free-hint arguments given here.
        /// </summary>
        public void Initialize(bool hasFreeHint, float freeHintTime)
        {
            timeManager = BoardController.instance.TimeManager;
            bossTimeManager = BoardController.instance.BossTimeManager;
            gridManager = BoardController.instance.GridManager;
            this.hasPayHint = Zenletia.Support.SharedData.instance.gameStart_AutoHintItemEquipped;
            this.hasFreeHint = hasFreeHint;
            this.FREE_HINT_TIME = freeHintTime;
            SetRefObject();
            SetBeginnerHintTime();
        }

        /// <summary>
        /// `hasFreeHint` is checked only when the free coroutine starts, but a new time applies at
        /// once because the running loop rereads it.
        /// </summary>
        public void InitFreeHintINFO(bool hasFreeHint, float freeHintTime)
        {
            this.hasFreeHint = hasFreeHint;
            this.FREE_HINT_TIME = freeHintTime;
        }

        private void SetRefObject()
        {
            // Two borders are created, one for each block of a hinted pair, parented under the
            // special-blocks grid.
            blocks = SceneManager.instance.FindGameObject("BlockGrid/SpecialBlocks");
            blockBorder = new GameObject[2];
            for (int i = 0; i < blockBorder.Length; i++)
            {
                blockBorder[i] = NGUITools.AddChild(blocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBorderAutoHint", true));
                blockBorder[i].SetActive(false);
            }
        }

        private void SetBeginnerHintTime()
        {
            // For example, a beginner outside battle mode always gets a free hint after 3 s of
            // play, whatever `Initialize` was passed.
            if (Zenletia.Support.MapData.instance.GetIsBeginner() && Zenletia.Support.ZenleTiaUtils.IsBattleIngame() == false)
            {
                hasFreeHint = true;
                FREE_HINT_TIME = 3.0f;
            }
        }

        public void StartAutoHint()
        {
            StartUsePayHint();
            StartUseFreeHint();
        }

        public void ResetFreeHint()
        {
            freeHintTimer = 0;
        }

        private void StartUsePayHint()
        {
            // The string-based stop only ends coroutines that were started by name, so the start
            // must use the name as well.
            StopCoroutine("StartPayHintTimer");
            payHintTimer = 0;
            StartCoroutine("StartPayHintTimer");
        }

        private void StartUseFreeHint()
        {
            StopCoroutine("StartFreeHintTimer");
            freeHintTimer = 0;
            StartCoroutine("StartFreeHintTimer");
        }

        private void StopUsePayHint()
        {
            payHintTimer = 0;
        }

        private void StopUseFreeHint()
        {
            freeHintTimer = 0;
        }

        /// <summary>
        /// Ends at once when no paid hint item is equipped.
        /// </summary>
        private IEnumerator StartPayHintTimer()
        {
            if (hasPayHint == true)
            {
                while (payHintTimer <= PAY_HINT_TIME)
                {
                    // The wait happens every tick, but time counts only while `IsPlay` is true, so
                    // paused time is not counted.
                    if (IsPlay())
                        payHintTimer += 0.1f;
                    yield return new WaitForSeconds(0.1f);
                }

                while (BoardController.instance.GameManager.IsShuffleMode())
                {
                    yield return new WaitForSeconds(0.1f);
                }

                // The coroutine ends here; the next paid countdown starts from
                // `ReleasePayHintMode` or from the retry in `UsePayHint`.
                UsePayHint();
            }
        }

        private IEnumerator StartFreeHintTimer()
        {
            if (hasFreeHint)
            {
                while (freeHintTimer <= FREE_HINT_TIME)
                {
                    if (IsPlay())
                        freeHintTimer += 0.1f;
                    yield return new WaitForSeconds(0.1f);
                }

                while (BoardController.instance.GameManager.IsShuffleMode())
                {
                    yield return new WaitForSeconds(0.1f);
                }

                // The free hint repeats: each use starts a fresh countdown from zero.
                BoardController.instance.GameManager.UseFreeHint();
                StartUseFreeHint();
            }
        }

        private void UsePayHint()
        {
            if (isPayHintMode == true)
                return;

            // A null result means no pair is available; the countdown then restarts so a hint is
            // tried again after another 5 s.
            newHintBlock = BoardController.instance.LogicManager.GetHint();

            if (newHintBlock != null)
            {
                autoHintBlock[0] = gridManager.GetGameObjectByPos(newHintBlock[0, 0], newHintBlock[0, 1], newHintBlock[0, 2]);
                autoHintBlock[1] = gridManager.GetGameObjectByPos(newHintBlock[1, 0], newHintBlock[1, 1], newHintBlock[1, 2]);
                ShowPayHint(autoHintBlock[0]);
                ShowPayHint(autoHintBlock[1]);
                SetPayHintMode();
                SoundManager.instance.PlaySound("auto_hint_block", false);
            }
            else
            {
                StartUsePayHint();
            }
        }

        private void ShowPayHint(GameObject go)
        {
            // The border sits at the block's local position plus the offset `GetFloorPosition`
            // returns for the block's `z` value.
            var floorPos = gridManager.GetFloorPosition(go.GetComponent<Zenletia.Model.Block>().z);
            blockBorder[blockBorderIndex].transform.localPosition = new Vector3(go.transform.localPosition.x + floorPos[0], go.transform.localPosition.y + floorPos[1], 0);
            blockBorder[blockBorderIndex].SetActive(true);

            blockBorder[blockBorderIndex].GetComponent<TweenScale>().ResetToBeginning();
            blockBorder[blockBorderIndex].GetComponent<TweenScale>().PlayForward();

            // `BorderAnim` keeps running until this border is deactivated.
            StartCoroutine(BorderAnim(blockBorder[blockBorderIndex]));

            var hint = blockBorder[blockBorderIndex].transform.Find("Hint");
            hint.gameObject.SetActive(true);
            hint.GetComponent<TweenPosition>().ResetToBeginning();
            hint.GetComponent<TweenPosition>().PlayForward();

            hint.GetComponent<TweenScale>().ResetToBeginning();
            hint.GetComponent<TweenScale>().PlayForward();

            // With the index at 0, the two calls in `UsePayHint` fill slot 0 and then slot 1,
            // which returns the index to 0.
            blockBorderIndex = (blockBorderIndex + 1) % blockBorder.Length;
        }

        private IEnumerator BorderAnim(GameObject go)
        {
            int index = 1;
            var border3 = go.transform.Find("Border3").gameObject;
            border3.SetActive(true);

            yield return new WaitForSeconds(0);
            while (go.activeSelf)
            {
                // Index starts at 1, so it goes 2, 1, 2 and so on, flipping the sprite variant
                // every 0.2 s.
                index = index % 2 + 1;
                border3.GetComponent<UISprite>().spriteName = "ef_chs_light0" + index + "_a";

                yield return new WaitForSeconds(0.2f);
            }
        }

        private void SetPayHintMode()
        {
            isPayHintMode = true;
        }

        /// <summary>
        /// Runs the same way whether or not a paid hint is showing.
        /// </summary>
        private void ReleasePayHintMode()
        {
            if (hasPayHint == true)
            {
                isPayHintMode = false;

                // Only the first slot is checked, because `UsePayHint` fills both slots together.
                if (autoHintBlock[0] != null)
                {
                    for (int i = 0; i < autoHintBlock.Length; i++)
                    {
                        autoHintBlock[i].GetComponent<Zenletia.Model.Block>().isHint = false;
                    }
                }
            }

            // Deactivating each border also ends its `BorderAnim` loop.
            if (blockBorder != null)
            {
                for (int i = 0; i < blockBorder.Length; i++)
                {
                    var hint = blockBorder[i].transform.Find("Hint");
                    hint.GetComponent<TweenPosition>().enabled = false;
                    hint.GetComponent<TweenScale>().enabled = false;
                    hint.gameObject.SetActive(false);
                    blockBorder[i].SetActive(false);
                }
            }

            if (hasPayHint)
            {
                StartUsePayHint();
            }
        }

        public void ReleaseHint()
        {
            ResetFreeHint();
            ReleasePayHintMode();
        }

        /// <summary>
        /// Boss stages use the boss time manager, and normal stages use the regular one. Battle
        /// stages always return false, so neither hint timer advances there.
        /// </summary>
        private bool IsPlay()
        {
            if (Zenletia.Support.ZenleTiaUtils.IsBossIngame())
            {
                if (bossTimeManager.IsPlay() || bossTimeManager.IsFreezed() || bossTimeManager.IsPlusTime())
                    return true;
            }
            else if (Zenletia.Support.ZenleTiaUtils.IsBattleIngame() == false)
            {
                if (timeManager.IsPlay() || timeManager.IsFreezed() || timeManager.IsPlusTime())
                    return true;
            }
            
            return false;
        }

        public bool HasAutoHint()
        {
            if (hasFreeHint || hasPayHint)
                return true;

            return false;
        }
    }
}
