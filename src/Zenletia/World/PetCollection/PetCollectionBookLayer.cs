/*
 * Presents one pet collection as a book: a Spine book animation plays once, and then the title
 * bar, pages and reward button are revealed. Initialize expects positional params: a
 * PetCollectionInfo, an equip callback (slot, pet code) and a refresh callback. The number of
 * nonzero pet ids picks the two-, three- or four-pet page layout. The reward button is enabled
 * only when every shown pet is owned and the reward has not been given. RecvReward calls the API
 * and hands off to a popup or reward layer, and the pet slot buttons open PetInfoLayer, whose
 * selection is forwarded to equip.
 */
using System.Collections;

using PetShopLayer = Zenletia.Inventory.PetShop;

using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;

using UnityEngine;

using Spine;
using Spine.Unity;

namespace Zenletia.World.PetCollection
{
	public class PetCollectionBookLayer : LayerManager
	{
		/// <summary>
		/// Kept inactive during the book animation; PlayComplete activates it and plays the tween
		/// forward.
		/// </summary>
		[SerializeField]
		private TweenPosition topTweenPosition;

		[SerializeField]
		private GameObject body;

		[SerializeField]
		private GameObject bottom;

		// Action
		private System.Action<int, int> equip;

		/// <summary>
		/// Passed on to the reward popup or reward layer. The plain completion popup calls it with
		/// false.
		/// </summary>
		private System.Action<bool> refreshPetCollectionLayer;


		// 参照保持用
		private SkeletonAnimation skeletonAnimation;

		// 元データ
		private Model.PetCollectionInfo petCollectionInfo;

		private UILabel 				bookTitle;

		private UILabel 				bookContent;

		/// <summary>
		/// Number of pet ids above zero, from 0 to 4; only 2, 3 and 4 have page layouts.
		/// </summary>
		private int 					petCount;


		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// Init sets the book's TimeScale to 0 when it builds it. This delegate passed to Show
			// sets it to 1, which lets the animation run.
			Show(delegate() {
				skeletonAnimation.state.TimeScale = 1.0f;
			}, null);

			// 初期化
			this.petCollectionInfo = param[0] as Model.PetCollectionInfo;
			this.equip = param[1] as System.Action<int, int>;
			this.refreshPetCollectionLayer = param[2] as System.Action<bool>;

			this.petCount = 0;
			// Counts positive ids regardless of slot. For example, pet1=12, pet2=5 and pet3=pet4=0
			// give petCount 2.
			this.petCount += 0 < this.petCollectionInfo.pet1 ? 1 : 0;
			this.petCount += 0 < this.petCollectionInfo.pet2 ? 1 : 0;
			this.petCount += 0 < this.petCollectionInfo.pet3 ? 1 : 0;
			this.petCount += 0 < this.petCollectionInfo.pet4 ? 1 : 0;

			Init();
		}

