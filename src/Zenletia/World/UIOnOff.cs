using System;
using UnityEngine;

namespace Zenletia.World
{
    /// <summary>
    /// An on/off switch button showing its "on", "off" or "disabled" child. A click asks
    /// checkTurnOnOff (with the state asked for) whether it may switch, switches and tells
    /// statusChanged; a disabled switch stays off and ignores clicks.
    /// </summary>
    public class UIOnOff : MonoBehaviour
    {
        public Func<bool, bool> checkTurnOnOff;
        public Action<bool> statusChanged;

        public bool IsOn { get; private set; }
        public bool IsEnabled { get; private set; }

        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            if (!enabled)
                IsOn = false;
            Refresh();
        }

        /// <summary>
        /// Turns the switch on (when enabled) without asking checkTurnOnOff.
        /// </summary>
        public void On()
        {
            if (!IsEnabled || IsOn)
                return;
            Switch(true);
        }

        /// <summary>
        /// Turns the switch off without asking checkTurnOnOff.
        /// </summary>
        public void ForciblyTurnOff()
        {
            if (!IsOn)
                return;
            Switch(false);
        }

        private void OnClick()
        {
            if (!IsEnabled)
                return;
            bool on = !IsOn;
            if (checkTurnOnOff != null && !checkTurnOnOff(on))
                return;
            Switch(on);
        }

        private void Switch(bool on)
        {
            IsOn = on;
            Refresh();
            if (statusChanged != null)
                statusChanged(on);
        }

        private void Refresh()
        {
            transform.Find("on").gameObject.SetActive(IsEnabled && IsOn);
            transform.Find("off").gameObject.SetActive(IsEnabled && !IsOn);
            transform.Find("disabled").gameObject.SetActive(!IsEnabled);
        }
    }
}
