/*
 * Shows one ranking mission row. Awake caches the child widgets by path. Init binds the row to the
 * mission at its index in the owning layer's list and to the layer's ranking record, then draws
 * it. UpdateMissionListItem sets the panel, status icon, visible button, description, progress
 * text and rewards from that mission. Accepting a reward or changing the mission sends an API call
 * keyed by the mission's slot and writes the returned data back onto the layer. It then hands
 * control to the layer, or redraws this row after a short effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    /// <summary>
    /// ランキングミッション一覧リスト用アイテム　UI調整時に参照すること
    /// </summary>
    public class MissionRankingListItem : MonoBehaviour
    {
        //Background                 背景
        //ListIcon                   ミッションリスト：アイコン
        //Hidden                     裏ミッションアイコン
        //Requirement/State          進行状況
        //Requirement/Desc           説明
        //Requirement/Block          キーブロックアイコン親
        //Requirement/Block/Icon     キーブロックアイコン
        //Requirement/Desc2          説明(キーブロック用)
        //Reward/Item/Icon           報酬：アイテム：アイコン
        //Reward/Item/Amount         報酬：アイテム：数量
        //Reward/Point/Icon          報酬：ポイント：アイコン
        //Reward/Point/Text          報酬：ポイント：数量
        //Reward/Point/Bonus/Normal  報酬：ポイント：通常
        //Reward/Point/Bonus/Bonus   報酬：ポイント：ボーナス
        //Reward/Point/Bonus/Point   報酬：ポイント：結果
        //Reward/Point/Bonus/Line    報酬：ポイント：ライン
        //Button/Playing             ボタン　対象コンポ：「デュエル中」
        //Button/Accept              ボタン　対象コンポ：「受け取る」
        //Button/Complete            ボタン　対象コンポ：「達成済み」
        //Button/Change              ボタン　対象コンポ：「ミッション変更」

        private UISprite _background;
        private GameObject _hidden;
        private UISprite _listIcon;
        private UILabel _requirementState;
        private UILabel _requirementDesc;
        private GameObject _requirementBlock;
        private UISprite _requirementBlockIcon;
        private UILabel _requirementDesc2;
        private UISprite _rewardItemIcon;
        private UILabel _rewardItemAmount;
        private GameObject _rewardPoint;
        private UISprite _rewardPointIcon;
        private UILabel _rewardPointText;
        private UILabel _rewardPointBonusNormal;
        private UILabel _rewardPointBonusBonus;
        private UISprite _rewardPointBonusLine;
        private UILabel _rewardPointBonusPoint;
        private GameObject _buttonPlaying;
        private GameObject _buttonAccept;
        private GameObject _buttonComplete;
        private GameObject _buttonChange;
        /// <summary>
        /// Overlay sprite that MissionChangeAnim steps through its frames; Init hides it and the
        /// animation hides it again when done.
        /// </summary>
        private UISprite _changeEffect;

        /// <summary>
        /// Position of this row's mission in the layer's list at Init time; after a change the row
        /// finds its mission by slot instead.
        /// </summary>
        private int _index;
        private MissionRankingLayer _missionRankingLayer;
        private RankingMissionProgress _rankingMissionProgress;
        /// <summary>
        /// Taken from the layer at Init and used only for the bonus rate; OnAccept replaces the
        /// layer's record but does not update this field.
        /// </summary>
        private RankingRecord _missionRankingRecord;
        /// <summary>
        /// Slot sent to the reward and change API calls and used to find this row's mission again
        /// in a replaced list.
        /// </summary>
        private int _slotNum;

        /// <summary>
        /// Each Find path must exist under this object, since Find returns null for a missing child
        /// and the GetComponent or gameObject access that follows then throws; Init depends on
        /// these references.
        /// </summary>
        void Awake()
        {
            Transform transform = this.transform;
         
            _background = transform.Find("Background").GetComponent<UISprite>();

            _hidden = transform.Find("Hidden").gameObject;

            _listIcon = transform.Find("ListIcon").GetComponent<UISprite>();

            _requirementState = transform.Find("Requirement/State").GetComponent<UILabel>();
            _requirementDesc = transform.Find("Requirement/Desc").GetComponent<UILabel>();
            _requirementBlock = transform.Find("Requirement/Block").gameObject;
            _requirementBlockIcon = transform.Find("Requirement/Block/Icon").GetComponent<UISprite>();
            _requirementDesc2 = transform.Find("Requirement/Desc2").GetComponent<UILabel>();

            _rewardItemIcon = transform.Find("Reward/Item/Icon").GetComponent<UISprite>();
            _rewardItemAmount = transform.Find("Reward/Item/Amount").GetComponent<UILabel>();

            _rewardPoint = transform.Find("Reward/Point").gameObject;
            _rewardPointIcon = transform.Find("Reward/Point/Icon").GetComponent<UISprite>();
            _rewardPointText = transform.Find("Reward/Point/Text").GetComponent<UILabel>();

            _rewardPointBonusNormal = transform.Find("Reward/Point/Bonus/Normal").GetComponent<UILabel>();
            _rewardPointBonusBonus = transform.Find("Reward/Point/Bonus/Bonus").GetComponent<UILabel>();
            _rewardPointBonusPoint = transform.Find("Reward/Point/Bonus/Point/Text").GetComponent<UILabel>();
            _rewardPointBonusLine = transform.Find("Reward/Point/Bonus/Line").GetComponent<UISprite>();

            _buttonPlaying = transform.Find("Button/Playing").gameObject;
            _buttonAccept = transform.Find("Button/Accept").gameObject;
            _buttonComplete = transform.Find("Button/Complete").gameObject;
            _buttonChange = transform.Find("Button/Change").gameObject;

            _changeEffect = transform.Find("ChangeEffect").GetComponent<UISprite>();
        }

        /// <summary>
        /// Expects index to be valid for the layer's missionRankingMissions and the layer's record
        /// to be set; hides any leftover change effect before drawing.
        /// </summary>
        public void Init(int index, MissionRankingLayer missionRankingLayer)
        {
            _changeEffect.gameObject.SetActive(false);

            _index = index;
            _missionRankingLayer = missionRankingLayer;
            _rankingMissionProgress = _missionRankingLayer.missionRankingMissions[_index];

            _missionRankingRecord = _missionRankingLayer.missionRankingRecord;

            _slotNum = _rankingMissionProgress.slot;
          
            UpdateMissionListItem();
        }

        /// <summary>
        /// Redraws every widget from _rankingMissionProgress, so it can run again after that field
        /// is replaced.
        /// </summary>
        private void UpdateMissionListItem()
        {
            // 背景
            if (_rankingMissionProgress.epic)
            {
                // Epic missions use the hidden panel and show the Hidden marker; all others use
                // the normal panel with the marker off.
                _background.spriteName = "mr_pannel_hidden";
                _hidden.SetActive(true);
            }
            else
            {
                _background.spriteName = "mr_pannel_mission";
                _hidden.SetActive(false);
            }

            // ミッション状態
            if (_rankingMissionProgress.confirmed)
            {
                // Checked in the order confirmed, achieved, otherwise; each branch leaves exactly
                // one of the four buttons active.
                _listIcon.spriteName = "mr_mission_icon_02"; // 完了済
                _buttonPlaying.SetActive(false);
                _buttonAccept.SetActive(false);
                _buttonComplete.SetActive(true);
                _buttonChange.SetActive(false);
            }
            else if (_rankingMissionProgress.achieved)
            {
                _listIcon.spriteName = "mr_mission_icon_01"; // 達成済
                _buttonPlaying.SetActive(false);
                _buttonAccept.SetActive(true);
                _buttonComplete.SetActive(false);
                _buttonChange.SetActive(false);
            }
            else
            {
                _listIcon.spriteName = "mr_mission_icon_01";
                _buttonAccept.SetActive(false);
                _buttonComplete.SetActive(false);

                // Change is offered only when the record's step is FINISH and changes remain, e.g.
                // 2 used of 3 shows Change while 3 of 3 shows Playing; this reads the layer's
                // current record, not the cached field.
                if (_missionRankingLayer.missionRankingRecord.step == RankingMissionStep.FINISH &&
                                                                     _missionRankingLayer.missionRankingChangeCount < _missionRankingLayer.missionRankingChangeMaxCount)
                {
                    _buttonPlaying.SetActive(false);
                    _buttonChange.SetActive(true);
                }
                else
                {
                    _buttonPlaying.SetActive(true);
                    _buttonChange.SetActive(false);
                }
            }
            
            // The key uses the numeric type value, e.g. type 12 gives
            // Text.MissionRanking.MissionList.12; found text gets achieveValue put into its {0}
            // placeholder, and empty text falls back to the enum name.
            string descText = ScriptLocalization.Get("Text.MissionRanking.MissionList." + (int)_rankingMissionProgress.type);
            
            // 文言が空の場合はタイプ名を表示
            descText = !string.IsNullOrEmpty(descText) ? string.Format(descText, _rankingMissionProgress.achieveValue) :
                       _rankingMissionProgress.type.ToString();
            
            // ミッション内容
            if ((int)_rankingMissionProgress.type >= 25
                && (int)_rankingMissionProgress.type < 35
                && _rankingMissionProgress.type != RankingMissionType.KEY_BLOCK_CLEAR)
            {
                // Types 25 to 34 other than KEY_BLOCK_CLEAR use the Desc2 layout with a block icon
                // whose sprite name comes from the type number, e.g. 27 gives block_clear_27.
                _requirementDesc.gameObject.SetActive(false);
                _requirementDesc2.gameObject.SetActive(true);
                _requirementBlock.gameObject.SetActive(true);
                _requirementDesc2.text = descText;
                _requirementBlockIcon.spriteName = string.Format("block_clear_{0}", (int) _rankingMissionProgress.type);
            }
            else
            {
                _requirementDesc.gameObject.SetActive(true);
                _requirementDesc2.gameObject.SetActive(false);
                _requirementBlock.gameObject.SetActive(false);
                _requirementDesc.text = descText;
            }

            if (!_rankingMissionProgress.assign)
            {
                // Current value and target get separate color tags; a target of 1000 or more has
                // at least 4 characters, so a line break follows the current value, e.g. 250 of
                // 1500 puts /1500 on the next line.
                string currentValueText = _rankingMissionProgress.currentValue.ToString();
                string achieveValueText = _rankingMissionProgress.achieveValue.ToString();
                if (achieveValueText.Length > 3) // ミッション対象が999より大きな数値の場合は桁数調整のため改行する
                {
                    currentValueText += "\n";
                }
                _requirementState.text = $"[DFA72E]{currentValueText}[-][412914]/{achieveValueText}[-]";
            }
            else
            {
                // Assign missions always show a target of 1; once achieved the text is fixed at
                // 1/1 whatever currentValue holds.
                string currentValueText = _rankingMissionProgress.currentValue.ToString();
                string achieveValueText = "1";

                if (!_rankingMissionProgress.achieved)
                {
                    _requirementState.text = $"[DFA72E]{currentValueText}[-][412914]/{achieveValueText}[-]";
                }
                else
                {
                    _requirementState.text = "[DFA72E]1[-][412914]/1[-]";
                }
            }

            // 報酬
            ItemManager.SetItemIcon(_rewardItemIcon, _rankingMissionProgress.rewardGoodsType);
            _rewardItemAmount.text = _rankingMissionProgress.rewardGoodsAmount.ToString();

            // With a positive rate the shown points are the trophy reward plus the rate as a
            // percent of it, rounded by Math.Round to even: reward 10 at rate 25 gives 2.5,
            // rounded to 2, shown as 12.
            if (_missionRankingRecord.pointBonusRate > 0)
            {
                // ボーナス率を加味した獲得ポイント
                var finalPoint = _rankingMissionProgress.rewardTrophy + (int)Math.Round((_rankingMissionProgress.rewardTrophy * (_missionRankingRecord.pointBonusRate/100d)));
                _rewardPointText.text = finalPoint.ToString();
            }
            else
            {
                // Without a bonus the plain point sprite is set and the base trophy reward is
                // shown.
                _rewardPointIcon.spriteName = "mr_icon_point";
                _rewardPointText.text = _rankingMissionProgress.rewardTrophy.ToString();
            }
        }

        /// <summary>
        /// Blocks touch input while the reward request for this slot is pending and unblocks it in
        /// the success callback. The layer's missions, record and ranking are replaced before
        /// Accept runs, so the layer works with the new data. The error callback only logs the
        /// error type.
        /// </summary>
        private void OnAccept()
        {
            SceneManager.instance.DisableTouchScreen();
            ApiRequest.MissionRankingMissionReward(_slotNum).Call(result =>
            {
                SceneManager.instance.EnableTouchScreen();
                _missionRankingLayer.missionRankingMissions = result.missionRankingMissions;
                _missionRankingLayer.missionRankingRecord = result.missionRankingRecord;
                _missionRankingLayer.missionRankingRanking = result.missionRankingRanking;
                // Reward type and amount come from this row's mission as it was before the call;
                // the step reward comes from the response.
                _missionRankingLayer.Accept(
                    _rankingMissionProgress.rewardGoodsType,
                    _rankingMissionProgress.rewardGoodsAmount,
                    result.missionRankingStepReward
                );
            }, errorType =>
            {
                Zenletia.Support.Logger.Debug(errorType.ToString());
            });
        }

        /// <summary>
        /// Opens the change layer with the remaining count and a callback, e.g. max 3 and count 1
        /// passes 2; the change request is sent only when that callback is invoked.
        /// </summary>
        private void OnChange()
        {
            var changesRest = _missionRankingLayer.missionRankingChangeMaxCount - _missionRankingLayer.missionRankingChangeCount;
            SceneManager.instance.ShowLayer("MissionRankingChangeLayer", SceneManager.HidePrevLayerType.NONE,
                new object[] { changesRest, new Action(() =>
                {
                    ApiRequest.MissionRankingMissionChange(_slotNum).Call(result =>
                    {
                        _missionRankingLayer.missionRankingMissions = result.missionRankingMissions;
                        _missionRankingLayer.missionRankingChangeMaxCount = result.missionRankingChangeMaxCount;
                        _missionRankingLayer.missionRankingChangeCount = result.missionRankingChangeCount;

                        // Rebinds the row to the mission in the new list with the same slot; if
                        // none matches, the row keeps its old mission and no animation plays.
                        if (_missionRankingLayer.missionRankingMissions != null && _missionRankingLayer.missionRankingMissions.Count > 0)
                        {
                            for (int i = 0; i < _missionRankingLayer.missionRankingMissions.Count; i++)
                            {
                                if (_slotNum == _missionRankingLayer.missionRankingMissions[i].slot)
                                {
                                    _rankingMissionProgress = _missionRankingLayer.missionRankingMissions[i];
                                    _slotNum = _rankingMissionProgress.slot;
                                    StartCoroutine(MissionChangeAnim());
                                    break;
                                }
                            }
                        }

                    }, errorType =>
                    {
                        Zenletia.Support.Logger.Debug(errorType.ToString());
                    });
                }) }, null);
        }

        /// <summary>
        /// Shows effect frames 0, 1, 2, 1, 0 for 0.07 s each, about 0.35 s in all, then hides the
        /// effect. If changes remain only this row is redrawn; otherwise the layer's Change is
        /// called and the row is not redrawn here.
        /// </summary>
        private IEnumerator MissionChangeAnim()
        {
            _changeEffect.gameObject.SetActive(true);
	        _changeEffect.spriteName = "mission_change0";
            yield return new WaitForSeconds(0.07f);
	        _changeEffect.spriteName = "mission_change1";
            yield return new WaitForSeconds(0.07f);
    	    _changeEffect.spriteName = "mission_change2";
            yield return new WaitForSeconds(0.07f);
	        _changeEffect.spriteName = "mission_change1";
            yield return new WaitForSeconds(0.07f);
            _changeEffect.spriteName = "mission_change0";
            yield return new WaitForSeconds(0.07f);
            _changeEffect.gameObject.SetActive(false);

            if (_missionRankingLayer.missionRankingChangeCount < _missionRankingLayer.missionRankingChangeMaxCount)
            {
                UpdateMissionListItem();
            }
            else
            {
                _missionRankingLayer.Change();
            }
            
            yield break;
        }

        /// <summary>
        /// Passes the reward point object to the layer's tooltip.
        /// </summary>
        private void ToolTip()
        {
            _missionRankingLayer.ToolTip(_rewardPoint);
        }
    }
}
