/*
 * Shows one banner-notice row with its small texture and date text, and opens the full notice for
 * its index when clicked.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Notice
{
	public class EventNoticeBannerItem : MonoBehaviour
	{
		UITexture smallBanner;
		UILabel dateTime;
		
		private int index;
		
		void Awake()
		{
			Transform trans = transform;
			
			smallBanner = trans.Find("SmallBanner").GetComponent<UITexture>();
			dateTime = trans.Find("DateTime").GetComponent<UILabel>();
		}
		
		public void Init(int index, Texture2D smallBannerTexture)
		{
			this.index = index;
			
			smallBanner.mainTexture = smallBannerTexture;
			// The index must be valid for the shared bannerNotice list. The banner layer sorts
			// that list before creating rows, so the index refers to the sorted order.
			dateTime.text = SharedData.instance.bannerNotice[index].enDateTime;
		}
		
		void ShowFullNotice()
		{
			// Passes null, the banner notice type and this row's index, and leaves the current
			// layer visible.
			SceneManager.instance.ShowLayer("EventNoticeFullLayer", SceneManager.HidePrevLayerType.NONE, new object[]{null, Model.Notice.NoticeType.BANNER, index}, null);
		}
		
		void OnClick()
		{
			ShowFullNotice();
		}
	}
}
