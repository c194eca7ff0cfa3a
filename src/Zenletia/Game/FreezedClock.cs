/*
 * Drives the time-freeze item display. Awake caches the gauge, clock and break-gauge children and
 * hides the object. Initialize shows it, starts the animator and plays the time-stop sound.
 * StartClockTimer counts down from the number in the clock label once per second. It adds one
 * second of passed time to TimeManager per tick unless paused, then breaks the gauge. If no layer
 * is open, it resumes play through plus time or SetPlay. AutoIncrementSliderValue fills the
 * attached slider from 0 to 1 once each time it is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Support;

namespace Zenletia.Game
{
    public class FreezedClock : MonoBehaviour
    {
        [HideInInspector] public bool gameFreezerPurchased = false;

        GameManager gameManager;
        TimeManager timeManager;
        GameObject sliderGauge;
        GameObject breakGauge;
        GameObject clock;
        Animator animator;
        UILabel timeLabel;
        
        bool isPlay = true;

        private void Awake()
        {
            gameManager = BoardController.instance.GameManager;
            timeManager = BoardController.instance.TimeManager;
            sliderGauge = transform.Find("Gauge").gameObject;
            
            if (sliderGauge != null)
            {
                sliderGauge.AddComponent<AutoIncrementSliderValue>();
            }

            clock = transform.Find("Clock").gameObject;
            breakGauge = transform.Find("BreakGauge").gameObject;
            timeLabel = transform.Find("Clock/Time").GetComponent<UILabel>();
            breakGauge.SetActive(false);
                        
            // The clock stays hidden until Initialize activates it.
            gameObject.SetActive(false);
            animator = GetComponent<Animator>();
        }

        void OnCompleteAnimation()
        {
        }

        public void Initialize()
        {
            gameObject.SetActive(true);
            animator.enabled = true;
            
            gameFreezerPurchased = SingletonGameobject<LocalInfo>.instance.User.gameFreezerPurchased;
            SoundManager.instance.PlaySound("item_timestop");
        }       

        void BreakGauge()
        {
            SoundManager.instance.PlaySound("item_timestop_end");
            animator.enabled = false;
            clock.SetActive(false);
            sliderGauge.SetActive(false);
            breakGauge.SetActive(true);
        }
                        
        public void SetClockTimer(int second)
        {
            if (timeLabel != null)
            {
                timeLabel.text = second.ToString(); 
            }
        }

        public IEnumerator StartClockTimer()
        {
            // The start value is read back from the label, so the label must already hold a
            // number; int.Parse throws otherwise.
            int second = int.Parse(timeLabel.text);

            // From a label of 3, it shows 3, 2, 1 and 0 one second apart, adds 4 seconds of passed
            // time, and stops when second reaches -1. While paused, it keeps waiting without
            // counting; a pause begun during a wait skips that second's time.
            while (true)
            {
                if (second < 0)
                    break;
                
                if (isPlay)
                {
                    SetClockTimer(second);
                    second--;
                }

                yield return new WaitForSeconds(1);

                if (isPlay)
                {
                    timeManager.AddPassedTime(1);
                }
            }

            BreakGauge();
            
            gameFreezerPurchased = false;

            // Play resumes only if no layer is open over the game.
            if (!SceneManager.instance.IsExistLayer())
            {
                if (SharedData.instance.gameStart_Plus3SecItemEquipped)
                {
                    gameManager.plusTime.Play();
                }
                else
                {
                    timeManager.SetPlay();
                }
            }
        }

        public void PauseClockTimer()
        {
            isPlay = false;
        }

        public void ResumeClockTimer()
        {
            isPlay = true;
        }
        
    }

    public class AutoIncrementSliderValue : MonoBehaviour
    {
        UISlider mSlider;

        void OnEnable()
        {
            if (mSlider == null)
            {
                mSlider = GetComponent<UISlider>();
            }
            
            if (mSlider != null)
            {
                mSlider.value = 0;
            }
        }

        void Update()
        {
            if (mSlider != null)
            {
                // At 1.5 per second the slider fills in about 0.67 s. Clearing mSlider stops
                // further updates until OnEnable fetches the slider again.
                mSlider.value += Time.deltaTime * 1.5f;

                if (mSlider.value >= 1.0f)
                {
                    mSlider = null;
                }
            }
        }
    }
}
