using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The mission ranking's ranking popup ("MissionRankingInfoLayer"), which MissionRankingLayer's ranking
	/// opens with no parameter: how the ranking goes, shown until its close button.
	/// </summary>
	public class MissionRankingInfoLayer : LayerManager
	{
		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			Show(null, null);
		}

		void Close()
		{
			SceneManager.instance.HideLayer(null);
		}
	}
}
