/*
 * Shows one spirit as a Spine animation, with its level label, experience bar and ground texture,
 * and a separate one-shot "feeling" effect drawn over it. Awake caches the child objects by path.
 * One of the Init overloads must run next, because it captures the parent UIPanel that SetSpirit
 * and SetFeeling use and hides the feeling template. Each SetSpirit or SetFeeling call destroys
 * the previous Spine instance, builds a new one and subscribes to its Complete event, which drives
 * the two public finished callbacks.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using Zenletia.Model;

namespace Zenletia.Spirit
{
    public class SpiritBaseModel : MonoBehaviour
    {
        public delegate void CallbackFunc();

        public enum SpiritAnimType
        {
            IDLE_1,
            IDLE_2,
            IDLE_3,
            EAT_1,
            EAT_2,
            SLEEP,
            GROWING_UP
        }

        public enum FeelingType
        {
            NONE,
            ANGRY_1,
            ANGRY_2,
            EAT,
            FIREWORK,
            FLOWER_1,
            FLOWER_2,
            FLOWER_3,
            HEART_1,
            HEART_2,
            HEART_3,
            IRRITATION,
            LIGHT,
            NOTE,
            RAIN_1,
            RAIN_2,
            STAR,
            SUNSET,
            TWINKLE,
            ZZZ,
        }

        UIPanel rootPanel;
        GameObject spiritContainer;
        SkeletonAnimation spiritSpine;
        GameObject feelingContainer;
        GameObject feelingSpinePrefab;
        SkeletonAnimation feelingSpine;
        UITexture groundImage;
        UILabel levelText;
        UIProgressBar expProgressbar;

        /// <summary>
        /// Raised from Spine's Complete event on the spirit track. For looping clips Spine raises
        /// Complete at the end of every loop, so listeners can be called again and again while an
        /// idle clip plays.
        /// </summary>
        public CallbackFunc OnSpiritAnimationFinished;
        /// <summary>
        /// Raised when the feeling clone's effect completes, after that clone has already been
        /// hidden.
        /// </summary>
        public CallbackFunc OnFeelingAnimationFinished;

        /// <summary>
        /// Transform.Find returns null for a missing path, so a renamed or moved child makes these
        /// lines throw when the object wakes.
        /// </summary>
        void Awake()
        {
            Transform tr = transform;
            spiritContainer = tr.Find("SpiritContainer").gameObject;
            feelingContainer = tr.Find("FeelingContainer").gameObject;
            feelingSpinePrefab = tr.Find("FeelingContainer/Feeling").gameObject;
            groundImage = tr.Find("NormalContainer/Ground").GetComponent<UITexture>();
            levelText = tr.Find("NormalContainer/Level").GetComponent<UILabel>();
            expProgressbar = tr.Find("NormalContainer/ExpBar").GetComponent<UIProgressBar>();
        }

        /// <summary>
        /// Must run before SetSpirit and SetFeeling: both read rootPanel, one to attach the
        /// spirit's Spine and the other for the feeling renderer's sorting layer.
        /// </summary>
        public void Init()
        {
            rootPanel = transform.GetComponentInParent<UIPanel>();
            InitFeeling();
        }

        public void Init(UserSpirit userSpirit)
        {
            Init();
            SetSpirit(userSpirit);
        }

        /// <summary>
        /// Each overload builds on the one above it, so this one runs the panel lookup, the feeling
        /// reset, the spirit setup and then the ground texture, in that order.
        /// </summary>
        public void Init(UserSpirit userSpirit, UserSpiritBackground userSpiritBackground)
        {
            Init(userSpirit);
            SetGround(userSpiritBackground);
        }

        /// <summary>
        /// This form resets the experience bar to the spirit's current ratio; pass false to the
        /// two-argument form to leave the bar for a later tween.
        /// </summary>
        public void SetSpirit(UserSpirit userSpirit)
        {
            SetSpirit(userSpirit, true);
        }

        public void SetSpirit(UserSpirit userSpirit, bool isInitExpBar)
        {
            // The old Spine object is destroyed together with its Complete subscription, so only
            // the new instance can raise OnSpiritAnimationFinished.
            if (spiritSpine != null)
            {
                NGUITools.Destroy(spiritSpine.gameObject);
                spiritSpine = null;
            }

            spiritSpine = SpiritManager.instance.AttachSpine(userSpirit, spiritContainer, rootPanel).GetComponent<SkeletonAnimation>();
            spiritSpine.state.Complete += SpiritAnimationFinished;

            SetSpiritAnim(SpiritAnimType.IDLE_1);

            // The number is shown only below the meta's maxLevel. For example, level 3 with
            // maxLevel 10 gives "LV 3", while level 10 gives "LV MAX".
            if (userSpirit.level < SpiritManager.instance.GetSpiritMeta(userSpirit).maxLevel)
            {
                levelText.text = string.Format("LV {0}", userSpirit.level);
            }
            else
            {
                levelText.text = "LV MAX";
            }

            if (isInitExpBar == true)
            {
                expProgressbar.value = SpiritManager.instance.GetSpiritExpRatio(userSpirit);
            }
        }

        /// <summary>
        /// Maps each type to a Spine clip on track 0, replacing whatever that track was playing.
        /// The idle, sleep and growing-up clips loop; the two eat clips play once. Does nothing
        /// until SetSpirit has created the Spine instance.
        /// </summary>
        public void SetSpiritAnim(SpiritAnimType spiritAnimType)
        {
            if (spiritSpine == null)
            {
                return;
            }

            switch (spiritAnimType)
            {
                case SpiritAnimType.IDLE_1:
                    spiritSpine.state.SetAnimation(0, "spirit_idle1", true);
                    break;

                case SpiritAnimType.IDLE_2:
                    spiritSpine.state.SetAnimation(0, "spirit_idle2", true);
                    break;

                case SpiritAnimType.IDLE_3:
                    spiritSpine.state.SetAnimation(0, "spirit_idle3", true);
                    break;

                case SpiritAnimType.EAT_1:
                    spiritSpine.state.SetAnimation(0, "spirit_eat", false);
                    break;

                case SpiritAnimType.EAT_2:
                    spiritSpine.state.SetAnimation(0, "spirit_eat2", false);
                    break;

                case SpiritAnimType.SLEEP:
                    spiritSpine.state.SetAnimation(0, "spirit_sleep", true);
                    break;

                case SpiritAnimType.GROWING_UP:
                    spiritSpine.state.SetAnimation(0, "spirit_GrowingUp", true);
                    break;

                // Any value without its own case falls back to the looping sleep clip.
                default:
                    spiritSpine.state.SetAnimation(0, "spirit_sleep", true);
                    break;
            }
        }

        /// <summary>
        /// Ignores entries with no animation, then forwards to the public callback. The finished
        /// clip is not passed on, so listeners cannot tell which one ended.
        /// </summary>
        void SpiritAnimationFinished(TrackEntry trackEntry)
        {
            if (trackEntry == null)
            {
                return;
            }

            if (trackEntry.animation == null)
            {
                return;
            }

            if (OnSpiritAnimationFinished != null)
            {
                OnSpiritAnimationFinished.Invoke();
            }
        }

        /// <summary>
        /// The template child stays hidden, so only the clones made by SetFeeling appear.
        /// </summary>
        void InitFeeling()
        {
            if (feelingSpinePrefab.activeSelf == true)
            {
                feelingSpinePrefab.SetActive(false);
            }
        }

        /// <summary>
        /// Each call clones the hidden template under the feeling container, replacing any earlier
        /// clone, and plays the chosen effect once on track 0. NONE has no case, so it leaves the
        /// new clone active with no animation set here.
        /// </summary>
        public void SetFeeling(FeelingType feelingType)
        {
            if (feelingSpine != null)
            {
                NGUITools.Destroy(feelingSpine.gameObject);
                feelingSpine = null;
            }

            feelingSpine = NGUITools.AddChild(feelingContainer, feelingSpinePrefab).GetComponent<SkeletonAnimation>();
            // The clone copies the template's inactive state, so it has to be switched on
            // explicitly.
            feelingSpine.gameObject.SetActive(true);

            feelingSpine.transform.localScale = new Vector3(100f, 100f, 1f);
            // The effect uses the panel's sorting layer, so it sorts together with that panel's
            // renderers. The order is 1 by default and is raised for a few effects below.
            feelingSpine.GetComponent<MeshRenderer>().sortingLayerName = rootPanel.sortingLayerName;
            feelingSpine.GetComponent<MeshRenderer>().sortingOrder = 1;
            feelingSpine.state.Complete += FeelingAnimationFinished;

            switch (feelingType)
            {
                case FeelingType.ANGRY_1:
                    feelingSpine.state.SetAnimation(0, "angry", false);
                    break;

                case FeelingType.ANGRY_2:
                    feelingSpine.state.SetAnimation(0, "angry_2", false);
                    break;

                case FeelingType.EAT:
                    feelingSpine.state.SetAnimation(0, "eat", false);
                    break;

                case FeelingType.FIREWORK:
                    feelingSpine.state.SetAnimation(0, "firework", false);
                    break;

                case FeelingType.FLOWER_1:
                    // FLOWER_1, HEART_3, RAIN_1 and RAIN_2 raise the sorting order from 1 to 4, so
                    // they draw in front of renderers with a lower order in the same layer.
                    feelingSpine.GetComponent<MeshRenderer>().sortingOrder = 4;
                    feelingSpine.state.SetAnimation(0, "flower", false);
                    break;

                case FeelingType.FLOWER_2:
                    feelingSpine.state.SetAnimation(0, "flower_2", false);
                    break;

                case FeelingType.FLOWER_3:
                    feelingSpine.state.SetAnimation(0, "flower_3", false);
                    break;

                case FeelingType.HEART_1:
                    feelingSpine.state.SetAnimation(0, "heart", false);
                    break;

                case FeelingType.HEART_2:
                    feelingSpine.state.SetAnimation(0, "heart_2", false);
                    break;

                case FeelingType.HEART_3:
                    feelingSpine.GetComponent<MeshRenderer>().sortingOrder = 4;
                    feelingSpine.state.SetAnimation(0, "heart_3", false);
                    break;

                case FeelingType.IRRITATION:
                    feelingSpine.state.SetAnimation(0, "irritation", false);
                    break;

                case FeelingType.LIGHT:
                    feelingSpine.state.SetAnimation(0, "light", false);
                    break;

                case FeelingType.NOTE:
                    feelingSpine.state.SetAnimation(0, "note", false);
                    break;

                case FeelingType.RAIN_1:
                    feelingSpine.GetComponent<MeshRenderer>().sortingOrder = 4;
                    feelingSpine.state.SetAnimation(0, "rain", false);
                    break;

                case FeelingType.RAIN_2:
                    feelingSpine.GetComponent<MeshRenderer>().sortingOrder = 4;
                    feelingSpine.state.SetAnimation(0, "rain_2", false);
                    break;

                case FeelingType.STAR:
                    feelingSpine.state.SetAnimation(0, "star", false);
                    break;

                case FeelingType.SUNSET:
                    feelingSpine.state.SetAnimation(0, "sunset", false);
                    break;

                case FeelingType.TWINKLE:
                    feelingSpine.state.SetAnimation(0, "twinkle", false);
                    break;

                case FeelingType.ZZZ:
                    feelingSpine.state.SetAnimation(0, "zzz", false);
                    break;
            }
        }

        /// <summary>
        /// The finished clone is hidden rather than destroyed; the next SetFeeling call destroys
        /// it.
        /// </summary>
        void FeelingAnimationFinished(TrackEntry trackEntry)
        {
            if (trackEntry == null)
            {
                return;
            }

            if (trackEntry.animation == null)
            {
                return;
            }

            if (feelingSpine == null)
            {
                return;
            }

            feelingSpine.gameObject.SetActive(false);

            if (OnFeelingAnimationFinished != null)
            {
                OnFeelingAnimationFinished.Invoke();
            }
        }

        /// <summary>
        /// Looks the texture up by the background's id, so userSpiritBackground must not be null.
        /// </summary>
        public void SetGround(UserSpiritBackground userSpiritBackground)
        {
            groundImage.mainTexture = SpiritManager.instance.GetGroundTexture(userSpiritBackground.id);
        }

        /// <summary>
        /// Hands the target ratio and duration to the ProgressBarTweener on the bar. A bar already
        /// at 1 or above is first set to 0, so the tween starts from empty; for example, a full bar
        /// given 0.25 is reset to 0 before tweening to 0.25.
        /// </summary>
        public void SetExpRatio(float expRatio, float time = 0.5f)
        {
            if (expProgressbar.value < 1f)
            {
                expProgressbar.GetComponent<ProgressBarTweener>().SetValue(expRatio, time);
            }
            else
            {
                expProgressbar.value = 0f;
                expProgressbar.GetComponent<ProgressBarTweener>().SetValue(expRatio, time);
            }            
        }
    }
}
