/*
 * Fills one reward slot with a single icon, picked by priority: pet when petCode is not -1, then a
 * non-default costume, then a valid frame, and otherwise a goods sprite for goodsType. The amount
 * label stays visible only for goods. All three icon objects are hidden first, so a slot that is
 * reused does not keep the icon of a different reward kind.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using static Zenletia.Model.QuestWorld;

namespace Zenletia.MagicTower
{
	public class MagicTowerRewardItem : MonoBehaviour
	{
		public UISprite _icon_goods;
		public UITexture _icon_costume;
		public UITexture _icon_pet;
		public UISprite _icon_frame;
		public UILabel _amount;

		public void SetIcon(CommonRewardView reward)
		{
			_icon_goods.gameObject.SetActive(false);
			_icon_costume.gameObject.SetActive(false);
			_icon_pet.gameObject.SetActive(false);

			if(reward.petCode != -1)
			{
				_icon_pet.gameObject.SetActive(true);
				Pet pet = PetInspector.instance.GetPetInfo(reward.petCode, true);
				_icon_pet.mainTexture = PetInspector.instance.GetTextureSmall(pet.petString);
				_amount.gameObject.SetActive(false);
			}
			else if(!CostumeInspector.instance.IsDefaultCosumeById(reward.costumeId))
			{
				_icon_costume.gameObject.SetActive(true);
				_icon_costume.mainTexture = CostumeInspector.instance.GetCostumeTexture(reward.costumeId);
				_amount.gameObject.SetActive(false);
			}
			else if(Frame.IsValidId(reward.frameId))
			{
				_icon_goods.gameObject.SetActive(true);
				Frame.SetImage(_icon_goods, reward.frameId, true);
				// Offsets the sprite 17 units to the right of its current local position, only for
				// frames.
				Vector3 position = _icon_goods.transform.localPosition;
				position.x += 17f;
				_icon_goods.transform.localPosition = position;
				_amount.gameObject.SetActive(false);
			}
			else
			{
				_amount.gameObject.SetActive(true);
				_icon_goods.gameObject.SetActive(true);
				ItemManager.SetItemIcon(_icon_goods, reward.goodsType);
			}

			// Set in every branch, even while hidden; an amount of 3 reads "X3".
			_amount.text = "X" + reward.amount.ToString();
		}
	}
}
