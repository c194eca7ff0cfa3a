using System;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// Asks before a ranking mission is changed ("MissionRankingChangeLayer", opened by a mission's change
	/// button): the changes left. Ok closes the layer and then sends the change the caller handed over; Close
	/// only closes it.
	/// </summary>
	public class MissionRankingChangeLayer : LayerManager
	{
		Action onOk;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);
			onOk = (Action)param[1];

			transform.Find("Body/Count").GetComponent<UILabel>().text = ((int)param[0]).ToString();
			Show(null, null);
		}

		void Ok()
		{
			SceneManager.instance.HideLayer(onOk);
		}

		void Close()
		{
			SceneManager.instance.HideLayer(null);
		}
	}
}
