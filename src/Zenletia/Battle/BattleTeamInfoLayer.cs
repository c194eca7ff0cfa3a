/*
 * Shows an info panel for a team battle event in one of three states picked by the caller: before
 * it starts, while it runs, or after it ends. Initialize unpacks five positional parameters.
 * SetRefObject then looks up the child widgets, SetData fills only the panel for the current
 * state, and Show activates that panel alone before showing the layer. This order matters because
 * each later step reads fields the earlier ones set. Close hides the layer and then runs the
 * caller's callback.
 */
using UnityEngine;
using System;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
    public class BattleTeamInfoLayer : LayerManager
    {
        /// <summary>
        /// Selects which of the three child panels (Beginning, Ongoing, Finished) is shown and
        /// filled.
        /// </summary>
        public enum BATTLE_TEAM_STATUS
        {
            BEGINNING,
            ONGOING,
            FINISHED,
        };

        //Beginning
        private GameObject beginning = null;
        private UISprite beginningTeamIcon = null;
        private UILabel beginningEventPeriod = null;
        private UILabel beginningMode = null;
        private UILabel beginningRewardPeriod = null;
        private UILabel beginningDescription = null;

        //Ongoing
        private GameObject ongoing = null;
        private UISprite ongoingTeamIcon = null;
        private UILabel ongoingEventPeriodLabel = null;
        private UILabel ongoingEventPeriod = null;
        private UILabel ongoingThisWeekPeriodLabel = null;
        private UILabel ongoingThisWeekPeriod = null;
        private UILabel ongoingRewardPeriod = null;
        private UILabel ongoingDescription = null;

        //Finished
        private GameObject finished = null;

        private BATTLE_TEAM_STATUS status;
        private MatchEventInfo matchEventInfo = null;
        private BattleTeam battleTeam = null;
        /// <summary>
        /// Position in matchV2EventSets of the week in play. SetData reads that set in both the
        /// beginning and ongoing states, so it must be a valid index into that list.
        /// </summary>
        private int ongoingEventSetIndex;
        /// <summary>
        /// Run after the layer is hidden by Close; may be null.
        /// </summary>
        private Action callback;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            // The array must hold, in this order, the event info, the team, the status, the event
            // set index as a boxed int and the close callback. A wrong type at any slot throws an
            // InvalidCastException on its cast.
            matchEventInfo = (MatchEventInfo)param[0];
            battleTeam = (BattleTeam)param[1];
            status = (BATTLE_TEAM_STATUS)param[2];
            ongoingEventSetIndex = (int)param[3];
            callback = (Action)param[4];

            SetRefObject();
            SetData();
            Show();
        }

        /// <summary>
        /// Each path is relative to this layer's transform; a renamed or missing child makes Find
        /// return null and the call that follows throws.
        /// </summary>
        private void SetRefObject()
        {
            // Beginning
            beginning = this.transform.Find("Beginning").gameObject;
            beginningTeamIcon = this.transform.Find("Beginning/Body/Title/Icon").GetComponent<UISprite>();
            beginningEventPeriod = this.transform.Find("Beginning/Body/Content/Text1").GetComponent<UILabel>();
            beginningMode = this.transform.Find("Beginning/Body/Content/Text2").GetComponent<UILabel>();
            beginningRewardPeriod = this.transform.Find("Beginning/Body/Content/Text3").GetComponent<UILabel>();
            beginningDescription = this.transform.Find("Beginning/Body/Description").GetComponent<UILabel>();

            // Ongoing
            ongoing = this.transform.Find("Ongoing").gameObject;
            ongoingTeamIcon = this.transform.Find("Ongoing/Body/Title/Icon").GetComponent<UISprite>();
            ongoingEventPeriodLabel = this.transform.Find("Ongoing/Body/Content/Label1").GetComponent<UILabel>();
            ongoingEventPeriod = this.transform.Find("Ongoing/Body/Content/Text1").GetComponent<UILabel>();
            ongoingThisWeekPeriodLabel = this.transform.Find("Ongoing/Body/Content/Label2").GetComponent<UILabel>();
            ongoingThisWeekPeriod = this.transform.Find("Ongoing/Body/Content/Text2").GetComponent<UILabel>();
            ongoingRewardPeriod = this.transform.Find("Ongoing/Body/Content/Text3").GetComponent<UILabel>();
            ongoingDescription = this.transform.Find("Ongoing/Body/Description").GetComponent<UILabel>();

            // Finished
            finished = this.transform.Find("Finished").gameObject;
        }

        private void Show()
        {
            switch (status) 
            {
            case BATTLE_TEAM_STATUS.BEGINNING:
                beginning.SetActive (true);
                ongoing.SetActive (false);
                finished.SetActive (false);
                break;
            case BATTLE_TEAM_STATUS.ONGOING:
                beginning.SetActive (false);
                ongoing.SetActive (true);
                finished.SetActive (false);
                break;
            case BATTLE_TEAM_STATUS.FINISHED:
                beginning.SetActive (false);
                ongoing.SetActive (false);
                finished.SetActive (true);
                break;
            }
                
            // Calls the base layer's Show overload with both arguments null; the parameterless
            // Show here only decides which panel is visible.
            Show(null, null);
        }

        private void SetData()
        {
            // Localized description text shared by both filled panels, chosen by whether the event
            // is a team match.
            string isTeamMatch;
            
            if (matchEventInfo.teamMatch)
            {
                isTeamMatch = ScriptLocalization.Get("Text.Battle.Team.Description.On");
            }
            else
            {
                isTeamMatch = ScriptLocalization.Get("Text.Battle.Team.Description.Off");
            }

            // The finished state has no case, so its panel keeps whatever its prefab holds.
            switch (status) 
            {
                case BATTLE_TEAM_STATUS.BEGINNING:
                {
                    beginningTeamIcon.spriteName = ImagePath.GetTeamMarkImage(battleTeam.battleTeamType, battleTeam.id);
                    // The beginning panel shows the match window and weekly reward window of the
                    // one set at ongoingEventSetIndex.
                    beginningEventPeriod.text = ConvertTimeToString(matchEventInfo.matchV2EventSets[ongoingEventSetIndex].matchFromDtm, matchEventInfo.matchV2EventSets[ongoingEventSetIndex].matchToDtm);
                    beginningRewardPeriod.text = ConvertTimeToString(matchEventInfo.matchV2EventSets[ongoingEventSetIndex].weeklyRewardFromDtm, matchEventInfo.matchV2EventSets[ongoingEventSetIndex].weeklyRewardToDtm);

                    string mode;
                    if (matchEventInfo.matchV2EventSets[ongoingEventSetIndex].matchMode == MatchEventMode.STAGE)
                    {
                        mode = ScriptLocalization.Get("Text.Battle.Team.Stage");
                    }
                    else
                    {
                        mode = ScriptLocalization.Get("Text.Battle.Team.Survival");
                    }
                    beginningMode.text = mode;
                    beginningDescription.text = isTeamMatch;
                }
                    break;
                case BATTLE_TEAM_STATUS.ONGOING:
                {
                    ongoingTeamIcon.spriteName = ImagePath.GetTeamMarkImage(battleTeam.battleTeamType, battleTeam.id);
                    // The ongoing panel shows the whole event span, labelled with the total number
                    // of sets, and this week's span, labelled with a 1-based week number. For
                    // example, index 0 with 4 sets formats the labels with 4 and 1.
                    ongoingEventPeriodLabel.text = string.Format(ScriptLocalization.Get("Text.Battle.Team.TeamPeriod"), matchEventInfo.matchV2EventSets.Count);
                    ongoingEventPeriod.text = ConvertTimeToString(matchEventInfo.begin, matchEventInfo.end);
                    ongoingThisWeekPeriodLabel.text = string.Format(ScriptLocalization.Get("Text.Battle.Team.ThisWeek"), ongoingEventSetIndex + 1);
                    ongoingThisWeekPeriod.text = ConvertTimeToString(matchEventInfo.matchV2EventSets[ongoingEventSetIndex].matchFromDtm, matchEventInfo.matchV2EventSets[ongoingEventSetIndex].matchToDtm);
                    // The reward window here is the event-wide team reward period, not the per-set
                    // weekly one used in the beginning panel.
                    ongoingRewardPeriod.text = ConvertTimeToString(matchEventInfo.teamRewardFromDtm, matchEventInfo.teamRewardToDtm);
                    ongoingDescription.text = isTeamMatch;
                }
                    break;
            }
        }

        /// <summary>
        /// Formats two timestamps, converted by JavaTimeStampToDateTime, as "MM/dd HH:mm ~ MM/dd
        /// HH:mm", with every field zero-padded to two digits and the year dropped. A start of 5
        /// March 09:05 and an end of 10 March 23:00 give "03/05 09:05 ~ 03/10 23:00".
        /// </summary>
        private string ConvertTimeToString(long from, long to)
        {
            DateTime fromDate = ZenleTiaUtils.JavaTimeStampToDateTime(from);
            DateTime toDate = ZenleTiaUtils.JavaTimeStampToDateTime(to);

            string fromMonth = string.Format("{0:D2}", fromDate.Month);
            string fromDay = string.Format("{0:D2}", fromDate.Day);
            string fromHour = string.Format("{0:D2}", fromDate.Hour);
            string fromMinute = string.Format("{0:D2}", fromDate.Minute);

            string fromTime = fromMonth + "/" + fromDay + " " + fromHour + ":" + fromMinute;
            
            string toMonth = string.Format("{0:D2}", toDate.Month);
            string toDay = string.Format("{0:D2}", toDate.Day);
            string toHour = string.Format("{0:D2}", toDate.Hour);
            string toMinute = string.Format("{0:D2}", toDate.Minute);

            string toTime = toMonth + "/" + toDay + " " + toHour + ":" + toMinute;

            return fromTime + " ~ " + toTime;
        }

        private void Close()
        {
            // The callback runs from the HideLayer completion action, so it fires after the layer
            // is hidden, not before.
            SceneManager.instance.HideLayer(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }
    }
}
