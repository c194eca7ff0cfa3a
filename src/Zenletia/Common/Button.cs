/*
 * Handles press and release for a UI button. A press shrinks the button with a tween and plays a
 * sound; a release plays the click sound, fires the delegate and UnityEvent listeners, then scales
 * the button back. The enablePress and enableRelease flags order these steps so that a new press
 * waits until the previous shrink and restore finish. SetButtonEnable ties the enable flag to the
 * collider and the optional enabled and disabled visuals.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Zenletia.Support;


namespace Zenletia.Common
{
    public class Button : MonoBehaviour
    {
        public delegate void __OnMouseClick();
        public __OnMouseClick OnMouseClick;

        public delegate void __OnMouseClick2( int index );
        public __OnMouseClick2 OnMouseClick2;

        public delegate void __OnMouseDown();
        public __OnMouseDown OnMouseDown;

        /// <summary>
        /// index is passed to OnMouseClick2. type selects the press sound from buttonSound and must
        /// be -1, 0 or 1; the default 0 plays input_common.
        /// </summary>
        public int index;
        public int type;

        private string _sSoundOnPress;
        private	string[] buttonSound = {"input_common", "cancel_common"};

        private string _sSoundOnClick;
        private bool _enable = true;
        [SerializeField]
        private GameObject enableRootUi;
        /// <summary>
        /// 有効ではない時に起動するUi
        /// </summary>
        [SerializeField]
        private GameObject disableRootUi;

        /// <summary>
        /// ボタンの表示を有効ではない場合に非表示にする
        /// </summary>
        [SerializeField]
        private bool hideOnDeactive;

        TweenScale ts;
        UIPlaySound ps;
        
        public UnityEvent onPress;
        public UnityEvent onClick;

        bool enablePress = false;
        bool enableRelease = false;

        private Collider buttonCollider;


        void OnEnable()
        {
            enablePress = true;
            enableRelease = false;
            if (null == ts)
            {
                ts = gameObject.AddComponent<TweenScale>();
                Vector3 s = transform.localScale;
                ts.from = s;
                // The tween is built once, from the scale at first enable: (1,1,1) shrinks to
                // (0.9,0.9,1) over 0.1 s.
                s -= new Vector3(0.1f, 0.1f, 0f);
                ts.to = s;
                ts.duration = 0.1f;
                ts.enabled = false;
            }
        }
        
        public void OnDestroy()
        {
            OnMouseClick = null;
            OnMouseClick2 = null;
        }

        /// <summary>
        /// This flag only gates OnPress; unlike SetButtonEnable, it leaves the collider and visuals
        /// untouched.
        /// </summary>
        public bool enable
        {
            get { return _enable; }
            set{ _enable = value; }
        }

        public string soundOnPress
        {
            set { _sSoundOnPress = value; }
        }

        public string soundOnClick
        {
            set { _sSoundOnClick = value; }
        }

        public void SetButtonEnable(bool enable)
        {
            this.enable = enable;
            if ( buttonCollider == null )
            {
                buttonCollider = gameObject.GetComponent<Collider>();
            }

            if ( buttonCollider != null )
            {
                buttonCollider.enabled = enable;
            }

            if (enableRootUi)
            {
                enableRootUi.SetActive(enable);
            }

            if (disableRootUi)
            {
                disableRootUi.SetActive(!enable);
            }

            if (hideOnDeactive)
            {
                gameObject.SetActive(enable);
            }
        }

        public void OnPress(bool isDown)
        {
            if (_enable == false)
                return;
            
            // Any call that is not a press on an active object falls through to the release
            // branch.
            if (isDown == true && gameObject.activeSelf)
            {
                if (OnMouseDown != null)
                    OnMouseDown();
                StartCoroutine(OnDown());
            }
            else
            {
                // サウンド再生
                SoundManager.instance.PlaySound(_sSoundOnClick);

                // 可変リスナー
                if (OnMouseClick != null)
                    OnMouseClick();
                if (OnMouseClick2 != null)
                    OnMouseClick2(index);

                // 決められたリスナー
                if (onPress != null)
                    onPress.Invoke();

                // Coroutines cannot start on an inactive object, and a listener may have hidden
                // the button.
                if (gameObject.activeSelf && gameObject.activeInHierarchy)
                {
                    StartCoroutine(OnUp());
                }
            }
        }
        
        IEnumerator OnDown()
        {
        	if( enablePress && !enableRelease )
        	{
        		enablePress = false;
        		ts.PlayForward();

                Scene inScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                // Press sounds are muted in the scene named Intro.
                bool isIntroActive = ( inScene.name == "Intro");

        		if( !isIntroActive )
        		{
        			if( type != -1 )
	                	SoundManager.instance.PlaySound( buttonSound[type] );
	                else
		                SoundManager.instance.PlaySound(_sSoundOnPress);
	        	}
        	
        		yield return new WaitForSeconds(0.1f);
        		// Release handling waits on this flag, so the restore never starts before the
        		// shrink has had its 0.1 s.
        		enableRelease = true;
        	}
        }
        
        IEnumerator OnUp()
        {
        	while(!enableRelease)
        	    yield return new WaitForSeconds(0.05f);

        	ts.PlayReverse();

        	yield return new WaitForSeconds(0.1f);        	
        	// Pressing is re-armed only after the reverse tween's 0.1 s, so presses during the
        	// restore are ignored.
        	enablePress = true;
        	enableRelease = false;
        }

        void OnClick()
        {
            // onClick is separate from onPress, which fires from the release branch of OnPress.
            if (onClick != null)
            {
                onClick.Invoke();
            }
        }
    }
}
