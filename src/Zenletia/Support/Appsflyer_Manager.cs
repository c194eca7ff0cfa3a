/*
 * Reports game milestones to AppsFlyer as rich events through one scene-level instance. Init sets
 * up the SDK with the app id and key. After that, each tracking method does nothing unless the app
 * runs on Android. On Android it builds a string-to-string dictionary of event values, usually
 * holding the user id under "af_userid", and passes it with an event name to
 * AppsFlyer.trackRichEvent. Private *_Make_Dic helpers build the dictionaries for the stage, grand
 * prix, quest world, purchase and request events. Stage, grand prix and quest world events put the
 * stage number in the event name, so each milestone reported becomes its own event.
 */
using System;
using System.Collections.Generic;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Support
{
    public class Appsflyer_Manager : SingletonGameobject<Appsflyer_Manager>
    {

        private const String AppsFlyer_SDK_KEY = "YOUR_APPSFLYER_DEV_KEY";
        /// <summary>
        /// Used both as the app id given to the SDK in Init and as the "af_packagename" value of
        /// the start event.
        /// </summary>
        private const String Android_package_Name = "com.drarinix.zenletia.mm";
        [HideInInspector]
        public bool WorldEntry_ONOFF = false;

        /// <summary>
        /// Unlike the tracking methods, this runs on every platform. The second init argument is
        /// the callback object name handed to the SDK, and setIsDebug(true) turns SDK debug logging
        /// on in every build that calls this.
        /// </summary>
        public void Init()
        {
            Debug.Log("Android APPSFLYER Init!!!");
            AppsFlyer.setAppID(Android_package_Name);
            AppsFlyer.init(AppsFlyer_SDK_KEY, "AppsFlyerTrackerCallbacks");
            AppsFlyer.setIsDebug(true);
            Debug.Log("Android APPSFLYER Init Complete!!");

            _dontDestroyOnLoad();
        }

        public void StartAppTracking()
        {

            // Sends "af_startapp" with the package name; on any platform other than Android
            // nothing is sent.
            if (Application.platform == RuntimePlatform.Android)
            {
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();
                dicEventValues.Add("af_packagename", Android_package_Name);

                AppsFlyer.trackRichEvent("af_startapp", dicEventValues);

            }

        }

        //로그인 배치
        public void LoginTracking(string _UserId)
        {
            // Sends "af_login" carrying only the user id.
            if (Application.platform == RuntimePlatform.Android)
            {
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();
                dicEventValues.Add("af_userid", _UserId);

                AppsFlyer.trackRichEvent("af_login", dicEventValues);
            }
        }

        /// <summary>
        /// Reports only when the given stage equals the stage the local user record marks as
        /// active, so passing an earlier stage sends nothing. The first if and the second if are
        /// independent, so stages 5, 10, 15 and 20 satisfy both: stage 10 sends
        /// "af_every_stage_10_achieved" and also "af_stage_10_achieved".
        /// </summary>
        public void Tracking_Every_Stage(string _UserId, int _UserStageNum) //1부터20까지 일마다 트래킹, 31부터100까지 10단위 트래킹, 101부터 20 단위 트래킹
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                string eventName = null;
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                // Each stage from 1 to 20 gets its own "af_every_stage_N_achieved" event.
                if ((_UserStageNum >= 1 && _UserStageNum <= 20))
                {
                    if (LocalInfo.instance.User.activeStage == _UserStageNum)
                    {
                        eventName = string.Format("af_every_stage_{0}_achieved", _UserStageNum);
                        dicEventValues = Tracking_Stage_Make_Dic(_UserId, _UserStageNum);

                        AppsFlyer.trackRichEvent(eventName, dicEventValues);
                    }

                }
                // From 5 to 30 only multiples of 5 report: stage 25 sends "af_stage_25_achieved",
                // while stage 23 sends nothing.
                if (_UserStageNum >= 5 && _UserStageNum <= 30)
                {
                    if (_UserStageNum % 5 == 0)
                    {
                        if (LocalInfo.instance.User.activeStage == _UserStageNum)
                        {
                            eventName = string.Format("af_stage_{0}_achieved", _UserStageNum);
                            dicEventValues = Tracking_Stage_Make_Dic(_UserId, _UserStageNum);

                            AppsFlyer.trackRichEvent(eventName, dicEventValues);
                        }

                    }
                }
                else if (_UserStageNum >= 31 && _UserStageNum <= 100)
                {
                    if (_UserStageNum % 10 == 0)
                    {
                        if (LocalInfo.instance.User.activeStage == _UserStageNum)
                        {
                            eventName = string.Format("af_stage_{0}_achieved", _UserStageNum);
                            dicEventValues = Tracking_Stage_Make_Dic(_UserId, _UserStageNum);

                            AppsFlyer.trackRichEvent(eventName, dicEventValues);
                        }

                    }
                }
                else if (_UserStageNum >= 101)
                {
                    if (_UserStageNum % 20 == 0)
                    {
                        if (LocalInfo.instance.User.activeStage == _UserStageNum)
                        {
                            eventName = string.Format("af_stage_{0}_achieved", _UserStageNum);
                            dicEventValues = Tracking_Stage_Make_Dic(_UserId, _UserStageNum);

                            AppsFlyer.trackRichEvent(eventName, dicEventValues);
                        }

                    }
                }


            }

        }


        /// <summary>
        /// Only the HEART request type sends an event ("af_heart_send"); every other type falls to
        /// the default case and nothing is sent.
        /// </summary>
        public void Tracking_Facebook_Request(string _UserId, CFaceBook_Manager.REQUEST_TYPE _eType)
        {
            if (Application.platform == RuntimePlatform.Android)
            {

                string eventName = null;
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                switch (_eType)
                {
                    case CFaceBook_Manager.REQUEST_TYPE.HEART:
                        eventName = "af_heart_send";
                        dicEventValues = Tracking_Facebook_Request_Make_Dic(_UserId, _eType);
                        AppsFlyer.trackRichEvent(eventName, dicEventValues);
                        break;
                    default:
                        break;
                }

            }

        }

        Dictionary<string, string> Tracking_Facebook_Request_Make_Dic(string _UserId, CFaceBook_Manager.REQUEST_TYPE _eType)
        {
            Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

            dicEventValues.Add("af_userid", _UserId);
            // The request type is stored under its enum member name, for example "HEART".
            dicEventValues.Add("af_requesttype", _eType.ToString());

            return dicEventValues;
        }

        /// <summary>
        /// Stage 트래킹 시 Dic 만들기
        /// </summary>
        /// <param name="_UserId"></param>
        /// <param name="_UserStageNum"></param>
        /// <returns></returns>
        Dictionary<string, string> Tracking_Stage_Make_Dic(string _UserId, int _UserStageNum)
        {
            Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

            dicEventValues.Add("af_userid", _UserId);
            dicEventValues.Add("af_stagenum", _UserStageNum.ToString());

            return dicEventValues;
        }

        //펫 프리미엄 뽑기 프로젝트
        public void Tracking_Premium_pet_spin(string _UserId, string _ProductID)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                dicEventValues.Add("af_userid", _UserId);
                dicEventValues.Add("af_spintype", _ProductID);

                AppsFlyer.trackRichEvent("af_premium_pet_spin", dicEventValues);

            }

        }

        /// <summary>
        /// Differs from Tracking_Premium_pet_spin only in the event name, so both report the
        /// product id under the same "af_spintype" field.
        /// </summary>
        public void Tracking_Premium_pet_spin_Retry(string _UserId, string _ProductID)
        {

            if (Application.platform == RuntimePlatform.Android)
            {
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                dicEventValues.Add("af_userid", _UserId);
                dicEventValues.Add("af_spintype", _ProductID);

                AppsFlyer.trackRichEvent("af_premium_pet_spin_retry", dicEventValues);

            }
        }

        /// <summary>
        /// 보너스 스테이지 트래킹
        /// </summary>
        /// <param name="_UserId"></param>
        /// <param name="_UserCurStageNum">현재 단계까지 입장 배치</param>
        public void Tracking_Bonus_Stage(string _UserId, int _UserCurStageNum)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                dicEventValues.Add("af_userid", _UserId);
                // The stage is sent as a field value rather than in the event name, so every
                // bonus-stage entry shares the single "af_bonus_stage" event.
                dicEventValues.Add("af_curstagenum", _UserCurStageNum.ToString());

                AppsFlyer.trackRichEvent("af_bonus_stage", dicEventValues);

            }


        }

        public void Tracking_Costume_purchase(string _UserId)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                dicEventValues.Add("af_userid", _UserId);

                AppsFlyer.trackRichEvent("af_costume_purchase", dicEventValues);
            }
        }

        public void Tracking_IAP(string _UserId, Product _Product)
        {
            if (Application.platform == RuntimePlatform.Android)
            {

                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                // Content type, id, revenue and currency all come from Tracking_IAP_Make_Dic; the
                // event name is always "af_purchase".
                dicEventValues = Tracking_IAP_Make_Dic(_UserId, _Product);

                AppsFlyer.trackRichEvent("af_purchase", dicEventValues);

            }
        }

        Dictionary<string, string> Tracking_IAP_Make_Dic(string _UserId, Product _Product)
        {
            Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

            string contentType = null;
            string contentID = null;
            string revenue = null;
            // A DIAMOND product with totalGoodsAmount 500 gives "500Gem". A LIMITED or SPECIAL
            // product of another goods type gives that goods type's name. Any other product leaves
            // contentType null, and that null is still added as the value, which Dictionary
            // permits.
            if (_Product.goodsType == GoodsType.DIAMOND) // 다이아일 경우 트래킹
            {
                contentType = _Product.totalGoodsAmount.ToString() + "Gem";
            }
            else if (_Product.productGroup == ProductGroup.LIMITED || _Product.productGroup == ProductGroup.SPECIAL) //스페셜 세가지 타입 배치
            {
                contentType = _Product.goodsType.ToString();
            }

  
            contentID = _Product.productId;
            // Revenue is the product's originalPriceMMR as text, paired with the fixed currency
            // "MMK" added below.
            revenue = _Product.originalPriceMMR.ToString();


            dicEventValues.Add("af_userid", _UserId);
            dicEventValues.Add("af_content_type", contentType); // content 타입
            dicEventValues.Add("af_content_id", contentID); // 구매 아이템 ID
            dicEventValues.Add("af_revenue", revenue);
            dicEventValues.Add("af_currency", "MMK");

            return dicEventValues;
        }


        public void Tracking_GrandPrix(string _UserId, int _CurGrandprixStage)
        {
            if (Application.platform == RuntimePlatform.Android)
            {

                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                dicEventValues = Tracking_GrandrPrix_Make_Dic(_UserId, _CurGrandprixStage);
                // The event-name number and the "af_curgrandprixstagenum" field are both the stage
                // minus Constant.GRAND_PRIX_STAGE_NUM. With that constant as N, stage N+3 sends
                // "af_stage_3_grandprix" with the value "3".
                string eventName = string.Format("af_stage_{0}_grandprix", _CurGrandprixStage - Constant.GRAND_PRIX_STAGE_NUM);
                AppsFlyer.trackRichEvent(eventName, dicEventValues);
            }
        }

        Dictionary<string, string> Tracking_GrandrPrix_Make_Dic(string _UserId, int _CurGrandPrixStage)
        {
            Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

            dicEventValues.Add("af_userid", _UserId);
            dicEventValues.Add("af_curgrandprixstagenum", (_CurGrandPrixStage - Constant.GRAND_PRIX_STAGE_NUM).ToString());

            return dicEventValues;
        }


        public void Tracking_QuestWorld(string _UserId, int _CurQuestWorldStage)
        {
            if (Application.platform == RuntimePlatform.Android)
            {

                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                dicEventValues = Tracking_QuestWorld_Make_Dic(_UserId, _CurQuestWorldStage);
                // Same scheme as the grand prix event, offset by Constant.QUEST_STAGE_NUM: with
                // that constant as Q, stage Q+2 sends "af_stage_2_questworld" with
                // "af_cur_quest_world_stagenum" set to "2".
                string eventName = string.Format("af_stage_{0}_questworld", _CurQuestWorldStage - Constant.QUEST_STAGE_NUM);
                AppsFlyer.trackRichEvent(eventName, dicEventValues);
            }
        }

        Dictionary<string, string> Tracking_QuestWorld_Make_Dic(string _UserId, int _CurQuestWorldStage)
        {
            Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

            dicEventValues.Add("af_userid", _UserId);
            dicEventValues.Add("af_cur_quest_world_stagenum", (_CurQuestWorldStage - Constant.QUEST_STAGE_NUM).ToString());

            return dicEventValues;
        }

        /// <summary>
        /// 월드 입장 트래킹
        /// </summary>
        /// <param name="_UserId"></param>
        public void Tracking_Entry_World(string _UserId)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Debug.Log("Entry_World_Tracking Start!");

                // The one-field dictionary is built inline here; Tracking_Entry_World_Make_Dic
                // below builds the same dictionary.
                Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

                dicEventValues.Add("af_userid", _UserId);
                string eventName = "af_entry_world";

                AppsFlyer.trackRichEvent(eventName, dicEventValues);

                Debug.Log("Entry_World_Tracking Complete!");
            }
        }

        Dictionary<string, string> Tracking_Entry_World_Make_Dic(string _UserID)
        {
            Dictionary<string, string> dicEventValues = new Dictionary<string, string>();

            dicEventValues.Add("af_userid", _UserID);


            return dicEventValues;
        }
    }
}
