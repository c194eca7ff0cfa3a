/*
 * Result layer that plays one of two celebration sequences after its show animation, either a
 * friend rank-up or a world-best, using NGUI tweens added at runtime to the title, prize, hands
 * and platforms. The result object from the scene's `ResultManager` picks the path. `rankUp` is
 * consumed first; otherwise `becameTopRanker` is cleared and the world-best view runs. `Close`
 * shows the world-best view if `becameTopRanker` is still set, and otherwise hides the layer and
 * calls `NextStep`. Share buttons pass through the guest check, a confirm popup and the Facebook
 * manager, whose success callback shows a reward popup, logs data and closes. Firecrackers spawn
 * at random intervals while enabled.
 */
using System;
using System.Collections;
using Zenletia.Common;
using Zenletia.Extensions;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Game
{
    public class ResultRankUpLayer : Zenletia.Support.LayerManager
    {
        public GameObject gameManager;
        /// <summary>
        /// Profile slots ordered by ranking position; `myRank` indexes into this array.
        /// </summary>
        public GameObject[] user;
        public GameObject title;
        public GameObject icon;
        public GameObject prize;
        public GameObject dim;
        public GameObject prizeBackground;
        public GameObject shareBtn;
        /// <summary>
        /// Must hold at least as many entries as `tr`, which is five, because `InitDefaultAnim`
        /// indexes `hand` by `tr`'s length.
        /// </summary>
        public GameObject[] hand;
        public GameObject[] platform;
        public GameObject firecracker;

        private Zenletia.Model.GameResult result;
        /// <summary>
        /// Slots are shared by both paths. Rank-up uses `ts[0]` for the title. World-best uses
        /// `ts[0]` for the prize scale-in, `ts[1]` for the prize shrink and `ts[2]` for the title.
        /// </summary>
        private TweenScale[] ts = new TweenScale[3];
        private TweenAlpha[] ta = new TweenAlpha[2];
        private TweenPosition prizeTp;
        /// <summary>
        /// `tp[0]` is a user slot's tween and `tp[1]` onward are the platform tweens from
        /// `InitWorldBestAnim`.
        /// </summary>
        private TweenPosition[] tp = new TweenPosition[3];
        private TweenRotation[] tr = new TweenRotation[5];
        /// <summary>
        /// Index of the player's own entry in `friendRankings`; keeps its previous value, 0 at
        /// first, if no entry is marked mine.
        /// </summary>
        private int myRank;

        protected override Vector3 GetInitPosition()
        {
            return new Vector3(0f, 350f, 0f);
        }

        /// <summary>
        /// Result and rank are resolved before the base initialization. The title tweens are added
        /// and the title hidden before `Show`, so its intro starts from hidden.
        /// </summary>
        public override void Initialize(object[] param)
        {
            gameManager = GameObject.Find("GameManager").gameObject;
            dim = GameObject.Find("UI Root/Dim").gameObject;
            result = gameManager.GetComponent<ResultManager>().result;
            GetMyRank();
            base.Initialize(param);

            InitRankUpAnim();
            title.SetActive(false);

            Show(delegate
            {
                InitDefaultAnim();
                // `rankUp` is cleared so the sequence runs once. `becameTopRanker` stays set on
                // this path, so `Close` will show the world-best view afterwards.
                if (result.rankUp)
                {
                    result.rankUp = false;
                    ShowRankUpInfo();
                }
                else
                {
                    result.becameTopRanker = false;
                    ShowWorldBestInfo();
                }
            }, null);
        }

        private void InitDefaultAnim()
        {
            // If the rank falls outside the user slots, no hand tweens are created;
            // `ShowWorldBestAnim` skips the null entries this leaves.
            if (user.Length <= myRank)
            {
                return;
            }
            tp[0] = user[myRank].GetComponent<TweenPosition>();
            tp[0].method = UITweener.Method.EaseInOut;

            System.Random rand = new System.Random();
            for (int i = 0; i < tr.Length; i++)
            {
                tr[i] = hand[i].AddComponent<TweenRotation>();
                tr[i].from = new Vector3(0f, 0f, -40f);
                tr[i].to = new Vector3(0f, 0f, 40f);

                // `Next(2, 7)` gives 2 to 6, so each hand swings -40 to 40 degrees over 0.2 to 0.6
                // s; a draw of 4 gives 0.4 s.
                int duration = rand.Next(2, 7);
                tr[i].duration = duration/10f;
                tr[i].style = UITweener.Style.PingPong;
                
                // Disabled so the tween waits until `PlayForward` starts it.
                tr[i].enabled = false;
            }
        }

        private void InitRankUpAnim()
        {
            // The title shrinks from 4x to 1x while fading in over 0.5 s, matching the 0.5 s wait
            // in `ShowRankUpAnim`.
            ts[0] = title.AddComponent<TweenScale>();
            ts[0].from = new Vector3(4f, 4f);
            ts[0].to = new Vector3(1f, 1f);
            ts[0].duration = 0.5f;
            ts[0].method = UITweener.Method.EaseIn;
            ts[0].enabled = false;

            ta[0] = title.AddComponent<TweenAlpha>();
            ta[0].from = 0f;
            ta[0].to = 1f;
            ta[0].duration = 0.5f;
            ta[0].method = UITweener.Method.EaseIn;
            ta[0].enabled = false;
        }

        /// <summary>
        /// Title intro first, then after 0.5 s the player's slot slides and every hand starts
        /// swinging.
        /// </summary>
        private IEnumerator ShowRankUpAnim()
        {
            SoundManager.instance.PlaySound("result_friend_ranking", false);
            title.SetActive(true);

            ts[0].PlayForward();
            ta[0].PlayForward();
            yield return new WaitForSeconds(0.5f);

            tp[0].PlayForward();
            for (int i = 0; i < tr.Length; i++)
            {
                tr[i].PlayForward();
            }
        }

        private void ShowRankUpInfo()
        {
            Zenletia.Support.ItemManager.SetItemIcon(shareBtn.transform.Find("Icon").GetComponent<UISprite>(), result.rankupShareReward.goodsType);
            shareBtn.transform.Find("Amount").GetComponent<UILabel>().text = result.rankupShareReward.amount.ToString();

            // Assumes `friendRankings` has no more entries than there are user slots.
            for (int i = 0; i < result.friendRankings.Count; i++)
            {
                user[i].GetComponent<UserProfileUI>().Refresh(result.friendRankings[i].gameFriend);
            }
            StartCoroutine(ShowRankUpAnim());
        }

        private void GetMyRank()
        {
            for (int i = 0; i < result.friendRankings.Count; i++)
            {
                if (result.friendRankings[i].mine)
                {
                    myRank = i;
                    break;
                }
            }
        }

        private void InitWorldBestAnim()
        {
            // A second scale and alpha pair is added to the title with a faster 0.3 s, 3x-to-1x
            // intro.
            ts[2] = title.AddComponent<TweenScale>();
            ts[2].from = new Vector3(3f, 3f);
            ts[2].to = new Vector3(1f, 1f);
            ts[2].duration = 0.3f;
            ts[2].method = UITweener.Method.EaseIn;
            ts[2].enabled = false;

            ta[1] = title.AddComponent<TweenAlpha>();
            ta[1].from = 0f;
            ta[1].to = 1f;
            ta[1].duration = 0.3f;
            ta[1].method = UITweener.Method.EaseIn;
            ta[1].enabled = false;

            // The prize scales in from 1.6x to 0.8x. Later `ts[1]` shrinks it from 0.8x to 0.4x
            // while `prizeTp` drops it 60 units, from -320 to -380.
            ts[0] = prize.AddComponent<TweenScale>();
            ts[0].from = new Vector3(1.6f, 1.6f);
            ts[0].to = new Vector3(0.8f, 0.8f);
            ts[0].duration = 0.3f;
            ts[0].method = UITweener.Method.EaseIn;
            ts[0].enabled = false;

            ta[0] = prize.AddComponent<TweenAlpha>();
            ta[0].from = 0f;
            ta[0].to = 1f;
            ta[0].duration = 0.3f;
            ta[0].method = UITweener.Method.EaseIn;
            ta[0].enabled = false;

            ts[1] = prize.AddComponent<TweenScale>();
            ts[1].from = new Vector3(0.8f, 0.8f);
            ts[1].to = new Vector3(0.4f, 0.4f);
            ts[1].duration = 0.3f;
            ts[1].method = UITweener.Method.EaseIn;
            ts[1].enabled = false;

            prizeTp = prize.AddComponent<TweenPosition>();
            prizeTp.from = new Vector3(10f, -320f, 0);
            prizeTp.to = new Vector3(10f, -380f, 0);
            prizeTp.duration = 0.3f;
            prizeTp.method = UITweener.Method.EaseIn;
            prizeTp.enabled = false;

            // Platforms fill `tp[1]` and `tp[2]`; `ShowWorldBestAnim` plays both, so two platforms
            // are expected.
            for (int i = 0; i < platform.Length; i++)
            {
                tp[i + 1] = platform[i].GetComponent<TweenPosition>();
            }
        }

        /// <summary>
        /// Timeline: title at 0 s, prize at 0.3 s and platforms at 1.3 s. At 1.8 s the callback
        /// runs, the prize shrinks and drops, slot 0 slides and the hands restart. At 2.1 s the
        /// prize depth is raised and the layer shakes.
        /// </summary>
        private IEnumerator ShowWorldBestAnim(Action action)
        {
            title.SetActive(true);
            prizeBackground.SetActive(true);

            ts[2].PlayForward();
            ta[1].PlayForward();
            yield return new WaitForSeconds(0.3f);

            SoundManager.instance.PlaySound("result_global_ranking", false);
            prize.SetActive(true);
            ts[0].PlayForward();
            ta[0].PlayForward();
            yield return new WaitForSeconds(1f);

            tp[1].PlayForward();
            tp[2].PlayForward();
            yield return new WaitForSeconds(.5f);

            action();
            ts[1].PlayForward();
            prizeTp.PlayForward();

            tp[0] = user[0].GetComponent<TweenPosition>();
            tp[0].PlayForward();
            prizeBackground.SetActive(false);
            for (int i = 0; i < tr.Length; i++)
            {
                if (null == tr[i])
                {
                    continue;
                }
                tr[i].ResetToBeginning();
                tr[i].PlayForward();
            }
            yield return new WaitForSeconds(0.3f);

            prize.GetComponent<UISprite>().depth = 29;
            GameObjectExtension.Shake(this.gameObject);
        }

        /// <summary>
        /// `ShootFirecracker` reschedules itself every 0.2 to 0.9 s, so each enable starts another
        /// chain.
        /// </summary>
        private void OnEnable()
        {
            Invoke("ShootFirecracker", 0.5f);
        }

        private void ShootFirecracker()
        {
            StartCoroutine(FireFirecracker());
            Invoke("ShootFirecracker", UnityEngine.Random.Range(0.2f, 0.9f));
        }

        private IEnumerator FireFirecracker()
        {
            var go = NGUITools.AddChild(gameObject, firecracker);
            var pos = new Vector3(0f, 0f, 1f);
            // x is random across the screen width and centered on zero. y is `0..570 - 285 - 100`,
            // giving -385 to 185.
            pos.x += NGUITools.RandomRange(0, Screen.width) - Screen.width/2;
            pos.y += UnityEngine.Random.Range(0f, 570f) - 285f - 100f;
            go.transform.localPosition = pos;
            go.SetActive(true);
            yield return new WaitForSeconds(1f);
            UnityEngine.Object.Destroy(go);
        }

        private void ShowWorldBestInfo()
        {
            Zenletia.Support.ItemManager.SetItemIcon(shareBtn.transform.Find("Icon").GetComponent<UISprite>(), result.topRankShareReward.goodsType);
            shareBtn.transform.Find("Amount").GetComponent<UILabel>().text = result.topRankShareReward.amount.ToString();

            title.GetComponent<UISprite>().spriteName = Zenletia.Support.ScriptLocalization.Get("Sprite.Ingame.Text.wb");
            title.GetComponent<UISprite>().MakePixelPerfect();
            // The dim panel is raised to depth 100 for this view. Its old depth is saved here and
            // restored by the callback `ShowWorldBestAnim` runs at 1.8 s.
            var tempDimDepth = dim.GetComponent<UIPanel>().depth;
            dim.GetComponent<UIPanel>().depth = 100;
            dim.transform.Find("Image").GetComponent<UISprite>().depth = 20;
            // From now on the share button calls `ShareGlobalTopTimeline` instead of the rank-up
            // share.
            shareBtn.GetComponent<UIButtonMessage>().functionName = "ShareGlobalTopTimeline";

            for (int i = 0; i < user.Length; i++)
            {
                // Slide tweens are rewound and disabled so only the world-best timeline moves
                // them.
                user[i].GetComponent<TweenPosition>().ResetToBeginning();
                user[i].GetComponent<TweenPosition>().enabled = false;
            }
            // Slot 0 shows the best-ranking player. Slot i shows friend ranking i, or is hidden
            // when there is none.
            user[0].GetComponent<UserProfileUI>().Refresh(result.bestRanking.gameFriend);
            for (int i = 1; i < user.Length; i++)
            {
                var tempFriend = result.friendRankings != null && result.friendRankings.Count > i ? result.friendRankings[i].gameFriend : null;
                user[i].SetActive(tempFriend != null);
                if (tempFriend != null)
                {
                    user[i].GetComponent<UserProfileUI>().Refresh(tempFriend);
                }
            }

            InitWorldBestAnim();
            StartCoroutine(ShowWorldBestAnim(delegate
            {
                dim.GetComponent<UIPanel>().depth = tempDimDepth;
            }));
        }

        private void ShareRankUpTimeline()
        {
            SingletonGameobject<Zenletia.Support.SNS>.instance.SwitchToLoginUserIfGuest(delegate ()
            {
                // On confirm, the share is requested and the success callback and event data are
                // stored on the Facebook manager. The rank is sent one-based, so index 0 becomes
                // rank 1.
                var message = string.Format(Zenletia.Support.ScriptLocalization.Get("Text.ShareRankup.Question"), result.rankupShareReward.amount.ToString());
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Left,
                delegate
                {
                    SingletonGameobject<Zenletia.Support.CFaceBook_Manager>.instance.FBShare(Zenletia.Support.CFaceBook_Manager.SHARE_TYPE.RANK_UP, Zenletia.Support.SharedData.instance.stage, myRank + 1, 0);
                    SingletonGameobject<Zenletia.Support.CFaceBook_Manager>.instance.OnShareRankUp = new Action(ShareRankUpTimelineSuccess);

                    var ht = new Hashtable();
                    ht.Add("stageNum", Zenletia.Support.SharedData.instance.stage);
                    ht.Add("score", result.score);
                    ht.Add("rank", myRank + 1);
                    SingletonGameobject<Zenletia.Support.CFaceBook_Manager>.instance.m_ShareRankUp_Ht = ht;
                }, null);
            });
        }

        private void ShareGlobalTopTimeline()
        {
            SingletonGameobject<Zenletia.Support.SNS>.instance.SwitchToLoginUserIfGuest(delegate ()
            {
                var message = string.Format(Zenletia.Support.ScriptLocalization.Get("Text.ShareTopRank.Question"), result.topRankShareReward.amount.ToString());
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Left,
                delegate
                {
                    // Money data is saved before the share starts.
                    Zenletia.Support.ClientEvents.SaveMoneyDataBeforeAction();
                    SingletonGameobject<Zenletia.Support.CFaceBook_Manager>.instance.FBShare(Zenletia.Support.CFaceBook_Manager.SHARE_TYPE.GLOBAL_TOP, Zenletia.Support.SharedData.instance.stage, myRank + 1, 0);
                    SingletonGameobject<Zenletia.Support.CFaceBook_Manager>.instance.OnShareGlobal_TopRank = new Action(ShareGlobalTopTimelineSuccess);
                    
                    var ht = new Hashtable();
                    ht.Add("stageNum", Zenletia.Support.SharedData.instance.stage);
                    ht.Add("score", result.score);
                    SingletonGameobject<Zenletia.Support.CFaceBook_Manager>.instance.m_ShareGlobal_TopRank_Ht = ht;
                }, null);
            });
        }

        private void ShareRankUpTimelineSuccess()
        {
			// Both popup callbacks close the layer, so dismissing the popup either way continues.
			string msg = string.Format(Zenletia.Support.ScriptLocalization.Get("Text.ShareRankup.Success"), result.rankupShareReward.amount.ToString());
            SceneManager.instance.ShowPopup(
                PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Left,
                delegate()
                {
                    Close();
                },
                delegate()
                {
                    Close();
                });
            SendGrowthyData(result.rankupShareReward.goodsType);
        }

        private void ShareGlobalTopTimelineSuccess()
        {
			string msg = string.Format(Zenletia.Support.ScriptLocalization.Get("Text.ShareTopRank.Success"), result.topRankShareReward.amount.ToString());
            SceneManager.instance.ShowPopup(
                PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Left,
                delegate()
                {
                    Close();
                },
                delegate()
                {
                    Close();
                });
            SendGrowthyData(result.topRankShareReward.goodsType);
        }

        /// <summary>
        /// Logs a social show-off event and the reward money under the social-reward code.
        /// </summary>
        private void SendGrowthyData(GoodsType goodsType)
        {
            Zenletia.Support.ClientEvents.SocialLog(GrowthyCode.SOCIAL_CODE.SHOW_OFF, string.Empty);
            Zenletia.Support.ClientEvents.SendGrowthyGetMoneyData(goodsType, GrowthyCode.MONEY_CODE.G_SOCIAL_REWARD, "SHOW_OFF");
        }

        private void Close()
        {
            // Reached after a rank-up share or the rank-up path's close. When the player also
            // became top ranker, the world-best view is shown instead of leaving.
            if (result.becameTopRanker)
            {
                result.becameTopRanker = false;
                ShowWorldBestInfo();
                return;
            }
            SceneManager.instance.HideLayer(delegate()
            {
                gameManager.GetComponent<ResultManager>().NextStep();
            });
        }
    }
}
