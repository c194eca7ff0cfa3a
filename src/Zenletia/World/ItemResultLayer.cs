using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The goods just received (a login reward, a gate-open bonus, a spirit's gift, an exploration
	/// find...): their icon, name and amount. Opened with { Goods, onClose }; OK closes it and runs
	/// onClose.
	/// </summary>
	public class ItemResultLayer : LayerManager
	{
		private UISprite icon;
		private UILabel nameLabel;
		private UILabel amountLabel;

		private Action onClose;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			Goods goods = param[0] as Goods;
			onClose = param.Length > 1 ? param[1] as Action : null;

			if (goods != null)
			{
				ItemManager.SetItemIcon(icon, goods);
				icon.MakePixelPerfect();
				nameLabel.text = ItemManager.GetItemName(goods.goodsType);
				amountLabel.text = "x" + goods.amount;
			}

			SoundManager.instance.PlaySound("get_item", false);
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			icon = transform.Find("Body/Icon").GetComponent<UISprite>();
			nameLabel = transform.Find("Body/Name").GetComponent<UILabel>();
			amountLabel = transform.Find("Body/Amount").GetComponent<UILabel>();
		}

		void OnClickOk()
		{
			SceneManager.instance.HideLayer(onClose);
		}
	}
}
