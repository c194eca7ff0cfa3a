/*
 * Lists event banner notices in a popup. On show it sorts the shared notice list by orderId,
 * counts the banner images already cached and requests the rest. It builds the rows once the
 * outstanding count reaches zero, cloning each row from a hidden template with that notice's index
 * in the sorted list. Closing records the don't-show choice if it is checked, unloads the
 * downloaded images and closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.Notice
{
	public class EventNoticeBannerLayer : World.WorldPopupLayer
	{
		GameObject loading;
		
		UIScrollView bannerList;
		UITable bannerTable;
		GameObject bannerTableItem;
		
		GameObject dontShow;
		GameObject checkOff;
		GameObject checkOn;
		
		bool isShowDontShow = true;
		
		private Dictionary<string, Texture2D> eventBanners = new Dictionary<string, Texture2D>();
		
		List<Model.Notice> bannerNotice;
		int leftBannerDownloadCount;
		
		public override void Initialize (object[] param)
		{
			base.Initialize (param);
			
			if (param != null && param.Length >= 2) {
				// The second parameter, when present, decides whether the don't-show checkbox
				// appears. It must be a bool or the cast throws.
				isShowDontShow = (bool)param [1];
			}
			
			Show ();
		}

		protected override void GetRefObject ()
		{
			Transform trans = transform;
			
			loading = trans.Find("Loading").gameObject;
			
			bannerList = trans.Find("BannerList").GetComponent<UIScrollView>();
			bannerTable = trans.Find("BannerList/Table").GetComponent<UITable>();
			bannerTableItem = trans.Find("BannerList/EventNoticeBannerItem").gameObject;
			
			dontShow = transform.Find("DontShow").gameObject;
			checkOff = transform.Find("DontShow/DontShowCheckbox/CheckOff").gameObject;
			checkOn = transform.Find("DontShow/DontShowCheckbox/CheckOn").gameObject;
		}

		protected override void SetActiveStatus ()
		{
			bannerTableItem.SetActive(false);
			checkOn.SetActive(false);
		}
		
		protected override void Show ()
		{
			if (!isShowDontShow) {
				dontShow.SetActive(false);
			}
			
			base.Show();
			
			GetEventList();
		}
		
		void GetEventList()
		{
			bannerNotice = SharedData.instance.bannerNotice;
			// Sorts the shared list itself rather than a copy, so later readers of SharedData see
			// it in orderId order.
			bannerNotice.Sort((item1, item2) => { if (item1.orderId < item2.orderId) { return -1; } else if (item1.orderId == item2.orderId) { return 0; } else { return 1; } });
			
			CheckHasBanner();
		}
		
		void CheckHasBanner()
		{
			// The counter starts at the notice count. It drops by one for each image already
			// present and by one in each download callback.
			leftBannerDownloadCount = bannerNotice.Count;
			
			bool isDownloading = false;
			
			foreach (Model.Notice notice in bannerNotice) {
				if (LoadWebImage(notice.titleTextureName)) {
					leftBannerDownloadCount --;
				} else {
					isDownloading = true;
				}
			}
			
			// If every image was already cached, the rows are built here; otherwise the download
			// callback that brings the count to zero builds them. An empty list also lands here
			// and just hides the loading indicator.
			if (leftBannerDownloadCount <= 0 && !isDownloading) {
				AttachEventNoticeBannerItem();
			}
		}
		
		private bool LoadWebImage(string url)
		{
			WebImageDownloader webImageDownloader = SingletonGameobject<MainController>.instance.webImageDownloader;
			
			if (webImageDownloader.HasImage(url)) {
				return true;
			} else {
				webImageDownloader.Request(string.Format("{0}.{1}", ("http://cdn.example/prod/img/" + ZenleTiaUtils.GetLocalizeTextureName(url)), "png"), null, (texture) => {
					// Decrements whatever texture the callback receives.
					leftBannerDownloadCount --;
					if (leftBannerDownloadCount <= 0) {
						AttachEventNoticeBannerItem();
					}
				});
			}
			
			return false;
		}
		
		void AttachEventNoticeBannerItem()
		{
			if (bannerNotice != null && bannerNotice.Count > 0) {
				GameObject newCell;
				
				WebImageDownloader webImageDownloader = SingletonGameobject<MainController>.instance.webImageDownloader;
				
				for (int i = 0; i < bannerNotice.Count; i++) {
					string url = string.Format("{0}.{1}", ("http://cdn.example/prod/img/" + ZenleTiaUtils.GetLocalizeTextureName(bannerNotice [i].titleTextureName)), "png");
					// A row is created only for notices whose image is found under the full
					// address. Skipped notices leave gaps, but each row's index still points into
					// the sorted list.
					if (webImageDownloader.HasImage(url)) {
						newCell = NGUITools.AddChild(bannerTable.gameObject, bannerTableItem);
						newCell.SetActive(true);
						
						EventNoticeBannerItem comp = newCell.GetComponent<EventNoticeBannerItem>();
						comp.Init(i, webImageDownloader.GetImage(url));
					}
				}
			}
			
			// Runs even when no rows were added, so the table, scroll position and loading
			// indicator always settle.
			bannerTable.Reposition();
			bannerList.ResetPosition();
			
			loading.SetActive(false);
		}
		
		void OnClickDontShowCheckbox()
		{
			// Both objects are toggled together. checkOn starts inactive from SetActiveStatus, and
			// BannerClose reads its state.
			checkOff.SetActive(!checkOff.activeSelf);
			checkOn.SetActive(!checkOn.activeSelf);
		}
		
		void BannerClose()
		{
			if (checkOn.activeSelf) {
				ZenleTiaUtils.SetDontShowBannerNotice();
			}
			
			SingletonGameobject<MainController>.instance.webImageDownloader.UnloadImages();
			eventBanners.Clear();
			
			base.Close();
		}
	}
}
