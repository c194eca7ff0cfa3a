/*
 * A popup that offers to invite one friend to a battle and sends that invite at most once.
 * Initialize takes the friend and a completion callback from param, finds its child widgets by
 * path, and fills them with the friend's profile and the first entry of the shared invite reward
 * list. When the request succeeds, each reward the server returns is reported as a money event,
 * the callback runs and the layer hides. When the request fails, the layer only hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
    public class BattleInvitePopupLayer : LayerManager
    {
        private LineUser friend;
        private UserProfileUI profileUi;
        private UILabel desc;
        private UISprite rewardIcon;
        private UILabel rewardAmount;

        private List<Goods> rewards;

        private Action callback;
        private bool isTouch = false;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);
            // param[0] must be a LineUser and param[1] an Action; any other types throw an
            // InvalidCastException here.
            friend = (LineUser)param[0];
            callback = (Action)param[1];
            // Show reads rewards[0], so this shared list must hold at least one item when the
            // popup opens.
            rewards = SharedData.instance.inviteFriendsForBattleRewards;

            SetRefObject();
            Show();
        }

        private void SetRefObject()
        {
            profileUi = transform.Find("Body/Content/User").GetComponent<UserProfileUI>();
            desc = transform.Find("Body/Content/Text").GetComponent<UILabel>();
            rewardIcon = transform.Find("Body/Button/Ok/Icon").GetComponent<UISprite>();
            rewardAmount = transform.Find("Body/Button/Ok/Amount").GetComponent<UILabel>();
        }

        private void Show()
        {
            profileUi.Refresh(friend);
            desc.text = String.Format(ScriptLocalization.Get("Text.Battle.WeeklyReward.Invite.Desc"), friend.displayName, rewards[0].amount);
            ItemManager.SetItemIcon(rewardIcon, rewards[0].goodsType);
            rewardAmount.text = "x" + rewards[0].amount;
            Show(null, null);
        }

        private void SendInvite()
        {
            // isTouch is set before the request and never cleared, so repeated taps send at most
            // one invite for each popup instance.
            if (isTouch)
            {
                return;
            }

            isTouch = true;
            // Money data is saved before the request so it comes ahead of the reward events sent
            // on success.
            ClientEvents.SaveMoneyDataBeforeAction();

            var parameter = new Hashtable();
            parameter.Add("friendMid", friend.mid);
            ApiRequest.BattleInviteFriend(parameter)
            .Call(
                (Result result) =>
                {
                    SendGrowthyData(result.inviteMatchReward);
                    callback();
                    Close();
                },
                (ApiErrorType a) =>
                {
                    // On error the callback is skipped and the popup only closes.
                    Close();
                },
                null
            );
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(() => { });
        }

        private void SendGrowthyData(List<Goods> rewards)
        {
            // This walks the reward list returned by the server, which hides the rewards field
            // used for display; one event is sent for each item.
            for (int i = 0; i < rewards.Count; i++)
            {
                ClientEvents.SendGrowthyGetMoneyData(rewards[i].goodsType, GrowthyCode.MONEY_CODE.G_SOCIAL_REWARD, "INVITE_BATTLE");
            }
        }
    }
}
