/*
 * Shows the player's last match ranking, with the level icon, profile, rank and the global
 * top-ranker list, all read from SharedData. On OK it either opens the ranking reward popup or
 * closes. Initialize shows the layer at once. When rewards exist, OnOK passes a close Action to
 * the popup, so this layer closes only after the popup runs it.
 */
using System;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.UserTag;
using Zenletia.World;
using UnityEngine;

namespace Zenletia.Battle
{
	public class BattleRankingRewardLayer : WorldPopupLayer
    {
        #region Private Fields

        private UISprite userLevelIcon;
        private UILabel userLevelText;
        private UserProfileUI profileUi;
        private UILabel userRank;
        private EndlessScrollView globalScrollView;

        #endregion Private Fields

        #region Public Instance Methods

        public override void Initialize(object[] param)
        {
            base.Initialize(param);
            Show();
        }

        #endregion Public Instance Methods

        #region Protected Instance Methods

        protected override void GetRefObject()
        {
            userLevelIcon = transform.Find("Banner/Level/Icon").GetComponent<UISprite>();
            userLevelText = transform.Find("Banner/Level/Text").GetComponent<UILabel>();
            profileUi = transform.Find("Banner").GetComponent<UserProfileUI>();
            userRank = transform.Find("Banner/Rank").GetComponent<UILabel>();
            globalScrollView = transform.Find("List").GetComponent<EndlessScrollView>();
        }

        protected override void SetActiveStatus()
        {
        }

        protected override void Show()
        {
            // 名前・ランクエリア
            if (SharedData.instance.lastMatchRanking != null)
            {
                // The icon name uses the grade as two digits, so grade 3 gives vs_lv_03_s. With no
                // stored ranking, the icon and level text are left unchanged.
                userLevelIcon.spriteName = string.Format("vs_lv_{0}_s", ((int)SharedData.instance.lastMatchRanking.matchGrade).ToString("D2"));
                userLevelText.text = string.Format("Lv.{0}", SharedData.instance.lastMatchRanking.level);
            }

            // ユーザー名
            profileUi.Refresh(SingletonGameobject<LocalInfo>.instance.User);

            // 順位
            if (SharedData.instance.lastMatchRanking != null && SharedData.instance.lastMatchRanking.ranking > 0)
            {
                // Only a positive ranking gets a suffixed rank text; zero, a negative value or a
                // missing ranking shows No Score.
                userRank.text = ZenleTiaUtils.GetRankSuffix(SharedData.instance.lastMatchRanking.ranking);
            }
            else
            {
                userRank.text = "No Score";
            }

            // 上位ランカー
            globalScrollView.List = SharedData.instance.lastMatchTopRankings;
            // Refresh runs after List is assigned, so the view builds from the new top rankings;
            // scrolling is then limited to vertical.
            globalScrollView.Refresh();
            globalScrollView.movement = UIScrollView.Movement.Vertical;

            base.Show();
        }

        #endregion Protected Instance Methods

        #region Private Instance Methods

        /// <summary>
        /// Opens the reward popup only if the last ranking has at least one goods or pet reward,
        /// and plays the ranking sound first. The popup gets an Action that closes this layer, so
        /// the layer stays open beneath it until then. With no ranking or no rewards it closes at
        /// once.
        /// </summary>
        private void OnOK()
        {
            if (SharedData.instance.lastMatchRanking != null)
            {
                if (
                    (SharedData.instance.lastMatchRanking.goodsList != null
                     && SharedData.instance.lastMatchRanking.goodsList.Count > 0)
                    || (SharedData.instance.lastMatchRanking.rewardPets != null
                        && SharedData.instance.lastMatchRanking.rewardPets.Count > 0)
                )
                {
                    SoundManager.instance.PlaySound("result_global_ranking", false);
                    SceneManager.instance.ShowLayer("BattleRankingRewardPopup"
                        , SceneManager.HidePrevLayerType.NONE
                        , new object[] {
                            new Action(() =>
                            {
                                Close();
                            })
                        }, null);
                }
                else
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        protected override void Close()
        {
            base.Close();
        }

        #endregion Private Instance Methods
    }
}
