/*
 * Persistent singleton whose methods forward session, user id and purchase calls to RuntimeJNI on
 * Android and do nothing on every other platform.
 */
using UnityEngine;

namespace Zenletia.Support
{
    public class CKDDI_Manager : SingletonGameobject<CKDDI_Manager>
    {
        private void Awake()
        {
            _dontDestroyOnLoad();
        }
        // Use this for initialization
        public void Init()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Debug.Log("Do something special here!");
                RuntimeJNI.init();
                Debug.Log("RuntimeJNI Init complete");
            }
        }


        public void Start_Session()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                RuntimeJNI.startSession();
            }
        }

        public void Finish_Session()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                RuntimeJNI.finishSession();
            }
        }

        public void User_ID(string _UserId)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                RuntimeJNI.userId(_UserId);
            }
        }

        /// <summary>
        /// The item name, quantity and both amounts are passed to RuntimeJNI unchanged.
        /// </summary>
        public void PurchaseEvent(string _ItemName , int _Quantity,double _Usd , double _Mmk)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                RuntimeJNI.purchaseEvent(_ItemName , _Quantity, _Usd, _Mmk);
            }
        }
    }
}
