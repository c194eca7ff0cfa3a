/*
 * Shows the world-clear event: its date range, its reward and a map of the worlds to clear.
 * Initialize sends an API request. Only a successful reply stores the gate-open data and calls
 * Show; a failure is only logged, so the layer then stays hidden. Show fills the date label from
 * SharedData. It then builds the reward panel and picks one of three gate maps, which
 * SetWorldGatesMap marks as cleared or still to play. A coroutine flips the ZenleTia sprite
 * between two frames for as long as the layer is running.
 */
using Zenletia.Common;
using Zenletia.Extensions;
using Zenletia.Model;
using Zenletia.Support;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.World
{
    public class WorldClearEventLayer : LayerManager
    {
        private UIPanel _rootPanel;
        private UILabel _limitDate;

        private GameObject _petInfo;
        private GameObject _costumeInfo;
        private GameObject _complete;

        private GameObject _worldGates2;
        private GameObject _worldGates3;
        private GameObject _worldGates4;

        /// <summary>
        /// Reply data from the event request; SetReward and SetWorldGates read it, so it must be
        /// set before Show runs.
        /// </summary>
        private GateOpen _gateOpen;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);
            GetWorldClearEventInfo();
        }

        protected override void GetRefObject()
        {
            Transform root = this.transform;

            _rootPanel = this.gameObject.GetComponent<UIPanel>();

            _limitDate = root.Find("LimitDate").GetComponent<UILabel>();

            _petInfo = root.Find("Reward/PetInfo").gameObject;
            _costumeInfo = root.Find("Reward/CostumeInfo").gameObject;
            _complete = root.Find("Reward/Complete").gameObject;

            _worldGates2 = root.Find("WorldGates/WorldGates2").gameObject;
            _worldGates3 = root.Find("WorldGates/WorldGates3").gameObject;
            _worldGates4 = root.Find("WorldGates/WorldGates4").gameObject;
        }

        protected override void SetActiveStatus()
        {
            // All optional parts start hidden; SetReward and SetWorldGates turn on only the ones
            // the reply calls for.
            _complete.SetActive(false);
            _worldGates2.SetActive(false);
            _worldGates3.SetActive(false);
            _worldGates4.SetActive(false);
        }

        private void GetWorldClearEventInfo()
        {
            ApiRequest.WorldClearEvent().Call((result) =>
            {
                _gateOpen = result.gateOpen;
                Show();
            }, (errorType) =>
            {
                Zenletia.Support.Logger.Debug(errorType.ToString());
            }, null);
        }

        private void Show()
        {
            System.DateTime beginDate = ZenleTiaUtils.JavaTimeStampToDateTime(SharedData.instance.gateOpenEvent.begin);
            System.DateTime endDate = ZenleTiaUtils.JavaTimeStampToDateTime(SharedData.instance.gateOpenEvent.end);
            // Adds the date range to whatever text the label already has, so calling Show twice
            // would add it twice.
            _limitDate.text = string.Format("{0} : {1} - {2}", _limitDate.text, beginDate.ToString("MM/dd"), endDate.ToString("MM/dd"));

            SetReward();
            SetWorldGates();

            Show(null, null);
        }

        private void SetReward()
        {
            _petInfo.SetActive(false);
            _costumeInfo.SetActive(false);

            UnityEngine.Debug.Log(_gateOpen.rewards);

            // A pet reward takes priority over a costume reward, and only the first entry of
            // either list is shown.
            if (_gateOpen.rewardPets != null && _gateOpen.rewardPets.Count > 0)
            {
                _petInfo.SetActive(true);

                Pet petInfo = PetInspector.instance.GetPetInfo(_gateOpen.rewardPets[0].pet, true);

                // If the pet lookup fails, the pet panel stays visible but unfilled.
                if (petInfo != null)
                {
                    UITexture petIcon = _petInfo.transform.Find("Icon").GetComponent<UITexture>();
                    petIcon.mainTexture = PetInspector.instance.GetTextureMedium(petInfo.petString);
                    petIcon.MakePixelPerfect();
                    petIcon.gameObject.MakeObjectSlopping();

                    UISprite grade = _petInfo.transform.Find("Grade").GetComponent<UISprite>();
                    grade.spriteName = PetInspector.instance.GetGradeSpriteName(_gateOpen.rewardPets[0].pet);

                    UILabel amount = _petInfo.transform.Find("Amount").GetComponent<UILabel>();
                    amount.text = string.Format("x{0}", _gateOpen.rewardPets[0].amount);
                }
            }
            else if (_gateOpen.rewardCostumes != null && _gateOpen.rewardCostumes.Count > 0)
            {
                _costumeInfo.SetActive(true);

                GameObject costumeAnimation = CostumeInspector.instance.AttachCostumeSpine(_gateOpen.rewardCostumes[0].costumeId, _costumeInfo, _rootPanel);

                if (costumeAnimation != null)
                {
                    costumeAnimation.transform.localPosition = new Vector3(0, -80, 0);
                    costumeAnimation.transform.localScale = new Vector3(50, 50, 1);
                }
            }

            if (_gateOpen.hasReward)
            {
                _complete.SetActive(true);
                _complete.GetComponent<UIPanel>().sortingLayerName = _rootPanel.sortingLayerName;
                // Sorting two above the root panel makes the complete stamp draw over the reward
                // art.
                _complete.GetComponent<UIPanel>().sortingOrder = _rootPanel.sortingOrder + 2;
            }
            else
            {
                _complete.SetActive(false);
            }
        }

        private void SetWorldGates()
        {
            // The difference between end and start world numbers picks the map. Only 2, 3 and 4
            // have a map, and any other value shows none.
            int requirementWorldClearCount = _gateOpen.endWorldNum - _gateOpen.startWorldNum;

            if (requirementWorldClearCount == 2)
            {
                _worldGates2.SetActive(true);
                UISprite zenletia = _worldGates2.transform.Find("ZenleTia").GetComponent<UISprite>();
                // The coroutine is started by method name, so renaming PlayZenleTiaAnim breaks it
                // without a compile error.
                StartCoroutine("PlayZenleTiaAnim", zenletia);

                SetWorldGatesMap(requirementWorldClearCount, _worldGates2);
            }
            else if (requirementWorldClearCount == 3)
            {
                _worldGates3.SetActive(true);
                UISprite zenletia = _worldGates3.transform.Find("ZenleTia").GetComponent<UISprite>();
                StartCoroutine("PlayZenleTiaAnim", zenletia);

                SetWorldGatesMap(requirementWorldClearCount, _worldGates3);
            }
            else if (requirementWorldClearCount == 4)
            {
                _worldGates4.SetActive(true);
                UISprite zenletia = _worldGates4.transform.Find("ZenleTia").GetComponent<UISprite>();
                StartCoroutine("PlayZenleTiaAnim", zenletia);

                SetWorldGatesMap(requirementWorldClearCount, _worldGates4);
            }
        }

        /// <summary>
        /// Gate i+1 stands for world startWorldNum + i, so the end world number itself is not
        /// included. Worlds below activeWorldNum show as cleared, and the rest show their number.
        /// For example, with start 3, end 6 and active 5, gates 1 and 2 (worlds 3 and 4) are
        /// cleared and gate 3 shows "5".
        /// </summary>
        private void SetWorldGatesMap(int requirementWorldClearCount, GameObject worldGatesGO)
        {
            GameObject[] worldGates = new GameObject[requirementWorldClearCount];

            for (int i = 0; i < requirementWorldClearCount; i++)
            {
                worldGates[i] = worldGatesGO.transform.Find("WorldGate" + (i + 1)).gameObject;
                GameObject clear = worldGates[i].transform.Find("Clear").gameObject;
                GameObject stage = worldGates[i].transform.Find("Stage").gameObject;

                if (_gateOpen.startWorldNum + i < _gateOpen.activeWorldNum)
                {
                    clear.SetActive(true);
                    stage.SetActive(false);
                }
                else
                {
                    clear.SetActive(false);
                    stage.SetActive(true);

                    UILabel worldNum = stage.transform.Find("Text").GetComponent<UILabel>();
                    worldNum.text = (_gateOpen.startWorldNum + i).ToString();
                }
            }
        }

        private IEnumerator PlayZenleTiaAnim(UISprite zenletia)
        {
            int index = 0;

            // Loops without end, switching between frames 0 and 1 every 0.7 s. Unity stops the
            // coroutine when the object is disabled or destroyed.
            while (true)
            {
                zenletia.spriteName = "worldclear_zenletia_" + index;

                if (index == 0)
                {
                    index++;
                }
                else
                {
                    index = 0;
                }

                yield return new WaitForSeconds(0.7f);
            }
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(null);
        }
    }
}
