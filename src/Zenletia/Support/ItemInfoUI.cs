/*
 * Fills one reward slot with either an item sprite or a pet badge texture, plus an "x"-prefixed
 * count label. Each Refresh overload picks one of the two visuals, fills it, sets the count, and
 * calls ShowItemUi so the sprite and texture are put in opposite visibility states.
 */
namespace Zenletia.Support
{
	using Zenletia.Model;
	using UnityEngine;

	public class ItemInfoUI: MonoBehaviour
	{
		public UISprite itemUi;
		public UITexture petUi;
		public UILabel countUi;


		public void SetActive(bool active){
			gameObject.SetActive(active);
		}

		void ShowItemUi(bool show){
			if( itemUi != null ){
				itemUi.gameObject.SetActive(show);
			}
			if( petUi != null ){
				petUi.gameObject.SetActive(!show);
			}
		}

		void SetCount(int count){
			// A count of zero or less hides the label but still writes its text; a count of 3
			// shows "x3".
			if ( countUi) {
				countUi.gameObject.SetActive (count > 0);
				countUi.text = "x" + count;
			}
		}

		public void Refresh(RewardGoods rewardGoods){
			// Hiding the whole object here is not undone by any Refresh overload; only
			// SetActive(true) shows it again.
			if (rewardGoods == null) {
				SetActive (false);
				return;
			}

			// Any goods type other than NONE is treated as an item, and NONE means a pet reward.
			bool isItem = (rewardGoods.goodsType != GoodsType.NONE);
			if (itemUi) {
				itemUi.gameObject.SetActive (isItem);
			}
			if (petUi) {
				petUi.gameObject.SetActive (!isItem);
			}

			if (isItem) { 
				if (itemUi) {
					ItemManager.SetItemIcon (itemUi, rewardGoods);
				}
			} else if (rewardGoods.petId > -1 && petUi) {
				petUi.mainTexture = PetInspector.instance.GetTextureBadge( PetInspector.instance.GetPetInfo (rewardGoods.petId, true).petString );
			}

			ShowItemUi (isItem);
			SetCount (rewardGoods.amount);
		}

		public void Refresh( Goods goods ){
			if (itemUi) {
				ItemManager.SetItemIcon(itemUi, goods.goodsType);
			}
			SetCount (goods.amount);
			ShowItemUi (true);
		}

		public void Refresh( RewardPet pet ){
			if (petUi) {
				petUi.mainTexture = PetInspector.instance.GetTextureBadge( PetInspector.instance.GetPetInfo (pet.pet, true).petString );
			}

			SetCount ( pet.amount );
			ShowItemUi (false);
		}
	}
}
