/*
 * Shows a send-gift popup for a friend with a message, a banner chosen by item type and, for
 * gifts, a row of goods from a Product. It hides itself through SceneManager on OK or Cancel.
 * Initialize links the child references, reads up to seven positional arguments into fields, then
 * calls _show and Show. _show sets the message and banner, and fills the goods row only for types
 * other than HEART and KEY: the total amount, the first additional goods entry and any bundle
 * goods, followed by a grid re-layout.
 */
using UnityEngine;
using System;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class SendGiftPopupLayer : LayerManager
	{
		/// <summary>
		/// HEART and KEY choose their own banners; GIFT and any other value use the gem banner and
		/// the goods row.
		/// </summary>
		public enum ItemType
		{
			HEART,
			KEY,
			GIFT,
		};
		
		System.Action _actionOk = null;
		System.Action _actionCancel = null;
		
		UILabel _label_msg = null;
		string _str_msg;
		private Model.GameFriend _m_game_friend = null;
		private UserProfileUI profileUi;
		/// <summary>
		/// Has no initializer, so it defaults to HEART, the first member, when param[5] is missing
		/// or null.
		/// </summary>
		SendGiftPopupLayer.ItemType _itemType;
		UISprite _banner = null;
		private UIGrid _giftGoodsListGrid;
		private UILabel _giftGoods1Amount;
		private GameObject _giftGoods2;
		private GameObject _giftGoods3;
		
		private Product _giftProduct = null;
		
		private const float RATIO_HEIGHT = 50f;
		
		public SendGiftPopupLayer()
		{
			
		}
		
		public void Start()
		{
			// Sets the panel depth to 300 so it draws above NGUI panels with lower depth.
			GetComponent<UIPanel>().depth = 300;
		}
		
		/* Use this for finalization */
		public void OnDestroy()
		{
			// Drops the friend and callback references when the object is destroyed.
			_m_game_friend = null;
			_actionOk = null;
			_actionCancel = null;
		}
		
		public override void Initialize(params object[] param)
		{
			// 기본 초기화.
			_link_instances();
			
			if (param[0] == null)
			{
				string tmpStr = Convert.ToString(param[0]);
				try
				{
					_label_msg.text = tmpStr;
				}
				catch (ArgumentException ae)
				{
					TLog.Log(new string[] {ae.Message});
					
					byte[] utf32Bytes = System.Text.Encoding.UTF32.GetBytes(tmpStr);
					byte[] utf8Bytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF32, System.Text.Encoding.UTF8, utf32Bytes);
					_label_msg.text = System.Text.Encoding.UTF8.GetString(utf8Bytes);
				}
				
			}
			
			// Positional arguments are [0] GameFriend, [1] bool for the OK button variant, [2]
			// message, [3] OK callback, [4] cancel callback, [5] ItemType and [6] Product. Each is
			// read only when present and non-null.
			if (param.Length > 0 && param[0] != null)
			{
				_m_game_friend = (Zenletia.Model.GameFriend)param[0];
			}
			
			if (param.Length > 1)
			{
				if (param[1] != null)
				{
					// A value of true hides the Normal child so the WithCoin OK button remains;
					// false hides WithCoin; null leaves both.
					if ((bool)param[1] == true)
					{
						transform.Find("BtnOk").Find("Normal").gameObject.SetActive(false);
					}
					else
					{
						transform.Find("BtnOk").Find("WithCoin").gameObject.SetActive(false);
					}
				}
			}
			
			if (param.Length > 2)
			{
				if (param[2] != null)
				{
					_str_msg = (string)param[2];
				}
			}
			
			if (param.Length > 3)
			{
				if (param[3] != null)
				{
					_actionOk = (System.Action)param[3];
				}
			}
			
			if (param.Length > 4)
			{
				if (param[4] != null)
				{
					_actionCancel = (System.Action)param[4];
				}
			}
			
			if (param.Length > 5)
			{
				if (param[5] != null)
				{
					_itemType = (SendGiftPopupLayer.ItemType)param[5];
				}
			}
			
			if (param.Length > 6)
			{
				if (param[6] != null)
				{
					_giftProduct = (Zenletia.Model.Product)param[6];
				}
			}
			
			// Must follow _link_instances and the argument reads, since _show uses both.
			_show();
			Show(null, null);
		}
		
		private void _link_instances()
		{
			Transform t = transform;
			// Children are looked up by fixed paths; if one is renamed, Find returns null and
			// GetComponent throws here.
			_label_msg = t.Find("LabelMsg").GetComponent<UILabel>();
			profileUi = t.Find("Picture").GetComponent<UserProfileUI>();
			_banner = t.Find("BG/Banner").GetComponent<UISprite>();
			_giftGoodsListGrid = t.Find("GoodsList/Grid").GetComponent<UIGrid>();
			_giftGoods1Amount = t.Find("GoodsList/Grid/Goods1/Amount").GetComponent<UILabel>();
			_giftGoods2 = t.Find("GoodsList/Grid/Goods2").gameObject;
			_giftGoods3 = t.Find("GoodsList/Grid/Goods3").gameObject;
		}
		
		void _show()
		{
			// Writes the message from param[2], or null when none was given.
			_label_msg.text = _str_msg;
			
			if (_itemType == SendGiftPopupLayer.ItemType.HEART)
			{
				_banner.spriteName = "ui_heart_popup_backimage";
			}
			else if (_itemType == SendGiftPopupLayer.ItemType.KEY)
			{
				_banner.spriteName = "ui_key_popup_backimage";
			}
			else
			{
				_banner.spriteName = "ui_gem_popup_backimage";
				
				// The goods row is filled only when a product was passed in param[6]; otherwise it
				// keeps its prefab state.
				if(_giftProduct != null)
				{
					_giftGoods1Amount.text = string.Format("x{0}", _giftProduct.totalGoodsAmount);
					
					// 추가 재화가 있는 경우
					if(_giftProduct.additionalGoodsList != null && _giftProduct.additionalGoodsList.Count > 0)
					{
						// Only additionalGoodsList[0] is shown, so a list of three entries still
						// fills a single slot.
						_giftGoods2.SetActive(true);
						
						ItemManager.SetItemIcon(_giftGoods2.transform.transform.Find("Icon").GetComponent<UISprite>(), _giftProduct.additionalGoodsList[0].goodsType);
						
						UILabel label = _giftGoods2.transform.transform.Find("Amount").GetComponent<UILabel>();
						label.text = string.Format("x{0}", _giftProduct.additionalGoodsList[0].amount);
					}
					else
					{
						_giftGoods2.SetActive(false);
					}
					
					// 추가 구독 재화가 있는 경우
					if(_giftProduct.bundleGoodsType != GoodsType.NONE)
					{
						// Shown only for a bundle goods type other than NONE, with its icon and an
						// amount such as x5.
						_giftGoods3.SetActive(true);
						
						ItemManager.SetItemIcon(_giftGoods3.transform.transform.Find("Icon").GetComponent<UISprite>(), _giftProduct.bundleGoodsType);
						
						UILabel label = _giftGoods3.transform.transform.Find("Amount").GetComponent<UILabel>();
						label.text = string.Format("x{0}", _giftProduct.bundleGoodsAmount);
					}
					else
					{
						_giftGoods3.SetActive(false);
					}
					
					// Re-lays the grid after the slots are toggled so the visible slots sit in
					// order.
					_giftGoodsListGrid.Reposition();
				}
			}
		}
		
		public void Ok()
		{
			if (_actionOk != null)
			{
				SceneManager.instance.HideLayer(_actionOk);
			}
			else
			{
				_close();
			}
		}
		
		public void Cancel()
		{
			// Passes the cancel callback to HideLayer when one is set, or null otherwise; either
			// way the layer is hidden.
			if (_actionCancel != null)
			{
				SceneManager.instance.HideLayer(_actionCancel);
			}
			else
			{
				SceneManager.instance.HideLayer(null);
			}
		}
		
		private void _close()
		{
			SceneManager.instance.HideLayer(null);
		}
	}
}
