using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// Asks before a costume spin: the spin's product (param[0]) with its price. Ok closes the layer
	/// and buys the product; a bought spin plays in the CostumeSpinLayer over the "TP015" background
	/// with the drawn costume (the second purchase result). The caller's action (param[1]) runs after
	/// a purchase, so its spin buttons show the new balance.
	/// </summary>
	public class CostumeSpinConfirmLayer : LayerManager {
		Product product;
		Action onPurchased;

		public override void Initialize(params object[] param)
		{
			base.Initialize (param);
			product = (Product)param[0];
			onPurchased = param.Length > 1 ? (Action)param[1] : null;

			transform.Find("Body/Price").GetComponent<UILabel>().text = ((int)product.salePrice).ToString();
			Show( null, null );
		}

		void Ok()
		{
			Product spin = product;
			Action purchased = onPurchased;
			SceneManager.instance.HideLayer(() =>
			{
				CoinManager.instance.BuyProduct(spin, null, (List<PurchaseResult> results) =>
				{
					if (results != null && results.Count > 1 && results[1] != null)
						SceneManager.instance.ShowLayer("CostumeSpinLayer", SceneManager.HidePrevLayerType.NONE, new object[] { "TP015", results[1] }, null);
					if (purchased != null)
						purchased();
				});
			});
		}

		void Close()
		{
			SceneManager.instance.HideLayer( null );
		}
	}
}
