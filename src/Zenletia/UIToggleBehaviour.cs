/*
 * Shows onObjects while the toggle is on and offObjects while it is off, applying the state once
 * at start and again on each change of the toggle.
 */
using UnityEngine;

namespace Zenletia
{
    [RequireComponent(typeof(UIToggle))]
    public class UIToggleBehaviour : MonoBehaviour
    {
        public GameObject[] onObjects;
        public GameObject[] offObjects;

        void Start()
        {
            var toggle = gameObject.GetComponent<UIToggle>();
            Apply(toggle.value);

            EventDelegate.Add(toggle.onChange, OnToggleValueChange);
        }

        void Apply(bool isOn)
        {
            ActivateObjects(onObjects, isOn);
            ActivateObjects(offObjects, !isOn);
        }

        void ActivateObjects(GameObject[] objs, bool active)
        {
            if (objs != null)
            {
                foreach (var obj in objs)
                {
                    obj.SetActive(active);
                }
            }
        }

        void OnToggleValueChange()
        {
            // UIToggle.current is the toggle whose change is being reported, which is this one
            // since the handler is only added to its onChange.
            Apply(UIToggle.current.value);
        }
    }
}
