using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The costume just obtained (from the shop's costume spin, a login reward or a gate event):
	/// its picture, name and level. Opened with { product (null when nothing was bought),
	/// PurchaseResult, onFinished, onClose }. With a product the player can spin again, which
	/// buys the same product and shows the next result; closing runs onFinished, then onClose.
	/// </summary>
	public class CostumeSpinResultLayer : LayerManager
	{
		private UITexture costumeTexture;
		private UILabel nameLabel;
		private UILabel levelLabel;
		private GameObject newMark;
		private GameObject againButton;

		private Product product;
		private PurchaseResult purchaseResult;
		private Action onFinished;
		private Action onClose;
		private bool isBusy;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			product = param[0] as Product;
			purchaseResult = param[1] as PurchaseResult;
			onFinished = param.Length > 2 ? param[2] as Action : null;
			onClose = param.Length > 3 ? param[3] as Action : null;
			isBusy = false;

			Refresh();
			SoundManager.instance.PlaySound("summon_basic", false);
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			costumeTexture = transform.Find("Body/Costume").GetComponent<UITexture>();
			nameLabel = transform.Find("Body/Name").GetComponent<UILabel>();
			levelLabel = transform.Find("Body/Level").GetComponent<UILabel>();
			newMark = transform.Find("Body/New").gameObject;
			againButton = transform.Find("Buttons/Again").gameObject;
		}

		private void Refresh()
		{
			UserCostume costume = purchaseResult != null ? purchaseResult.userCostume : null;
			againButton.SetActive(product != null);
			if (costume == null)
			{
				nameLabel.text = string.Empty;
				levelLabel.text = string.Empty;
				newMark.SetActive(false);
				return;
			}

			CostumeInspector.instance.AttachCostumeTextureById(costumeTexture, costume.costumeId);
			nameLabel.text = CostumeInspector.instance.GetCostumeNameString(costume.costumeId);
			levelLabel.text = "Lv." + costume.level;
			newMark.SetActive(costume.level <= 1);
		}

		void OnClickAgain()
		{
			if (isBusy || product == null)
				return;
			isBusy = true;
			CoinManager.instance.BuyProduct(product, string.Empty, (List<PurchaseResult> results) =>
			{
				isBusy = false;
				if (results != null && results.Count > 1 && results[1] != null)
				{
					purchaseResult = results[1];
					Refresh();
					SoundManager.instance.PlaySound("summon_basic", false);
				}
			}, () => { isBusy = false; });
		}

		void OnClickClose()
		{
			if (isBusy)
				return;
			isBusy = true;
			Action finished = onFinished;
			Action close = onClose;
			SceneManager.instance.HideLayer(() =>
			{
				if (finished != null)
					finished();
				if (close != null)
					close();
			});
		}
	}
}
