/*
 * The plus-time bonus gauge runs in three stages. Initialize activates the object and starts
 * SetupTimer, which has Update fill the slider from 0.4 to 1.0. Play switches TimeManager to
 * plus-time and starts TicTocTimer, which has Update drain the slider back to 0.4 over addTime
 * seconds. While draining, Update counts down the label and reports one passed second to
 * TimeManager per whole second. The coroutines hand work to Update through flags and
 * sliderInterval, polling the finish flags every 0.05 s. When the gauge drains, the gauge and
 * label hide, the break effect shows and time returns to play.
 */
using System;
using Zenletia.Extensions;
using UnityEngine;

namespace Zenletia.Game {
  public class PlusTime : MonoBehaviour {
    TimeManager timeManager;
    GameObject breakFreezer;
    GameObject plusTimeText;
    UISlider gaugeSlider;
    GameObject gaugeEffect;
    GameObject remainTime;
    UILabel remainTimeText;
    
    /// <summary>
    /// The gauge moves only between 0.4 and 1.0, so it never shows empty.
    /// </summary>
    float SLIDER_MAX     = 1.0f;
    float SLIDER_MIN     = 0.4f;
    /// <summary>
    /// The step the slider interval is sized for: the setup fill adds one interval per frame, and
    /// the drain scales it by Time.deltaTime over this step.
    /// </summary>
    float timeInterval   = 0.0175f;
    float addTime;

    bool isSetupSlider;
    bool isStartSlider;
    bool isFinishSetupSlider;
    bool isFinishStartSlider;
    
    float sliderInterval;
    int passedTime;
    float deltaTime;
    
    void Awake() {
      SetRefObject();
    }
  
    void Update() {
      if (isSetupSlider) {
        if (gaugeSlider.value < SLIDER_MAX) {
          // The fill is per frame, not scaled by time. 0.6 / (0.2 / 0.0175) is about 0.0525 per
          // frame, so it fills in about 12 frames whatever the frame rate.
          gaugeSlider.value += sliderInterval;
        }
        else {
          gaugeSlider.value = SLIDER_MAX;
          isFinishSetupSlider = true;
        }
      }
      
      // The drain pauses whenever TimeManager leaves plus-time, and resumes when Resume sets it
      // again.
      if (isStartSlider && timeManager.IsPlusTime()) {
        if (gaugeSlider.value > SLIDER_MIN) {
          gaugeSlider.value -= sliderInterval * Time.deltaTime / timeInterval;
          addTime -= Time.deltaTime;
          
          if (addTime <= 0) {
            addTime = 0;
          }
          
          // Ceiling rounds the countdown up, so 2.3 remaining seconds show as 3.
          remainTimeText.text = Math.Ceiling(addTime).ToString();
          deltaTime += Time.deltaTime;
          
          // This deltaTime field is the total plus-time elapsed. When its whole part changes, for
          // example from 0.98 to 1.01, exactly one second is added.
          if (passedTime != (int)deltaTime) {
            timeManager.AddPassedTime(1.0f);
            passedTime = (int)deltaTime;
          }
        }
        else {
          gaugeSlider.value = SLIDER_MIN;
          isFinishStartSlider = true;
        }
      }
    }
    
    private void SetRefObject() {
      timeManager     = SingletonGameobject<BoardController>.instance.TimeManager;
      breakFreezer    = transform.Find("Break").gameObject;
      plusTimeText    = transform.Find("Text").gameObject;
      gaugeSlider     = transform.Find("Gauge").GetComponent<UISlider>();
      gaugeEffect     = transform.Find("Gauge/Effect").gameObject;
      remainTime      = transform.Find("RemainTime").gameObject;
      remainTimeText  = transform.Find("RemainTime/Text").GetComponent<UILabel>();
    }
    
    public void Initialize() {
      gameObject.SetActive(true);
      addTime = 3.0f;
      StartCoroutine(SetupTimer());
    }
  
    public void Play() {
      timeManager.SetTimePlus();
      StartCoroutine(TicTocTimer());
    }
  
    private System.Collections.IEnumerator SetupTimer() {
      // The label starts at the full bonus of 3.
      remainTimeText.text = addTime.ToString();
      gaugeSlider.value = SLIDER_MIN;
      
      float setupTime = 0.2f;
      sliderInterval = (SLIDER_MAX - SLIDER_MIN) / (setupTime / timeInterval);
      isSetupSlider = true;
      
      while (!isFinishSetupSlider) {
        yield return new WaitForSeconds(0.05f);
      }
      
      isSetupSlider = false;
      
      gaugeEffect.SetActive(true);
      plusTimeText.SetActive(true);
      
      // Nothing follows this wait, so it does not delay any later step.
      yield return new WaitForSeconds(1.5f);
    }
  
    private System.Collections.IEnumerator TicTocTimer() {
      // 0.6 / (3 / 0.0175) is about 0.0035 per 0.0175 seconds, so the gauge empties after 3 seconds.
      sliderInterval = (SLIDER_MAX - SLIDER_MIN) / (addTime / timeInterval);
      isStartSlider = true;
      
      while (!isFinishStartSlider) {
        yield return new WaitForSeconds(0.05f);
      }
      
      isStartSlider = false;
      
      gaugeSlider.gameObject.SetActive(false);
      remainTime.SetActive(false);
      
      BreakFreezer();
    }
  
    private void BreakFreezer() {
      breakFreezer.SetActive(true);
      timeManager.SetPlay();

      // Clears the shared flag that marks the start-of-game +3 second item as equipped.
      Support.SharedData.instance.gameStart_Plus3SecItemEquipped = false;
    }
  
    public void Pause() {
    
    }
  
    public void Resume() {
      // Re-entering plus-time lets Update continue draining the gauge.
      timeManager.SetTimePlus();
    }
  }
}
