/*
 * Base dialogue layer: Initialize shows the layer, and GetRefObject finds optional OK, Cancel and
 * Close buttons and a main label. The buttons are wired to Confirm, Cancel and Hide. Confirm and
 * Cancel hide the layer and run their callback from the hide's completion, while Hide runs onClose
 * before hiding.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Common
{
	public class DialogueWindowBase : LayerManager, IDialogueWindow
	{
		public delegate void DelegateCallBack();
		public DelegateCallBack onConfirm;
		public DelegateCallBack onCancel;
		public DelegateCallBack onClose;

		public DelegateCallBack onShow;
		
		private Button _btn_ok;
		private Button _btn_cancel;
		private Button _btn_close;
		
		private UILabel _label_main;
		
		public override void Initialize( object[] param )
		{
			base.Initialize( param );

			Show();
		}

		public void Appear()
		{
			if( onShow != null )
				onShow();
		}

		public void Hide()
		{
			if( onClose != null )
				onClose();
			
			SceneManager.instance.HideLayer();
		}

		public void Destroy()
		{

		}

		public void Confirm()
		{
			if( onConfirm != null )
			{
				// The callback is passed into HideLayer rather than called here, so it runs from
				// the hide's completion.
				SceneManager.instance.HideLayer(()=>
				{
					onConfirm();
				});
			}
			else
			{
				SceneManager.instance.HideLayer();
			}
		}
		
		public void Cancel()
		{
			if( onCancel != null )
			{
				SceneManager.instance.HideLayer(()=>
				{
					onCancel();
				});
			}
			else
			{
				SceneManager.instance.HideLayer();
			}
		}
		
		public void SetMainText( string msg )
		{
			if( null != _label_main )
			{
				_label_main.text = msg;
			}
		}
		
		protected override void GetRefObject()
		{
			// Each child is optional; a missing one leaves its field null, and the null checks
			// below skip it.
			if( null != transform.Find("BtnOk") )
			{
				_btn_ok = transform.Find("BtnOk").GetComponent<Button>();
			}
			
			if( null != transform.Find("BtnCancel") )
			{
				_btn_cancel = transform.Find("BtnCancel").GetComponent<Button>();
			}
			
			if( null != transform.Find("BtnClose") )
			{
				_btn_close = transform.Find("BtnClose").GetComponent<Button>();
			}
			
			if( null != transform.Find("Label_0") )
			{
				_label_main = transform.Find("Label_0").GetComponent<UILabel>();
			}
			// Assignment replaces any handler already on the button.
			if( null != _btn_ok )
			{
				//この辺りで参照しているオブジェクトの初期値登録
				_btn_ok.OnMouseClick = Confirm;
			}
			
			if( null != _btn_cancel )
			{
				//この辺りで参照しているオブジェクトの初期値登録
				_btn_cancel.OnMouseClick = Cancel;
			}
			
			if( null != _btn_close )
			{
				//この辺りで参照しているオブジェクトの初期値登録
				_btn_close.OnMouseClick = Hide;
			}
		}
	}
}
