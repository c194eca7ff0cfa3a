using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// Tells that every costume of the costume spin is already owned at its last level, in place of the spin
	/// (opened with no parameter). Close only closes it.
	/// </summary>
	public class CostumeAllPopupLayer : LayerManager {
		public override void Initialize(params object[] param)
		{
			base.Initialize (param);
			Show( null, null );
		}

		void Close()
		{
			SceneManager.instance.HideLayer( null );
		}
	}
}
