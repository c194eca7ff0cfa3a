using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The World's popup for an on-time event whose reward the server gave at this world call (ontimeEvent,
	/// ontimeEvent2 and ontimeEvent4 of /api/world, queued a layer each): it shows the first of them not shown yet
	/// with its reward (the event's goods; the fourth's, ontimeEvent4Reward), and OK marks it shown and goes on.
	/// </summary>
	public class OnTimeEventLayer : WorldPopupLayer
	{
		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			SharedData data = SharedData.instance;
			List<Goods> rewards = data.ontimeEvent != null ? data.ontimeEvent.goodsList
				: data.ontimeEvent2 != null ? data.ontimeEvent2.goodsList : new List<Goods> { data.ontimeEvent4Reward };
			// The layer is shown again for the next event: slots beyond this event's rewards are hidden.
			Transform slots = transform.Find("Reward");
			for (int i = 0; i < slots.childCount; i++)
				slots.GetChild(i).gameObject.SetActive(i < rewards.Count);
			ShowRewards(rewards);
			Show();
		}

		void OnClickOk()
		{
			SharedData data = SharedData.instance;
			if (data.ontimeEvent != null)
				data.ontimeEvent = null;
			else if (data.ontimeEvent2 != null)
				data.ontimeEvent2 = null;
			else
				data.ontimeEvent4 = null;
			Close();
		}
	}
}
