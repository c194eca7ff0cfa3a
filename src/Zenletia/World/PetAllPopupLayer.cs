using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// Tells that every pet a spin can give is already owned at its last level, in place of the spin: the spin's
	/// product ID (param[0]) names the normal spin (its title "Body/Normal") or a premium one ("Body/Premium").
	/// Close only closes it.
	/// </summary>
	public class PetAllPopupLayer : LayerManager {
		public override void Initialize(params object[] param)
		{
			base.Initialize (param);
			string productID = (string)param[0];
			bool normal = productID == ProductId.NORMAL_PET_SPIN || productID == ProductId.NORMAL_PET_SPIN_RETRY || productID == ProductId.ADHOC_NORMAL_SIX;
			transform.Find("Body/Normal").gameObject.SetActive(normal);
			transform.Find("Body/Premium").gameObject.SetActive(!normal);
			Show( null, null );
		}

		void Close()
		{
			SceneManager.instance.HideLayer( null );
		}
	}
}
