using UnityEngine;

namespace Zenletia.Common
{
    /// <summary>
    /// A tab of a group made with MGRRadioButtons.SetGroup, which gives it its index. A click
    /// (while enabled) turns it on and the rest of its group off, unless activateOnOff is cleared
    /// (the owner then switches tabs itself), and tells OnMouseClick its index. The "On" and "Off"
    /// children show its state.
    /// </summary>
    public class RadioButton : MonoBehaviour
    {
        public delegate void DelegateOnClick(int index);
        public DelegateOnClick OnMouseClick;

        public int index;
        public bool enable = true;
        public bool activateOnOff = true;

        public bool isOn { get; private set; }

        public void On()
        {
            SetState(true);
        }

        public void Off()
        {
            SetState(false);
        }

        public void OnClick()
        {
            if (!enable)
                return;
            if (activateOnOff)
                MGRRadioButtons.Select(this);
            if (OnMouseClick != null)
                OnMouseClick(index);
        }

        private void SetState(bool on)
        {
            isOn = on;
            transform.Find("On").gameObject.SetActive(on);
            transform.Find("Off").gameObject.SetActive(!on);
        }
    }
}
