/*
 * Base component for one pooled list cell: it stores a data model through SetData, leaves drawing
 * to subclasses that override UpdateData, and turns NGUI click and press events into callbacks
 * carrying the cell's pool index. Events are ignored while isEnable is false.
 */
using Zenletia;
using UnityEngine;

namespace Zenletia.Common
{
    public class GridItemBase : MonoBehaviour
    {
        //>callback for call back to EndlessScrollView.
        public delegate void DelegateCallBack(int index);

        //>callback for items.
        public int index;
        public DelegateCallBack OnMouseClick, OnMouseDown, OnMouseRelease;

        object _model;

        public object model
        {
            get { return _model; }
        }

        //set data model.
        public virtual void SetData(System.Object m)
        {
            _model = m;
        }

        //be called by _refresh() of EndlessScrollView.
        public virtual void UpdateData()
        {
        }

        //>UI event for buttons.
        public void OnClick()
        {
            if(isEnable == false)
            {
                return;
            }

            if (OnMouseClick != null)
            {
                OnMouseClick(index);
            }
        }

        public void OnPress(bool isPressed)
        {
            if (isEnable == false)
            {
                return;
            }

            // A press with no OnMouseDown handler does nothing, since the release branch requires
            // isPressed false.
            if (isPressed && OnMouseDown != null)
            {
                OnMouseDown(index);
            }
            else if (!isPressed && OnMouseRelease != null)
            {
                OnMouseRelease(index);
            }
        }

        public virtual void Init(int index)
        {
            // Adds a UIDragScrollView when missing so dragging a cell scrolls the enclosing view;
            // index is the pool slot the callbacks report.
            if (null == GetComponent<UIDragScrollView>())
            {
                this.gameObject.AddComponent<UIDragScrollView>();
            }
            this.index = index;
        }

        public bool isEnable = true;
    }
}
