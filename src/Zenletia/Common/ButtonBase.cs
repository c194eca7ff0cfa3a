/*
 * Reports clicks with a stored index. Init sets the index, and OnClick passes it to OnMouseClick
 * when a handler is assigned. Before Init the index is -1.
 */
using UnityEngine;


namespace Zenletia.Common
{
    public class ButtonBase : MonoBehaviour
    {
        public bool enable = true;

        public delegate void DelegateOnClick(int index);
        
        public DelegateOnClick OnMouseClick;

        private int _index = -1;

        public int index
        {
            get { return _index; }
        }

        public void Init(int index)
        {
            _index = index;
        }

        public void OnClick()
        {
            if (OnMouseClick == null)
                return;
            OnMouseClick(_index);
        }
    }
}
