/*
 * Shows event notices one at a time in a popup layer, for the notice type passed to Initialize,
 * reading them from shared lists on SharedData. For FULL_SCREEN and PET, entries the player
 * flagged as "don't show" are first pruned from the list, and then the head of the list (element
 * 0) is displayed. Closing one of these saves the flag if the checkbox is on, removes the head and
 * shows the next entry, until none remain and the layer closes. BANNER shows the single entry at
 * the passed index, and COLLABO walks its list with a counter without removing entries. Each image
 * is downloaded, with a bundled default texture used if the download gives nothing.
 */
using System.Collections;

using UnityEngine;

using Zenletia.Support;
using Zenletia.World;
using Zenletia.Model;

using NoticeModel = Zenletia.Model.Notice;

namespace Zenletia.Notice
{
	public class EventNoticeFullLayer : WorldPopupLayer
	{
		UILabel             dateTime;
		UITexture           noticeTexture;

		GameObject          loading;
		GameObject          dontShow;
		GameObject          checkOff;
		GameObject          checkOn;
		GameObject          dontShowText;
		GameObject          closeAllText;

		/// <summary>
		/// Stays FULL_SCREEN when Initialize receives fewer than two params.
		/// </summary>
		private NoticeModel.NoticeType noticeType = NoticeModel.NoticeType.FULL_SCREEN;

		/// <summary>
		/// Read only by the BANNER branch, as the position in bannerNotice; set from param[2].
		/// </summary>
		private int index = -1;

		/// <summary>
		/// Overwritten each time a notice is attached; OnClickImage opens it.
		/// </summary>
		private string currentNoticeUrl = string.Empty;

		/// <summary>
		/// Position in collaboNotice, starting at 0; only NoticeClose advances it.
		/// </summary>
		private int collaboNoticeIndex;

		/*
		* Initialize
		*/
		#region Initialize
		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// Params are positional: index 1 holds the NoticeType and index 2 the banner index; a
			// shorter array keeps the field defaults.
			if (param != null && param.Length >= 2)
			{
				noticeType = (NoticeModel.NoticeType)param[1];
			}

			if (param != null && param.Length >= 3)
			{
				index = (int)param[2];
			}

			// Runs last so that noticeType and index are already set when Show reads the lists.
			Show();
		}
		#endregion

		protected override void GetRefObject()
		{
			dateTime      =  transform.Find("Notice/DateTime").GetComponent<UILabel>();

			noticeTexture = transform.Find("Notice/Texture").GetComponent<UITexture>();



			loading       = transform.Find("Loading").gameObject;
			dontShow      = transform.Find("DontShow").gameObject;
			checkOff      = transform.Find("DontShow/DontShowCheckbox/CheckOff").gameObject;
			checkOn       = transform.Find("DontShow/DontShowCheckbox/CheckOn").gameObject;
			dontShowText  = transform.Find("DontShow/DontShowText/DontShow").gameObject;
			closeAllText  = transform.Find("DontShow/DontShowText/CloseAll").gameObject;

		}

		/// <summary>
		/// The checkbox starts unchecked (only CheckOff visible), and only the "don't show" wording
		/// is shown.
		/// </summary>
		protected override void SetActiveStatus()
		{
			checkOn.SetActive(false);
			closeAllText.SetActive(false);
		}

		protected override void Show()
		{
			// Requests Direction.NONE with a zero duration for the base Show.
			Hashtable a = new Hashtable();
			a.Add("direction", Direction.NONE);
			a.Add("duration", 0.0f);
			base.Show(null, a);

			GetEventList();
		}

