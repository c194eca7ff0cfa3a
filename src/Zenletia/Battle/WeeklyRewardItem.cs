/*
 * Fills one row of a weekly rewards list using another WeeklyRewardItem as its data holder. Init
 * stores that item and a vertical offset, finds the child objects by path, then builds the
 * display. A single rank from 1 to 3 is shown as an image, and any other rank or range as text.
 * Each goods entry and each pet entry adds one instantiated icon under the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenletia.MstData;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
	public class WeeklyRewardItem : MonoBehaviour
	{
		/// <summary>
		/// Source of min, max and both reward lists; this component's own properties of those names
		/// are not read by Show.
		/// </summary>
		private WeeklyRewardItem rewardItem;

		public int min { get; set; }
		public int max { get; set; }
		
		public List<Goods> rewards { get; set; }
		public List<PetAmount> rewardPets { get; set; }

		UISprite rankImage;
		UILabel rankText;

		GameObject body;
		GameObject grid;

		/// <summary>
		/// Sprite names for single ranks 1, 2 and 3, indexed by rank minus one.
		/// </summary>
		string[] rankImageName = {"vs_pop_img_3","vs_pop_img_4","vs_pop_img_5"};

		float posY;

		public void Init(WeeklyRewardItem item, float y)
		{
			rewardItem = item;
			posY = y;

			SetRefObject();
			Show();
		}

		private void SetRefObject()
		{
			body = transform.Find ("Body").gameObject;
			rankImage = transform.Find ("Body/Rank/Image").GetComponent<UISprite> ();
			rankText = transform.Find ("Body/Rank/Text").GetComponent<UILabel> ();
			grid = transform.Find ("Body/Grid").gameObject;

		}

		/// <summary>
		/// Needs Init's references in place. Label example: min 4 and max 10 give the text "4~10",
		/// while min 2 and max 2 show the sprite rankImageName[1].
		/// </summary>
		private void Show()
		{
			body.transform.localPosition = new Vector3 (0.0f, posY, 0.0f);

			string sb = rewardItem.min.ToString();
			bool isContinue = rewardItem.min != rewardItem.max;

			if (isContinue) {
				sb = sb + "~" + rewardItem.max;
			}

			if (rewardItem.min <= 3 && isContinue == false) {
				rankImage.gameObject.SetActive (true);
				rankText.gameObject.SetActive (false);
				rankImage.spriteName = rankImageName[rewardItem.min - 1];
			} else {
				rankImage.gameObject.SetActive (false);
				rankText.gameObject.SetActive (true);
				rankText.text = sb;
			}

			GameObject obj;

			if (rewardItem.rewards.Count > 0) {
				for (int i = 0; i < rewardItem.rewards.Count; i++) {
					// Each entry is a new child of grid built from the "WeeklyRewards" prefab in
					// the "Battle" bundle. Pets use the same prefab with the other icon hidden.
					obj = NGUITools.AddChild (grid, AssetBundleManager.instance.LoadFrom<GameObject> ("Battle", "WeeklyRewards"));
					obj.transform.Find ("ItemIcon").gameObject.SetActive (true);
					obj.transform.Find ("PetIcon").gameObject.SetActive (false);
					ItemManager.SetItemIcon (obj.transform.Find ("ItemIcon").GetComponent<UISprite> (), rewardItem.rewards [i].goodsType);
					obj.transform.Find ("Amount").GetComponent<UILabel> ().text = "x" + rewardItem.rewards [i].amount;
				}
			}

			if (rewardItem.rewardPets.Count > 0) {
				for (int j = 0; j < rewardItem.rewardPets.Count; j++) {
					obj = NGUITools.AddChild (grid, AssetBundleManager.instance.LoadFrom<GameObject> ("Battle", "WeeklyRewards"));
					obj.transform.Find ("ItemIcon").gameObject.SetActive (false);
					obj.transform.Find ("PetIcon").gameObject.SetActive (true);
					// The badge texture is looked up from the pet info's petString.
					obj.transform.Find ("PetIcon").GetComponent<UITexture> ().mainTexture = 
						PetInspector.instance.GetTextureBadge (PetInspector.instance.GetPetInfo (rewardItem.rewardPets [j].pet, true).petString);
					obj.transform.Find ("Amount").GetComponent<UILabel> ().text = "x" + rewardItem.rewardPets [j].amount;
				}
			}
		}
	}
}
