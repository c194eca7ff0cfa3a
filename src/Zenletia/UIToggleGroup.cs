/*
 * Links several sets of toggles so that turning on any registered toggle turns off every toggle in
 * the sets with other group numbers, then raises onSelectToggle with the toggle and its group
 * number. Toggles sharing a group number can be on together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia
{
    public class UIToggleGroup : MonoBehaviour
    {
        [System.Serializable]
        public class GroupInfo
        {
            public int groupNum;
            public UIToggle[] toggles;

            public void Off()
            {
                if(toggles != null)
                {
                    foreach(var toggle in toggles)
                    {
                        if(toggle != null)
                        {
                            toggle.value = false;
                        }
                    }
                }
            }
        }

        public GroupInfo[] groups;
        Dictionary<UIToggle, int> toggleGroupNums;
        public delegate void OnSelectToggle(UIToggle toggle, int groupNum);
        public event OnSelectToggle onSelectToggle;

        void Awake()
        {
            toggleGroupNums = new Dictionary<UIToggle, int>();
            foreach (var groupInfo in groups)
            {
                if (groupInfo == null) continue;
                foreach (var toggle in groupInfo.toggles)
                {
                    // Clearing NGUI's own group stops its built-in radio behaviour from also
                    // switching these toggles.
                    if (toggle.group != 0)
                    {
                        toggle.group = 0;
                    }

                    EventDelegate.Add(toggle.onChange, OnValueChanged);
                    // A toggle listed twice makes Add throw, as dictionary keys must be unique.
                    toggleGroupNums.Add(toggle, groupInfo.groupNum);
                }
            }
        }

        public void On(UIToggle toggle)
        {
            if(toggleGroupNums.ContainsKey(toggle))
            {
                toggle.value = true;
            }
        }

        void OnValueChanged()
        {
            var nowToggle = UIToggle.current;
            // Only switching on acts; toggles switched off below may re-enter this handler and
            // stop here.
            if (nowToggle.value)
            {
                int groupNum = 0;
                if (toggleGroupNums.TryGetValue(nowToggle, out groupNum))
                {
                    foreach (var groupInfo in groups)
                    {
                        // For example, turning on a toggle in group 2 turns off every toggle of
                        // groups numbered 1 or 3.
                        if (groupInfo.groupNum != groupNum)
                        {
                            groupInfo.Off();
                        }
                    }

                    if (onSelectToggle != null)
                    {
                        onSelectToggle(nowToggle, groupNum);
                    }
                }
            }
        }
    }
}