		/// <summary>
		/// Prunes the shared list in place, so the removed entries are gone for any other reader of
		/// SharedData too.
		/// </summary>
		private void ArrangeEventNoticeFullSize()
		{
			if(noticeType == NoticeModel.NoticeType.FULL_SCREEN)
			{
				if(SharedData.instance.fullNotice != null && SharedData.instance.fullNotice.Count > 0)
				{
					// The index advances only when nothing was removed, because RemoveAt shifts
					// the next entry into slot i. For example, with [A,B,C] where A and B are
					// flagged: i=0 removes A, i=0 removes B, i=0 keeps C, and then i=1 ends the
					// loop.
					for(int i = 0; SharedData.instance.fullNotice.Count > i;)
					{
						if(ZenleTiaUtils.GetDontShowNotice(NoticeModel.NoticeType.FULL_SCREEN, SharedData.instance.fullNotice[i].contentTextureName))
						{
							SharedData.instance.fullNotice.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}
				}
			}
			else if(noticeType == NoticeModel.NoticeType.PET)
			{
				if(SharedData.instance.petNotice != null && SharedData.instance.petNotice.Count > 0)
				{
					for(int i = 0; SharedData.instance.petNotice.Count > i;)
					{
						if(ZenleTiaUtils.GetDontShowNotice(NoticeModel.NoticeType.PET, SharedData.instance.petNotice[i].contentTextureName))
						{
							SharedData.instance.petNotice.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}
				}
			}
		}

		private void GetEventList()
		{
			// BANNER and COLLABO skip pruning, so don't-show flags never filter them.
			if(noticeType == NoticeModel.NoticeType.FULL_SCREEN || noticeType == NoticeModel.NoticeType.PET)
			{
				ArrangeEventNoticeFullSize();
			}

			AttachEventNoticeFullSizeItem();
		}

		private void AttachEventNoticeFullSizeItem()
		{
			// The spinner stays on and the texture stays hidden until the LoadWebImage callback
			// gets a texture.
			loading.SetActive(true);
			noticeTexture.gameObject.SetActive(false);

			if(noticeType == NoticeModel.NoticeType.FULL_SCREEN)
			{
				if(SharedData.instance.fullNotice != null && SharedData.instance.fullNotice.Count > 0)
				{
					// Compares the stored "LANGUAGE" preference against enum names. Any other
					// value, including an unset one, falls through to the English date text.
					string language = PlayerPrefs.GetString("LANGUAGE");
					if(language == SystemLanguage.Japanese.ToString())
					{
						dateTime.text       = SharedData.instance.fullNotice[0].jaDateTime;
					}
					else if(language == SystemLanguage.Chinese.ToString())
					{
						dateTime.text       = SharedData.instance.fullNotice[0].twDateTime;
					}
					else
					{
						dateTime.text       = SharedData.instance.fullNotice[0].enDateTime;
					}

					LoadWebImage(SharedData.instance.fullNotice[0].contentTextureName);

					currentNoticeUrl = SharedData.instance.fullNotice[0].targetUrl;
				}
				else
				{
					// An empty or null list closes at once; NoticeClose then reaches base.Close
					// because the list is empty.
					NoticeClose();
				}
			}
			else if(noticeType == NoticeModel.NoticeType.PET)
			{
				if(SharedData.instance.petNotice != null && SharedData.instance.petNotice.Count > 0)
				{
					string language = PlayerPrefs.GetString("LANGUAGE");
					if(language == SystemLanguage.Japanese.ToString())
					{
						dateTime.text       = SharedData.instance.petNotice[0].jaDateTime;
					}
					else if(language == SystemLanguage.Chinese.ToString())
					{
						dateTime.text       = SharedData.instance.petNotice[0].twDateTime;
					}
					else
					{
						dateTime.text       = SharedData.instance.petNotice[0].enDateTime;
					}

					LoadWebImage(SharedData.instance.petNotice[0].contentTextureName);

					currentNoticeUrl = SharedData.instance.petNotice[0].targetUrl;
				}
				else
				{
					NoticeClose();
				}
			}
			else if(noticeType == NoticeModel.NoticeType.BANNER)
			{
				// Hiding the checkbox keeps checkOn off, and NoticeClose never reads it for this
				// type.
				dontShow.SetActive(false);

				if(SharedData.instance.bannerNotice != null && SharedData.instance.bannerNotice.Count > 0)
				{
					string language = PlayerPrefs.GetString("LANGUAGE");
					if(language == SystemLanguage.Japanese.ToString())
					{
						// The banner list is only read, never modified, so the same entry can be
						// shown again later.
						dateTime.text       = SharedData.instance.bannerNotice[index].jaDateTime;
					}
					else if(language == SystemLanguage.Chinese.ToString())
					{
						dateTime.text       = SharedData.instance.bannerNotice[index].twDateTime;
					}
					else
					{
						dateTime.text       = SharedData.instance.bannerNotice[index].enDateTime;
					}

					LoadWebImage(SharedData.instance.bannerNotice[index].contentTextureName);

					currentNoticeUrl = SharedData.instance.bannerNotice[index].targetUrl;
				}
				else
				{
					NoticeClose();
				}
			}
			else if(noticeType == NoticeModel.NoticeType.COLLABO)
			{
				dontShow.SetActive(false);

				if(SharedData.instance.collaboNotice != null && SharedData.instance.collaboNotice.Count > 0)
				{
					string language = PlayerPrefs.GetString("LANGUAGE");
					if(language == SystemLanguage.Japanese.ToString())
					{
						dateTime.text = SharedData.instance.collaboNotice[collaboNoticeIndex].jaDateTime;
					}
					else if(language == SystemLanguage.Chinese.ToString())
					{
						dateTime.text = SharedData.instance.collaboNotice[collaboNoticeIndex].twDateTime;
					}
					else
					{
						dateTime.text = SharedData.instance.collaboNotice[collaboNoticeIndex].enDateTime;
					}

					LoadWebImage(SharedData.instance.collaboNotice[collaboNoticeIndex].contentTextureName);

					currentNoticeUrl = SharedData.instance.collaboNotice[collaboNoticeIndex].targetUrl;
				}
				else
				{
					NoticeClose();
				}
			}
		}

		/// <summary>
		/// The request address is a fixed prefix plus the localized texture name plus ".png". All
		/// display work happens inside the callback.
		/// </summary>
		private void LoadWebImage(string url)
		{
			MainController.instance.webImageDownloader.Request(string.Format("{0}.{1}", "http://cdn.example/prod/img/" + ZenleTiaUtils.GetLocalizeTextureName(url), "png"), null, (Texture2D texture) => {
				// A failed download is replaced by the localized default texture from the "notice"
				// bundle.
				if (texture == null) {
					texture = AssetBundleManager.instance.LoadFrom<Texture2D>("notice", ZenleTiaUtils.GetLocalizeTextureName("event_full_default"), true);
				}

				if (texture != null) {
					loading.SetActive(false);

					noticeTexture.mainTexture = texture;

					noticeTexture.gameObject.SetActive(true);
				} else {
					// Reached only when the default texture is also missing. FULL_SCREEN and PET
					// drop the head without saving any don't-show flag, then try the next entry or
					// close.
					if (noticeType == NoticeModel.NoticeType.FULL_SCREEN) {
						// フルサイズをリストから削除
						SharedData.instance.fullNotice.RemoveAt(0);

						if (SharedData.instance.fullNotice.Count > 0) {
							AttachEventNoticeFullSizeItem();
						} else {
							NoticeClose();
						}
					} else if (noticeType == NoticeModel.NoticeType.PET) {
						// フルサイズをリストから削除
						SharedData.instance.petNotice.RemoveAt(0);

						if (SharedData.instance.petNotice.Count > 0) {
							AttachEventNoticeFullSizeItem();
						} else {
							NoticeClose();
						}
					} else if (noticeType == NoticeModel.NoticeType.COLLABO) {
						if (SharedData.instance.collaboNotice.Count > 0) {
							AttachEventNoticeFullSizeItem();
						} else {
							NoticeClose();
						}
					} else {
						NoticeClose();
					}
				}
			} );
		}

		/// <summary>
		/// CheckOff and CheckOn are flipped together, so one is always visible. NoticeClose reads
		/// checkOn as the checkbox state.
		/// </summary>
		private void OnClickDontShowCheckbox()
		{
			checkOff.SetActive(!checkOff.activeSelf);
			checkOn.SetActive(!checkOn.activeSelf);
		}

		private void OnClickImage()
		{
			if (!string.IsNullOrEmpty (currentNoticeUrl)) {
				Application.OpenURL(currentNoticeUrl);
			}
		}

		/// <summary>
		/// Called both when a list turns out empty and when the player closes a notice. FULL_SCREEN
		/// closes through base.Close, while PET, COLLABO and the other types use
		/// SceneManager.HideLayer.
		/// </summary>
		private void NoticeClose()
		{
			if(noticeType == NoticeModel.NoticeType.FULL_SCREEN)
			{
				if(SharedData.instance.fullNotice != null && SharedData.instance.fullNotice.Count > 0)
				{
					// Saves the current head's texture name so that ArrangeEventNoticeFullSize
					// prunes it from future showings.
					if(checkOn.activeSelf)
					{
						ZenleTiaUtils.SetDontShowNotice(NoticeModel.NoticeType.FULL_SCREEN, SharedData.instance.fullNotice[0].contentTextureName);
					}

					// フルサイズをリストから削除
					if(SharedData.instance.fullNotice.Count > 1)
					{
						// The checkbox is not reset here, so a ticked box also applies to the next
						// notice when it is closed.
						SharedData.instance.fullNotice.RemoveAt(0);

						AttachEventNoticeFullSizeItem();
					}
					// 次がない場合はレイヤ閉じる
					else
					{
						// The last entry sets the list to null rather than emptying it, so later
						// readers see null. Downloaded images are unloaded before closing.
						SharedData.instance.fullNotice = null;

						MainController.instance.webImageDownloader.UnloadImages();

						base.Close();
					}
				}
				else
				{
					base.Close();
				}
			}
			else if(noticeType == NoticeModel.NoticeType.PET)
			{
				if(SharedData.instance.petNotice != null && SharedData.instance.petNotice.Count > 0)
				{
					if(checkOn.activeSelf)
					{
						ZenleTiaUtils.SetDontShowNotice(NoticeModel.NoticeType.PET, SharedData.instance.petNotice[0].contentTextureName);
					}

					if(SharedData.instance.petNotice.Count > 1)
					{
						SharedData.instance.petNotice.RemoveAt(0);

						AttachEventNoticeFullSizeItem();
					}
					else
					{
						SharedData.instance.petNotice = null;

						MainController.instance.webImageDownloader.UnloadImages();

						SceneManager.instance.HideLayer();
					}
				}
				else
				{
					SceneManager.instance.HideLayer();
				}
			}
			else if(noticeType == NoticeModel.NoticeType.COLLABO)
			{
				if(SharedData.instance.collaboNotice != null && SharedData.instance.collaboNotice.Count > 0)
				{
					// Increments before comparing. With 3 entries, closes at indexes 0 and 1 show
					// entries 1 and 2, and the third close reaches 3 and hides the layer. The list
					// itself is left intact.
					this.collaboNoticeIndex++;

					if (this.collaboNoticeIndex < SharedData.instance.collaboNotice.Count)
					{
						AttachEventNoticeFullSizeItem();
					}
					else
					{
						MainController.instance.webImageDownloader.UnloadImages();

						SceneManager.instance.HideLayer();
					}
				}
			}
			else
			{
				SceneManager.instance.HideLayer();
			}
		}
	}

	public class EventNoticeFullSizeItem : MonoBehaviour
	{
	}
}
