/*
 * Runs the grand prix clock and track display. While playing, Update counts down
 * TimeManager.remainTime, toggles hurry-up, triggers time-over at zero, shows elapsed time as
 * mm:ss and moves the racers. After clear, only the player's racer keeps updating. Init must run
 * after Start has resolved references: friend racers move at a constant speed that reaches
 * TRACK_LENGTH when their grade time is used up, while the player's racer advances by removed
 * blocks.
 */
using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    public class GrandPrixTimeManager : MonoBehaviour
    {
        private GameManager gameManager;
        private GameLogic logicManager;
        private TimeManager timeManager;

        private UILabel timer;
        private int passedTime;
        private TimeSpan t;

        private GameObject myChar;
        private float myCharRatio;
        private GameObject[] friendsChar = new GameObject[3];

        private int totalTime;
        private int limitTime;

        private int[] friendsTime = new int[3];
        private float[] friendsTimeRatio = new float[3];
        private int removedBlocks = 0;
        private float position;

        private float TRACK_LENGTH = 330f;

        void Start()
        {
            gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            logicManager = SingletonGameobject<BoardController>.instance.LogicManager;
            timeManager = SingletonGameobject<BoardController>.instance.TimeManager;
            SetRefObject();
        }

        void Update()
        {
            if (timeManager.IsReady())
            {
                // 未使用
            }
            else if (timeManager.IsPlay())
            {
                timeManager.remainTime -= Time.deltaTime;
                timeManager.AddPassedTime(Time.deltaTime);

                // Hurry-up is set on every frame inside the threshold and released on every frame
                // outside it.
                if (timeManager.remainTime > 0)
                {
                    // 残り時間がデフォルトで決められている時間を切った時（時間切れ直前）
                    if (timeManager.remainTime <= timeManager.hurryUpTime)
                    {
                        timeManager.SetHurryUp();
                    }
                    else
                    {
                        timeManager.ReleaseHurryUp();
                    }
                }
                else if (timeManager.remainTime <= 0)
                {
                    // Clamped to 0 so the elapsed-time display tops out at totalTime.
                    timeManager.remainTime = 0;
                    timeManager.ReleaseHurryUp();
                    timeManager.TimeOver();
                }

                SetTimer();
                MoveMyChar();
                MoveFriends();
            }
            else if (timeManager.IsClear())
            {
                MoveMyChar();
            }
        }

        private void SetRefObject ()
        {
            timer = SceneManager.instance.FindGameObject("Header/GrandPrix/TimeBar/Friends/My/Time/Text").GetComponent<UILabel>();

            myChar = SceneManager.instance.FindGameObject("Header/GrandPrix/TimeBar/Friends/My").gameObject;

            for (int i = 0; i < friendsChar.Length; i++)
            {
                friendsChar[i] = SceneManager.instance.FindGameObject("Header/GrandPrix/TimeBar/Friends/" + (i+1)).gameObject;
            }
        }

        // グランプリ用タイマの初期化
        public void Init()
        {
            totalTime = timeManager.totalTime;
            limitTime = MapData.instance.GetGrandPrixLimitTime();

            // Arrays are references, so this shares the array with timeManager.timeGrade, and the
            // loop below overwrites those values too. Calling Init a second time would subtract
            // limitTime again.
            friendsTime = timeManager.timeGrade;
            for (int i = 0; i < friendsTime.Length; i++)
            {
                // For example, limitTime 120 and grade 90 give 30 s and a speed of 330 / 30 = 11
                // units per second. A zero or negative time gives speed 0, so that racer never
                // moves.
                friendsTime[i] = limitTime - friendsTime[i];
                if (friendsTime[i] <= 0)
                {
                    friendsTimeRatio[i] = 0;
                }
                else
                {
                    friendsTimeRatio[i] = TRACK_LENGTH / friendsTime[i];
                }
            }

            // With 40 blocks remaining at Init the ratio is 8.25. Ten removed blocks then place
            // the player at 8.25 × 10 × 2 = 165, half the track.
            myCharRatio = TRACK_LENGTH / logicManager.remainBlock;

            SetRacer();
        }

        private void SetTimer ()
        {
            // Elapsed time is clamped to between 0 and totalTime and truncated to whole seconds.
            // For example, totalTime 90 and remainTime 15.7 give 74, shown as "01:14".
            passedTime = (int)(totalTime - timeManager.remainTime);
            if (passedTime < 0)
            {
                passedTime = 0;
            }
            else if (passedTime > totalTime)
            {
                passedTime = totalTime;
            }
            t = TimeSpan.FromSeconds(passedTime);
            timer.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        }

        private void SetRacer()
        {
            GrandPrixRacerType[] friendsType = { GrandPrixRacerType.NPC_A, GrandPrixRacerType.NPC_B, GrandPrixRacerType.NPC_C };
            for (int i = 0; i < friendsChar.Length; i++)
            {
                friendsChar[i].GetComponent<GrandPrixRacer>().SetRacerType(friendsType[i]);
            }

            myChar.GetComponent<GrandPrixRacer>().SetRacerType(GrandPrixRacerType.USER);
        }

        private void MoveFriends()
        {
            for (int i = 0; i < friendsChar.Length; i++)
            {
                friendsChar[i].GetComponent<GrandPrixRacer>().StartRacerAnimation();

                // Advances by speed × frame time and clamps at the track end. FinishRacerAnimation
                // is then called every frame, but only its first call acts.
                position = friendsChar[i].transform.localPosition.x + friendsTimeRatio[i] * Time.deltaTime;
                if (position >= TRACK_LENGTH)
                {
                    position = TRACK_LENGTH;
                    friendsChar[i].GetComponent<GrandPrixRacer>().FinishRacerAnimation();
                }
                friendsChar[i].transform.localPosition =  new Vector3(position, 0, 0);
            }
        }

        private void MoveMyChar()
        {
            myChar.GetComponent<GrandPrixRacer>().StartRacerAnimation();

            // The player's tween is rebuilt only when the removed count changes, running from the
            // current x to the new target.
            if (removedBlocks != gameManager.removedBlockCount)
            {
                removedBlocks = gameManager.removedBlockCount;
                position = (myCharRatio * removedBlocks * 2);
                if (position >= TRACK_LENGTH)
                {
                    position = TRACK_LENGTH;
                    myChar.GetComponent<GrandPrixRacer>().FinishRacerAnimation();
                }
                myChar.GetComponent<TweenPosition>().from = new Vector3(myChar.transform.localPosition.x, 0, 0);
                myChar.GetComponent<TweenPosition>().to = new Vector3(position, 0, 0);
                myChar.GetComponent<TweenPosition>().ResetToBeginning();
                myChar.GetComponent<TweenPosition>().PlayForward();
            }
        }

        /// <summary>
        /// Moves each friend back by the distance it covers in time seconds. For example, speed 11
        /// and time 3 move it back 33 units.
        /// </summary>
        public void ResumeTimer(float time)
        {
            for (int i = 0; i < friendsChar.Length; i++)
            {
                float position = friendsChar[i].transform.localPosition.x - friendsTimeRatio[i] * time;
                if (position >= TRACK_LENGTH)
                {
                    position = TRACK_LENGTH;
                }
                friendsChar[i].transform.localPosition =  new Vector3(position, 0, 0);
            }
        }

    }
}
