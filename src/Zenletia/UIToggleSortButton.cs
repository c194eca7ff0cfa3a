/*
 * Keeps two groups of objects in step with an NGUI UIToggle: the activate group shows while the
 * toggle is on, and the deactivate group while it is off. Awake subscribes Toggle to onChange and
 * applies startsActive, so the groups match before any change happens. Each group can also rotate
 * an arrow widget to show the sort direction.
 */
using UnityEngine;

namespace Zenletia
{
    [RequireComponent(typeof(UIToggle))]
    public class UIToggleSortButton : MonoBehaviour
    {
        [System.Serializable]
        public class Info
        {
            public GameObject[] objects;
            [Tooltip("화살표 이미지의 위치가 아래쪽이 기본")]
            public UIWidget sortDirection;

            /// <summary>
            /// Null entries in objects are skipped.
            /// </summary>
            public void SetActive(bool active)
            {
                for (int i = 0; i < objects.Length; ++i)
                {
                    if (objects[i])
                        objects[i].SetActive(active);
                }
            }

            public void SetSortDirection(bool down)
            {
                if (sortDirection)
                {
                    // Down is the arrow's default, so down uses 0 degrees and up rotates it 180
                    // degrees around z.
                    sortDirection.transform.rotation = Quaternion.Euler(0f, 0f, down ? 0f : 180f);
                }
            }
        }

        public Info activate;
        public Info deactivate;

        UIToggle toggle;

        public bool IsOn
        {
            get
            {
                return toggle != null ? toggle.value : false;
            }
        }

        public bool IsStartOn
        {
            get
            {
                return toggle != null ? toggle.startsActive : false;
            }
        }

        void Awake()
        {
            toggle = GetComponent<UIToggle>();
            EventDelegate.Add(toggle.onChange, Toggle);
            SetActiveButton(IsStartOn);
        }

        public void Toggle()
        {
            // Reads UIToggle.current, which NGUI sets to the toggle raising onChange.
            SetActiveButton(UIToggle.current.value);
        }

        void SetActiveButton(bool active)
        {
            activate.SetActive(active);
            deactivate.SetActive(!active);
        }

        public void SetSortDirecton(bool down)
        {
            activate.SetSortDirection(down);
            deactivate.SetSortDirection(down);
        }

        /// <summary>
        /// With notify false, NGUI skips onChange, so Toggle does not run and the groups keep their
        /// state.
        /// </summary>
        public void SetOn(bool notify = true)
        {
            if (toggle)
                toggle.Set(true, notify);
        }
    }
}
