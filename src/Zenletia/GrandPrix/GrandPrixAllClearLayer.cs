using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.GrandPrix {
	/// <summary>
	/// Shown once when the grand prix's last stage is cleared the first time: the player's world
	/// rank and total time over all its stages (SharedData.grandPrixMyRanking, from the save's
	/// reply). OK closes it.
	/// </summary>
	public class GrandPrixAllClearLayer : LayerManager {
		UILabel _rank;
		UILabel _record;

		public override void Initialize (params object[] param) {
			base.Initialize (param);

			GrandPrixRanking myRanking = SharedData.instance.grandPrixMyRanking;
			_rank.text = myRanking.rank.ToString ();
			_record.text = myRanking.recordString;
			Show (null, null);
		}

		protected override void GetRefObject () {
			_rank = transform.Find ("Body/Rank").GetComponent<UILabel> ();
			_record = transform.Find ("Body/Record").GetComponent<UILabel> ();
		}

		void OnClickOk () {
			SceneManager.instance.HideLayer (null);
		}
	}
}
