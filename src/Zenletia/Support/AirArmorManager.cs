/*
 * Connects the game to the ArmorSdk check and shows a warning popup when the check reports a
 * problem. Initialize registers a listener and the user id, and Check starts a check. The listener
 * records the reported type in the PopupInfo of the instance that the getter returns. Popup waits
 * briefly and acts only in the World or Ingame scene while a report is pending. Dismissing the
 * popup clears the report, and some choices load the Intro scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using ArmorSdk.Unity;

namespace Zenletia.Support
{
    public class AirArmorManager : Api
    {
        #region Singleton
        static AirArmorManager _instance;

        /// <summary>
        /// Reuses a component already in the scene if one is found. Otherwise it creates a
        /// GameObject, adds the component to it and keeps that object across scene loads.
        /// </summary>
        public static AirArmorManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(AirArmorManager)) as AirArmorManager;
                }

                if (_instance == null)
                {
                    GameObject obj = new GameObject("_" + typeof(AirArmorManager).ToString());
                    _instance = obj.AddComponent<AirArmorManager>();
                    DontDestroyOnLoad(_instance);
                }
                return _instance;
            }
        }
        #endregion
        #region Variable

        /// <summary>
        /// Sent with every check. The listener ignores the id it gets back.
        /// </summary>
        const int AIR_CALLBACK_ID_AIR_ARMOR_CHECK = 0;

        PopupInfo info;

        #endregion

        #region Initialize
        /// <summary>
        /// SetPopupInfo writes to info without a null check, so Awake must have run before any
        /// listener callback arrives.
        /// </summary>
        private void Awake()
        {
            info = new PopupInfo();
        }

        /// <summary>
        /// Registers the listener before setting the user id. SetUserId does nothing when there is
        /// no LocalInfo instance.
        /// </summary>
        public void Initialize()
        {
            SetAirArmor();
            SetUserId();
        }

        private void SetAirArmor()
        {
            const int EUAT_CPP = 1;

            IAirCallbackListener callback = new AirCallbackListener();
            AirInitialize(callback, EUAT_CPP);
        }

        private void SetUserId()
        {
            if (SingletonGameobject<LocalInfo>.instance != null)
            {
                AirSetUserId(SingletonGameobject<LocalInfo>.instance.User.mid);
            }
        }

        public void Check()
        {
            // The condition is the constant false, so the second argument is always 0.
            AirCheck(AIR_CALLBACK_ID_AIR_ARMOR_CHECK, false ? 1 : 0);
        }

        #endregion

        #region Popup

        public void Popup()
        {
            StartCoroutine(Show());
        }

        IEnumerator Show()
        {
            const float SHOW_TIME = 0.5f; // SVL 팝업과 출력 시간 차이를 두기 위해 대기 시간 추가

            yield return new WaitForSeconds(SHOW_TIME);

            // Outside World and Ingame, the pending report is kept, so a later Popup call in one
            // of those scenes can still show it.
            string currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            if (currentScene != "World" && currentScene != "Ingame")
            {
                yield break;
            }

            if (!info.isBlocked)
            {
                yield break;
            }

            // Any type not listed below shows nothing and leaves the report pending.
            switch (info.type)
            {
                case EAirCallbackType.AIR_CALLBACK_FAILED_CALLING: // 인증 시도 횟수 초과
                case EAirCallbackType.AIR_CALLBACK_DETECTED_SUSPICIOUS_TOOL: // 변조 위험 도구 탐지
                    // 치팅이므로 인트로씬으로 이동
                    global::SceneManager.instance.ShowPopup(Zenletia.Common.PopupLayer.PopupType.GENERAL, global::SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.AirArmor.Cheating"), UIWidget.Pivot.Center,
                    () =>
                    {
                        ResetPopupInfo();
                        // Clears the report before loading Intro so that it is not shown again.
                        global::SceneManager.instance.GoToScene("Intro", null);
                    },
                    null);
                    break;

                // Shows a confirm popup. Cancel only clears the report and stays in the scene,
                // while confirm clears it and loads Intro.
                case EAirCallbackType.AIR_CALLBACK_DETECTED_ROOTING:  // 단말 변조 위험
                case EAirCallbackType.AIR_CALLBACK_REPACKAGED_SUSPICIOUS_APP: // 패키지 변조 위험
                    global::SceneManager.instance.ShowPopup(Zenletia.Common.PopupLayer.PopupType.CONFIRM, global::SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.AirArmor.Rooting"), UIWidget.Pivot.Center,
                    () =>
                    {
                        // 취소 일때
                        ResetPopupInfo();
                    },
                    () =>
                    {
                        // 확인
                        ResetPopupInfo();
                        global::SceneManager.instance.GoToScene("Intro", null);
                    });
                    break;
            }
        }

        /// <summary>
        /// Each callback overwrites the stored type, so Popup shows only the last report received
        /// before it runs.
        /// </summary>
        void SetPopupInfo(EAirCallbackType type)
        {
            info.isBlocked = true;
            info.type = type;
        }

        void ResetPopupInfo()
        {
            info.isBlocked = false;
            info.type = EAirCallbackType.AIR_CALLBACK_NONE;
        }

        class PopupInfo
        {
            public bool isBlocked;
            public EAirCallbackType type;
        }

        #endregion

        #region Callback Class

        class AirCallbackListener : IAirCallbackListener
        {
            public void OnCallback(EAirCallbackType type, int id, string msg)
            {
                // Goes through the instance property rather than a stored reference. If no
                // instance exists yet, the getter creates one.
                AirArmorManager.instance.SetPopupInfo(type);
            }
        }

        #endregion
    }
}
