/*
 * Shows a gift confirmation listing the goods in a Product, and on OK hides itself, passing an
 * optional callback to SceneManager. Initialize first links the child references and reads a
 * friend, an OK callback and the product from positional arguments. _show then fills the goods row
 * before Show displays the layer. The row has up to three slots: the total amount, the first
 * additional goods entry and the bundle goods, and the grid is laid out again once slot visibility
 * is settled.
 */
using UnityEngine;
using System;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class SendGiftEventPopupLayer : LayerManager
	{
		System.Action _actionOk = null;
		System.Action _actionCancel = null;
		
		UILabel _label_msg = null;
		private Model.GameFriend _m_game_friend = null;
		private UIGrid _giftGoodsListGrid;
		private UILabel _giftGoods1Amount;
		private GameObject _giftGoods2;
		private GameObject _giftGoods3;
		
		private Product _giftProduct = null;
		
		private const float RATIO_HEIGHT = 50f;
		
		public SendGiftEventPopupLayer()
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
			
			// Positional arguments are [0] GameFriend, [1] OK callback and [2] Product; a missing
			// or null entry leaves the field unchanged.
			if (param.Length > 0 && param[0] != null)
			{
				_m_game_friend = (Zenletia.Model.GameFriend)param[0];
			}
			
			if (param.Length > 1)
			{
				if (param[1] != null)
				{
					_actionOk = (System.Action)param[1];
				}
			}
			
			if (param.Length > 2)
			{
				if (param[2] != null)
				{
					_giftProduct = (Zenletia.Model.Product)param[2];
				}
			}
			
			// _show needs the references from _link_instances and the product, so it runs after
			// both and before Show.
			_show();
			Show(null, null);
		}
		
		private void _link_instances()
		{
			Transform t = transform;
			
			_label_msg = t.Find("LabelMsg").GetComponent<UILabel>();
			_giftGoodsListGrid = t.Find("GoodsList/Grid").GetComponent<UIGrid>();
			_giftGoods1Amount = t.Find("GoodsList/Grid/Goods1/Amount").GetComponent<UILabel>();
			_giftGoods2 = t.Find("GoodsList/Grid/Goods2").gameObject;
			_giftGoods3 = t.Find("GoodsList/Grid/Goods3").gameObject;
		}
		
		void _show()
		{
			// Without a product, the goods row keeps its prefab state.
			if(_giftProduct != null)
			{
				// Slot 1 shows the product's total amount; a total of 120 becomes x120.
				_giftGoods1Amount.text = string.Format("x{0}", _giftProduct.totalGoodsAmount);
				
				// 추가 재화가 있는 경우
				if(_giftProduct.additionalGoodsList != null && _giftProduct.additionalGoodsList.Count > 0)
				{
					// Only the first additional goods entry is displayed, even when the list holds
					// more.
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
					// Slot 3 appears only when the product names a bundle goods type other than
					// NONE.
					_giftGoods3.SetActive(true);
					
					ItemManager.SetItemIcon(_giftGoods3.transform.transform.Find("Icon").GetComponent<UISprite>(), _giftProduct.bundleGoodsType);
					
					UILabel label = _giftGoods3.transform.transform.Find("Amount").GetComponent<UILabel>();
					label.text = string.Format("x{0}", _giftProduct.bundleGoodsAmount);
				}
				else
				{
					_giftGoods3.SetActive(false);
				}
				
				// Runs after Goods2 and Goods3 are toggled so the grid lays out its children
				// again.
				_giftGoodsListGrid.Reposition();
			}
		}
		
		public void Ok()
		{
			// HideLayer receives the OK callback when one is set, or null through _close.
			if (_actionOk != null)
			{
				SceneManager.instance.HideLayer(_actionOk);
			}
			else
			{
				_close();
			}
		}
		
		private void _close()
		{
			SceneManager.instance.HideLayer(null);
		}
	}
}