		protected override void GetRefObject()
		{
			this.bookTitle = transform.Find("top/title/background/middle/text").GetComponent<UILabel>();
			this.bookContent = transform.Find("body/page/right/text").GetComponent<UILabel>();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Init()
		{
			// The sorting layer and order are set on the loaded prefab's renderer before AddChild
			// instantiates it, so the copy draws one order above the layer's panel.
			GameObject bookObject = AssetBundleManager.instance.LoadFrom<GameObject>("petcollection", "PetCollectionBook", true);

			UIPanel parentlayer = GetComponent<UIPanel>();
			// 背景用
			MeshRenderer renderer = bookObject.GetComponent<MeshRenderer>();
			renderer.sortingLayerName = parentlayer.sortingLayerName;
			renderer.sortingOrder = parentlayer.sortingOrder + 1;

			bookObject = NGUITools.AddChild(parentlayer.gameObject, bookObject);

			bookObject.transform.localPosition = new Vector3(0, -220, 0);
			bookObject.transform.localScale = new Vector3(100, 100, 1.0f);

			this.skeletonAnimation = bookObject.GetComponent<SkeletonAnimation>();
			this.skeletonAnimation.state.TimeScale = 0.0f;

			// Expects an animation already on track 0. It is made non-looping so that Complete
			// fires once and PlayComplete reveals the UI.
			TrackEntry trackEntry = this.skeletonAnimation.state.GetCurrent(0);
			trackEntry.Loop = false;
			trackEntry.Complete += PlayComplete;

			// Animation中は非表示
			this.topTweenPosition.gameObject.SetActive(false);
			this.body.SetActive(false);
			this.bottom.SetActive(false);

			// 前後関係
			UIPanel petPrefabPanel = this.body.transform.Find("page").GetComponent<UIPanel>();
			// Places the page panel one order above the book mesh, so the pet frames draw over it.
			petPrefabPanel.sortingOrder = renderer.sortingOrder + 1;

			this.body.transform.Find("page/left/four").gameObject.SetActive(4.Equals(petCount));
			this.body.transform.Find("page/left/three").gameObject.SetActive(3.Equals(petCount));
			this.body.transform.Find("page/left/two").gameObject.SetActive(2.Equals(petCount));

			bool isEnabled = false;

			// A petCount of 0 or 1 matches no case. No layout is then active and isEnabled stays
			// false.
			switch (this.petCount) {
			case 4:
				this.body.transform.Find("page/left/four/pet_1/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet1);
				this.body.transform.Find("page/left/four/pet_2/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet2);
				this.body.transform.Find("page/left/four/pet_3/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet3);
				this.body.transform.Find("page/left/four/pet_4/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet4);
				// The non-short-circuit & on bools is true only when all four pets are owned.
				isEnabled = this.petCollectionInfo.hasPet1 & this.petCollectionInfo.hasPet2 & this.petCollectionInfo.hasPet3 & this.petCollectionInfo.hasPet4;
				break;
				
			case 3:
				this.body.transform.Find("page/left/three/pet_1/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet1);
				this.body.transform.Find("page/left/three/pet_2/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet2);
				this.body.transform.Find("page/left/three/pet_3/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet3);
				isEnabled = this.petCollectionInfo.hasPet1 & this.petCollectionInfo.hasPet2 & this.petCollectionInfo.hasPet3;
				break;
				
			case 2:
				this.body.transform.Find("page/left/two/pet_1/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet1);
				this.body.transform.Find("page/left/two/pet_2/info").GetComponent<PetShopLayer.PetImageFrame>().Refresh(this.petCollectionInfo.pet2);
				isEnabled = this.petCollectionInfo.hasPet1 & this.petCollectionInfo.hasPet2;
				break;
			}
			// An already received reward disables the button whatever the ownership.
			isEnabled &= !this.petCollectionInfo.givedReward;
			this.bottom.transform.Find("Button").GetComponent<UIButton>().isEnabled = isEnabled;

			// Reward情報表示
			if (!GoodsType.NONE.Equals(this.petCollectionInfo.goodsType)) {
				this.bottom.transform.Find("Button/text_complete").gameObject.SetActive(false);
				this.bottom.transform.Find("Button/text").gameObject.SetActive(true);
				this.bottom.transform.Find("Button/reward").gameObject.SetActive(true);
				ItemManager.SetItemIcon(this.bottom.transform.Find("Button/reward/item_icon/icon").GetComponent<UISprite>(), this.petCollectionInfo.goodsType);
				this.bottom.transform.Find("Button/reward/reward_count").GetComponent<UILabel>().text = string.Format("x{0}", this.petCollectionInfo.amount);
			} else {
				this.bottom.transform.Find("Button/text_complete").gameObject.SetActive(true);
				this.bottom.transform.Find("Button/text").gameObject.SetActive(false);
				this.bottom.transform.Find("Button/reward").gameObject.SetActive(false);
			}

			// Titile & Content
			if (null != this.bookTitle) {
				// Title and content text are looked up by localization keys built from the
				// collection id.
				this.bookTitle.text = ScriptLocalization.Get(string.Format("Text.PetCollection.Book.Title.Id.{0}", this.petCollectionInfo.id));
			}
			if (null != this.bookContent) {
				this.bookContent.text = ScriptLocalization.Get(string.Format("Text.PetCollection.Book.Content.Id.{0}", this.petCollectionInfo.id));
			}
		}

		/// <summary>
		/// Plays the complete.
		/// </summary>
		/// <param name="trackEntry">Track entry.</param>
		private void PlayComplete(TrackEntry trackEntry)
		{
			// 各パーツを表示
			this.topTweenPosition.gameObject.SetActive(true);
			this.topTweenPosition.PlayForward();

			this.body.SetActive(true);
			this.bottom.SetActive(true);
		}

		/// <summary>
		/// Closes the layer.
		/// </summary>
		public void Close()
		{
			SceneManager.instance.HideLayer ();
		}

		/// <summary>
		/// Raises the reward click event.
		/// </summary>
		public void RecvReward() {
			// Only the collection id is sent. On success the button is disabled, which blocks a
			// second claim from this layer.
			Hashtable request = new Hashtable();
			request.Add("id", this.petCollectionInfo.id);
			ApiRequest.RecvPetCollectionReward(request).Call((Result result) => {

				// ボタン禁止
				this.bottom.transform.Find("Button").GetComponent<UIButton>().isEnabled = false;

				// With no goods, a general popup appears and its close action calls
				// refresh(false). Otherwise the reward layer receives the refresh callback and
				// result.rewardGoods.
				if (GoodsType.NONE.Equals(this.petCollectionInfo.goodsType)) {
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.PetCollection.Reward.Complete"),UIWidget.Pivot.Center, () => {
						if (null != this.refreshPetCollectionLayer) {
							this.refreshPetCollectionLayer(false);
						}
					});
				} else  {
					// 報酬を表示
					SceneManager.instance.ShowLayer("PetCollectionRewardPopupLayer", SceneManager.HidePrevLayerType.NONE, new object[] { this.refreshPetCollectionLayer, result.rewardGoods });
				}

			} , (Support.ApiErrorType errorType) => {
				Support.Logger.Debug(errorType.ToString());
				// Errors are logged and the layer is closed.
				Close();

			}, null);
		}

		/// <summary>
		/// Slot handlers pass the stored pet id for their position.
		/// </summary>
		public void Pet1Info()
		{
			OpenPetInfoLayer(this.petCollectionInfo.pet1);
		}
		
		public void Pet2Info()
		{
			OpenPetInfoLayer(this.petCollectionInfo.pet2);
		}
		
		public void Pet3Info()
		{
			OpenPetInfoLayer(this.petCollectionInfo.pet3);
		}

		public void Pet4Info()
		{
			OpenPetInfoLayer(this.petCollectionInfo.pet4);
		}

		public void OpenPetInfoLayer(int petNum)
		{
			// Opens the info layer in PET_SHOP mode. The pet chosen there on close is forwarded as
			// slot index and pet code to the equip callback from Initialize.
			PetShopLayer.PetInfoLayer petInfo = SceneManager.instance.ShowLayer("PetInfoLayer", SceneManager.HidePrevLayerType.NONE, new object[] { PetInspector.instance.GetPetInfo(petNum, true), Inventory.PetShop.PET_INFO_CALL_TYPE.PET_SHOP }) as PetShopLayer.PetInfoLayer;
			petInfo.onSelectedPetOnClose += (int slotIndex, int petCode) => {
				// Equip
				this.equip(slotIndex, petCode);
			};

		}

	}
}
