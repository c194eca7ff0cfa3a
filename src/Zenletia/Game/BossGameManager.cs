using System;
using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// The boss stage: the boss (Tutu) attacks the board on the seconds its skill patterns name,
    /// turning pairs of blocks into its blocks; removed time and boss blocks freeze or stun it,
    /// which stops its clock. Zenletia's figure marks how much of the board is cleared.
    /// </summary>
    public class BossGameManager : MonoBehaviour
    {
        const float TrackLength = 330f;

        GameManager gameManager;
        BossTimeManager bossTimeManager;
        GameObject tutu;
        GameObject zenletia;
        int nextPattern;
        int totalBlocks;
        float freezeEnd;
        bool paused;

        IEnumerator Start()
        {
            gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            bossTimeManager = SingletonGameobject<BoardController>.instance.BossTimeManager;
            tutu = SceneManager.instance.FindGameObject("Header/Boss/Tutu");
            zenletia = SceneManager.instance.FindGameObject("Header/Boss/Zenletia");

            // One frame lets GameManager's own Start set up the scene references first.
            yield return null;
            yield return StartCoroutine(gameManager.StartGameForBoss());
            totalBlocks = SingletonGameobject<BoardController>.instance.LogicManager.remainBlock;
            gameManager.Ready();
        }

        void Update()
        {
            if (paused)
            {
                return;
            }

            if (bossTimeManager.IsFreezed() && Time.time >= freezeEnd)
            {
                bossTimeManager.SetPlay();
                tutu.GetComponent<Animator>().Play("Idle");
            }

            if (!bossTimeManager.IsPlay() || MapData.instance.bossStageInfo == null || MapData.instance.bossStageInfo.bossSkillPatterns == null)
            {
                return;
            }

            var patterns = MapData.instance.bossStageInfo.bossSkillPatterns;
            if (nextPattern < patterns.Count && bossTimeManager.GetPassedTime() >= patterns[nextPattern].sec)
            {
                BossSkillPattern pattern = patterns[nextPattern++];
                GameLogic.Blocks blocks;
                if (Enum.TryParse(pattern.bossStageSkillType, true, out blocks))
                {
                    tutu.GetComponent<Animator>().Play("Attack");
                    gameManager.ChangeBlock(blocks, pattern.amount);
                }
            }
        }

        /// <summary>FREEZE or STUN the boss for a number of seconds; its clock stands still meanwhile.</summary>
        public void AttackToTutu(string attack, float seconds)
        {
            freezeEnd = Mathf.Max(freezeEnd, Time.time) + seconds;
            bossTimeManager.SetTimerFreezed();
            tutu.GetComponent<Animator>().Play(attack == "STUN" ? "Stun" : "Freeze");
        }

        /// <summary>Blocks were added: Zenletia's progress is measured against the larger board.</summary>
        public void ResetZenletiaPosition(int createdBlocks)
        {
            totalBlocks += createdBlocks;
            int remain = SingletonGameobject<BoardController>.instance.LogicManager.remainBlock;
            float cleared = totalBlocks > 0 ? (float)(totalBlocks - remain) / totalBlocks : 0f;
            zenletia.transform.localPosition = new Vector3(TrackLength * Mathf.Clamp01(cleared), 0, 0);
        }

        public void PauseBoss()
        {
            paused = true;
            tutu.GetComponent<Animator>().enabled = false;
        }

        public void ResumeBoss()
        {
            paused = false;
            tutu.GetComponent<Animator>().enabled = true;
        }

        /// <summary>The boss is beaten: its defeat plays, then the callback.</summary>
        public void Clear(Action action)
        {
            StartCoroutine(PlayClear(action));
        }

        IEnumerator PlayClear(Action action)
        {
            zenletia.transform.localPosition = new Vector3(TrackLength, 0, 0);
            Animator animator = tutu.GetComponent<Animator>();
            // The clear paused play, which stopped the boss's animator: its defeat still plays.
            animator.enabled = true;
            animator.Play("Defeat");
            yield return null;
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
            if (action != null)
            {
                action();
            }
        }
    }
}
