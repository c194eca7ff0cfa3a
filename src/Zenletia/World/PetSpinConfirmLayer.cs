using System;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// Asks before a pet spin: the spin's product (by its ID in SharedData.products) with its price.
	/// Ok closes the layer and then runs the spin the caller handed over; Close only closes it.
	/// </summary>
	public class PetSpinConfirmLayer : LayerManager {
		string productID;
		Action onOk;

		public override void Initialize(params object[] param)
		{
			base.Initialize (param);
			productID = (string)param[0];
			onOk = (Action)param[1];

			Product product;
			SharedData.instance.products.TryGetValue(productID, out product);
			transform.Find("Body/Price").GetComponent<UILabel>().text = product != null ? ((int)product.salePrice).ToString() : string.Empty;
			Show( null, null );
		}

		void Ok()
		{
			Action action = onOk;
			SceneManager.instance.HideLayer(action);
		}

		void Close()
		{
			SceneManager.instance.HideLayer( null );
		}
	}
}
