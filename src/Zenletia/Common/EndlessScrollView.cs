/*
 * A vertical scroll view that shows a long data list through a small fixed pool of recycled copies
 * of item_origin. Refresh builds the pool over several frames in the _threadInit coroutine, then
 * _refresh waits for initialization, binds the first slots to the first entries and lays them out
 * on the grid. Each Update compares the view's y with the previous frame and, through _downToUP or
 * _upToDown, moves an item that crossed the invisible top or bottom marker object to the other end
 * of the pool, rebinding it to the next or previous entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.Common
{
	public class EndlessScrollView : UIScrollView
	{
		public delegate void CallBackOnClickItem(GridItemBase item);
		public CallBackOnClickItem OnClickItem;

		public UIGrid grid;
		public GridItemBase item_origin;

		private IList _datas;
		/// <summary>
		/// Pool slots; slot i got index i from Init, which _onClickItem and the recycling checks
		/// rely on.
		/// </summary>
		private GridItemBase[] _items;

		private bool _is_initialized;

		/// <summary>
		/// _index_item_head is the pool slot currently topmost and _index_data_head the data index
		/// bound to it; both start at 0 and move together during recycling.
		/// </summary>
		private int _index_item_head,_index_data_head;
		private float _cell_width, _cell_height;
		private Vector4 _clipping;
		private GameObject _looping_top, _looping_bottom;
		private GridItemBase _item, _item_target;
		/// <summary>
		/// The limits start as NaN so Update reads the markers' world y once, on its first run
		/// after initialization; ResetLimitPos sets them back to NaN to force a re-read.
		/// </summary>
		private float _pos_y_prev, _pos_y_current,_limit_top=float.NaN,_limit_bottom=float.NaN;
		private int _data_nums, _diff_index;
		private int _update_count;

        /// <summary>
        /// Pool size; Refresh(int) sets it only while not yet initialized, when the pool is
        /// built.
        /// </summary>
        private int _nItemPoolCount = 7;

        public bool IS_INITIALIZED
        {
            get { return _is_initialized; }
            set { _is_initialized = value; }
        }

		private int _scroll_v = -1;
		/// <summary>
		/// Setting it scrolls at once when initialized; otherwise the value waits and _refresh
		/// applies it after binding. _scroll sets it back to -1, meaning no pending target.
		/// </summary>
		public int scrollV
		{
			get { return _scroll_v; }
			set
			{
				_scroll_v = value;
				if(_is_initialized)
				{
					_scroll(_scroll_v);
				}
			}
		}

		float _origin_scroll_v;

		void Start()
		{
			if(item_origin)
				item_origin.gameObject.SetActive(false);
		}

		public void OnDestroy()
		{
			Reset();

			_datas = null;
			if(_items != null)
			{
				foreach(GridItemBase item in _items)
                {
					if (item != null)
					{
						GameObject.Destroy(item.gameObject);
					}
                }

				_items = null;
			}
				

			_looping_top = null;
			_looping_bottom = null;
			_item = null;
			_item_target = null;
		}

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public IList List
		{
			get { return _datas; }
			set
			{
				// The previous list is cleared in place before being replaced, so a caller still
				// holding it sees it emptied; assigning null clears it but keeps that emptied
				// reference.
				if(_datas != null)
				{
					_datas.Clear();
					_data_nums = 0;
				}

				if(value == null)
				{
					return;
				}

    			_datas = value;
			}	
		}

		public void AddData(System.Object m)
		{
			if(_datas == null) _datas = new List<System.Object>();

			_datas.Add(m);
		}

		public void Refresh()
		{
			Refresh(_nItemPoolCount);
		}

		/// <summary>
		/// _init only starts a coroutine; _refresh polls _is_initialized each frame before binding
		/// data.
		/// </summary>
		public void Refresh(int nItemPoolCount)
		{
			if(!_is_initialized)
			{
				_nItemPoolCount = nItemPoolCount;
				_init();
			}

			// With no data the pool still gets built but nothing is bound or shown.
			if(_datas == null || _datas.Count == 0)
			{
				return;
			}

			StartCoroutine(_refresh());
		}

		/// <summary>
		/// GridItem를 재생성하여 GridItem의 Position을 재조정하는 리프레시 입니다.
		/// </summary>
		public void RefreshAgain()
		{
			// Requires a pool from an earlier Refresh, since _items is dereferenced directly; the
			// new pool's positions and head indices come from _threadInit, and _refreshAgain then
			// scrolls to 0 and realigns through ResetPosition.
			for(int i=0; i<_items.Length; ++i)
			{
				Destroy(_items[i].gameObject);
				_items[i] = null;
			}
			_items = null;

			_is_initialized = false;

			_init();

			if(_datas == null || _datas.Count == 0)
			{
				return;
			}

			StartCoroutine(_refreshAgain());
		}

		IEnumerator _refreshAgain()
		{
			while(!_is_initialized)
			{
				yield return null;
			}

			_setAllModelsToItems();

			int i=0, length=_items.Length, listCount=_datas.Count;
			int min = Math.Min(listCount, _items.Length);
			for(i=0; i<length; ++i)
			{								
				_items[i].gameObject.SetActive(true);

				if(min > i)
				{					
					_items[i].UpdateData();
				}
				else
				{					
					_items[i].gameObject.SetActive(false);
				}
			}
						
			if(Math.Abs(_datas.Count*_cell_height) < Math.Abs(_looping_bottom.transform.localPosition.y))
			{				
				this.enabled = false;
			}
			else
			{
				this.enabled = true;
			}

			_data_nums = _datas.Count;

			scrollV = 0;
			movement = Movement.Vertical;
			ResetPosition();
			yield return null;
		}

		/// <summary>
		/// ScollView 컴포넌트 내의 동적 Positioning 과 EndlessScrollView 컴포넌트 내의 static posiitoning 을 일치 시킵니다.
		/// </summary>
		public void ResetPosition()
		{
			mCalculatedBounds = false;
			// The pivot offset becomes a drag amount with y inverted, so a top pivot (y 1) gives
			// 1f - 1 = 0; it is applied twice, the second time with the last argument true.
			Vector2 pivotOffset = NGUIMath.GetPivotOffset(contentPivot);
			SetDragAmount(pivotOffset.x, 1f - pivotOffset.y, false);
			SetDragAmount(pivotOffset.x, 1f - pivotOffset.y, true);
		}

		/// <summary>
		/// Empties the data list in place and sets scrollV to 0, which scrolls to the top at once
		/// when initialized.
		/// </summary>
		public void Reset()
		{
            if (_datas != null)
            {
				_datas.Clear();
				_data_nums = 0;
            }

			scrollV = 0;
		}

		void _init()
		{
			StartCoroutine(_threadInit());
		}

		void _init(int nItemPoolCount)
		{
			_nItemPoolCount = nItemPoolCount;
			_init();
		}

		/// <summary>
		/// Builds the pool one item per frame, so _is_initialized turns true only about
		/// _nItemPoolCount frames after the start; both refresh coroutines wait on that flag.
		/// </summary>
		IEnumerator _threadInit()
		{
			if(!_is_initialized)
			{
        		_items = new GridItemBase[_nItemPoolCount];
				_cell_width = grid.cellWidth;
				_cell_height = grid.cellHeight;
				_clipping = this.GetComponent<UIPanel>().baseClipRegion;
				if(_looping_top != null)
				{
					Destroy(_looping_top);
				}

				_looping_top = new GameObject("clipping_top");

				if(_looping_bottom != null)
				{
					Destroy(_looping_bottom);
				}

				_looping_bottom = new GameObject("clipping_bottom");
				_looping_bottom.transform.parent = _looping_top.transform.parent = this.transform.parent;
				_looping_bottom.transform.localScale = _looping_top.transform.localScale = Vector3.one;
				// Markers sit 0.7 cell heights beyond the clip region's edges under this view's
				// parent, so they stay put while the view moves; e.g. view y 0, clip centre 0,
				// height 500, cell 100 gives +320 and -320.
				_looping_top.transform.localPosition = new Vector3(0f,transform.localPosition.y+_clipping.y+_clipping.w*0.5f+_cell_height*0.7f,0f);
				_looping_bottom.transform.localPosition = new Vector3(0f,transform.localPosition.y+_clipping.y-_clipping.w*0.5f-_cell_height*0.7f,0f);
			
				GridItemBase instance = null;
				item_origin.gameObject.SetActive(false);
				for(int i=0;i<_nItemPoolCount;++i)
				{
					instance = GameObject.Instantiate<GridItemBase>(item_origin);
					instance.Init(i);

					instance.gameObject.layer = item_origin.gameObject.layer;
					instance.transform.parent = item_origin.transform.parent;
					instance.transform.localScale = item_origin.transform.localScale;
					// Lays slots out row by row: with maxPerLine 1 and cell height 100, slot 3
					// goes to (0, -300). Recycling later places moved items at x 0, one cell
					// apart.
					instance.transform.localPosition = new Vector3(i%grid.maxPerLine*_cell_width, -i/grid.maxPerLine*_cell_height, 0);
					instance.gameObject.SetActive(true);
					instance.gameObject.name = "item_"+(i+1);
					instance.gameObject.SetActive(false);
					
					instance.OnMouseClick = _onClickItem;	//>class GridItemBase UI Button Callback.
					
					_items[i] = instance;

					yield return null;
				}

				_index_item_head = 0;
				_index_data_head = 0;
				// Starting y of the view, the base that _scroll measures targets from.
				_origin_scroll_v = this.transform.localPosition.y;

				_is_initialized = true;

				yield return null;
			}
		}

		//class GridItemBase UI Button Callback.
		void _onClickItem(int index)
		{
			if(OnClickItem != null)
				OnClickItem(_items[index]);
		}
		
		IEnumerator _refresh()
		{
			while(!_is_initialized)
			{
				yield return null;
			}
			
			_setAllModelsToItems();
			
			int i=0, length=_items.Length, listCount=_datas.Count;
			int min = Math.Min(listCount, _items.Length);
			for(i=0; i<length; ++i)
			{								
				_items[i].gameObject.SetActive(true);
				_items[i].transform.localPosition = new Vector3(i%grid.maxPerLine*_cell_width, -i/grid.maxPerLine*_cell_height, 0);
				if(min > i)
				{					
					_items[i].UpdateData();
				}
				else
				{					
					_items[i].gameObject.SetActive(false);
				}
			}
			
			// Turns this component off, stopping Update's recycling, when all rows fit within the
			// bottom marker's distance, e.g. 3 entries of height 100 against a marker at -400
			// gives 300 < 400.
			if(Math.Abs(_datas.Count*_cell_height) < Math.Abs(_looping_bottom.transform.localPosition.y))
			{				
				this.enabled = false;
			}
			else
			{
				this.enabled = true;
			}
			
			_data_nums = _datas.Count;

			_index_item_head = 0;
			_index_data_head = 0;

			// Applies a scrollV that was set before initialization finished.
			if(_scroll_v != -1)
			{
				_scroll(_scroll_v);
			}
			
			yield return null;
		}

		void _scroll(int nTargetIndex)
		{
			_scroll_v = -1;

			if(0 > nTargetIndex)
				nTargetIndex = 0;

			float move = _cell_height * nTargetIndex + _origin_scroll_v;

			float limit = _origin_scroll_v - _clipping.w/2 + _cell_height*(_datas.Count-1);
			// Clamps the target so the view stops near the list end: origin 0, 50 entries,
			// maxPerLine 1, cell 100 and clip height 500 give max(0, 5000 - 500 - 64) = 4436, so
			// index 45 (4500) is clamped to 4436.
			limit = _origin_scroll_v + Math.Max(0f, _datas.Count/grid.maxPerLine*_cell_height - _clipping.w - 64);
			if(move > limit)
				move = limit;
			// Moving by the difference from the current y makes the result independent of where
			// the view was.
			MoveRelative(new Vector3(0f, move - this.transform.localPosition.y, 0f));	
		}

		public void buttonScroll(float fMove)
		{
			// Stops any running spring motion so it does not pull against this manual move.
			DisableSpring();
			MoveRelative(new Vector3(0f, fMove, 0f));
		}

		public void Update()
		{
			if(_is_initialized == false || _items == null)
			{
				return;
			}
			
			_pos_y_current = this.transform.localPosition.y;

			if(float.IsNaN(_limit_top))
			{
				_limit_top = _looping_top.transform.position.y;
				_limit_bottom = _looping_bottom.transform.position.y;
			}	
			
			// Equal positions take the first branch, so _downToUP also runs while the view is
			// still; _upToDown runs only when y decreased.
			if(_pos_y_current >= _pos_y_prev)
			{
				_downToUP();
			}
			else if (_pos_y_current <= _pos_y_prev)
			{
				_upToDown();
			}
			
			_pos_y_prev = _pos_y_current;
		}
		
		void _downToUP()
		{
			for(int i=0;i<_nItemPoolCount;++i)
			{
				_item = _items[(i)];	
				// The target is the slot just before the head in ring order, the bottom-most item;
				// with 7 slots and head 2 it is slot (2+6)%7 = 1.
				_item_target = _items[(_index_item_head+(_nItemPoolCount-1))%_nItemPoolCount];		
				if(_item.transform.position.y > _limit_top)
				{
					// Only the head slot, whose index follows the target's with 0 following the
					// last, is recycled once it has passed above the top marker.
					if(_item.index-1 == _item_target.index || (_item.index == 0 && (_nItemPoolCount-1) == _item_target.index))
					{
						// Stops at the list end: with 20 entries and 7 slots, recycling stops once
						// _index_data_head reaches 13.
						if(_data_nums - 1 < (_index_data_head+1+_nItemPoolCount-1))
						{
							return;
						}

						// Pre-increments the data head, then binds the entry pool-1 places below
						// it, e.g. head 0 to 1 binds entry 7 with 7 slots.
						_item.SetData(_datas[(_index_data_head+=1)+_nItemPoolCount-1]);
						_item.UpdateData();
						_item.transform.localPosition = new Vector3(0f, _item_target.transform.localPosition.y-_cell_height, 0f);
						_index_item_head = (_index_item_head+=1)%_nItemPoolCount;
					}
				}
			}
		}

		void _upToDown()
		{
			for(int i=0;i<_nItemPoolCount;++i)
			{
				_item = _items[(i)];	
				_item_target = _items[((i+1)%_nItemPoolCount)];
				// The slot whose next slot is the head is the bottom-most; once it drops below the
				// bottom marker it moves above the head.
				if(_item.transform.position.y < _limit_bottom && _item_target.index == _index_item_head)
				{
					// Stops at the top of the list, when _index_data_head is 0.
					if(0 > _index_data_head - 1 || _data_nums < _index_data_head)
					{
						return;
					}

					// C# % keeps the sign, so head 0 becomes -1 here and the check below wraps it
					// to the last slot.
					_index_item_head = (_index_item_head-=1)%_nItemPoolCount;
					if(0 > _index_item_head)
					{
						_index_item_head = _nItemPoolCount-1;
					}

					_item.SetData(_datas[_index_data_head-=1]);
					_item.UpdateData();
					_item.transform.localPosition = new Vector3(0f, _item_target.transform.localPosition.y+_cell_height, 0f);
				}
			}
		}

		void _setModelToItems(GridItemBase item, System.Object m)
		{
			item.SetData(m);
		}
		
		void _setAllModelsToItems()
		{
			int listCount=_datas.Count;
			int min = Math.Min(listCount, _items.Length);

			// Slot i gets entry i while one exists; slots whose index exceeds min get null, e.g.
			// with 3 entries and 7 slots, slots 4 to 6.
			for(int i=0;i<_items.Length;++i)
			{
				if(min < i)
				{
					_setModelToItems(_items[i],null);
					continue;
				}
				if(_datas.Count > i)
				{
					_setModelToItems(_items[i],_datas[i]);
				}
			}
		}

		public void ResetLimitPos()
		{
			// Needed because Update caches the marker limits only once; this rebuilds the markers
			// from the view's current y and clears that cache.
			_looping_bottom.transform.parent = _looping_top.transform.parent = this.transform.parent;
			_looping_bottom.transform.localScale = _looping_top.transform.localScale = Vector3.one;
			_looping_top.transform.localPosition = new Vector3(0f, transform.localPosition.y + _clipping.y + _clipping.w * 0.5f + _cell_height * 0.7f, 0f);
			_looping_bottom.transform.localPosition = new Vector3(0f, transform.localPosition.y + _clipping.y - _clipping.w * 0.5f - _cell_height * 0.7f, 0f);
			_limit_top = float.NaN;
			_limit_bottom = float.NaN;
		}
	}
}
