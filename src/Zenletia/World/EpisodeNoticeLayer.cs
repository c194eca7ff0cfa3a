/*
 * Shows the special episode popup only, reusing the episode popup layout with every element fixed
 * to its special form. Initialize closes the layer when there is no shared episode data or no
 * special episode. Otherwise it calls the special episode API and runs Init on success or closes
 * on error. Init fills the pet, reward and styling from the special episode stored in SharedData,
 * writes the API result back into SharedData, and then sets the localized title and bubble text
 * from the updated data.
 */
using UnityEngine;

namespace Zenletia.World
{
	public class EpisodeNoticeLayer : WorldPopupLayer
	{
		private GameObject specialEpisodeTitleImage;
		private GameObject normalEpisodeTitleImage;
		private GameObject decoTitle;
		private GameObject normalEpisodeText_1;
		private GameObject normalEpisodeText_2;
		private GameObject normalSpecialEpisodeText;
		private UISprite spriteTitle;
		private UISprite spriteContent;
		private UISprite leftBg;
		private UISprite rightBg;
		private UISprite rewardSprite;
		private UITexture pet;
		private UITexture rewardTexture;
		private UILabel level;
		private UILabel rewardAmount;
		private UILabel titleText;
		private UILabel wordBubbleText;

		/// <summary>
		/// Reads no entries of param here; all data comes from SharedData.
		/// </summary>
		public override void Initialize (object[] param)
		{
			base.Initialize (param);

			if (Zenletia.Support.SharedData.instance.episodeInfo == null) {
				Close ();
			} else {
				if (Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode == null) {
					Close ();
				} else {
					Zenletia.Support.ApiRequest.EpisodeSpecial ().Call (Init, (apiErrorType) => {
						Close();
					});
				}
			}
		}

		protected override void GetRefObject ()
		{
			this.specialEpisodeTitleImage = base.transform.Find ("background/paper/top/special").gameObject;
			this.normalEpisodeTitleImage = base.transform.Find ("background/paper/top/normal").gameObject;
			this.decoTitle = base.transform.Find ("background/paper/title/deco").gameObject;
			this.spriteTitle = base.transform.Find ("background/paper/title").GetComponent<UISprite> ();
			this.spriteContent = base.transform.Find ("background/paper/content").GetComponent<UISprite> ();
			this.leftBg = base.transform.Find ("background/paper/content/left/bg").GetComponent<UISprite> ();
			this.rightBg = base.transform.Find ("background/paper/content/right/bg").GetComponent<UISprite> ();
			this.pet = base.transform.Find ("background/paper/pet").GetComponent<UITexture> ();
			this.level = base.transform.Find ("background/paper/content/left/bg/stage/level").GetComponent<UILabel> ();
			this.rewardSprite = base.transform.Find ("background/paper/content/right/bg/reward_sprite").GetComponent<UISprite> ();
			this.rewardTexture = base.transform.Find ("background/paper/content/right/bg/reward_texture").GetComponent<UITexture> ();
			this.rewardAmount = base.transform.Find ("background/paper/content/right/bg/text").GetComponent<UILabel> ();
			this.titleText = base.transform.Find ("background/paper/title/text").GetComponent<UILabel> ();
			this.wordBubbleText = base.transform.Find ("background/paper/pet/wordBubble/text").GetComponent<UILabel> ();
			// Same object as the level label; it is hidden in Init along with the other
			// normal-only text.
			this.normalEpisodeText_1 = base.transform.Find ("background/paper/content/left/bg/stage/level").gameObject;
			this.normalEpisodeText_2 = base.transform.Find ("background/paper/content/left/bg/stage/text_bottom").gameObject;
			this.normalSpecialEpisodeText = base.transform.Find ("background/paper/content/left/bg/stage/text_for_special_episode").gameObject;
		}

		private void Init(Zenletia.Model.Result result)
		{
			// Reached only from a successful special episode call, so a failure closes the layer
			// without showing it.
			Show ();

			this.specialEpisodeTitleImage.SetActive (true);
			this.normalEpisodeTitleImage.SetActive (false);
			this.decoTitle.SetActive (true);
			this.normalEpisodeText_1.SetActive (false);
			this.normalEpisodeText_2.SetActive (false);
			this.normalSpecialEpisodeText.SetActive (true);
			this.spriteTitle.spriteName = "episode_titlebg_special";
			this.spriteContent.spriteName = "episode_popup_bg3_special";

			// Read before UpdateEpisodeInfo replaces the stored special episode with the one in
			// result.
			Zenletia.Model.Pet petInfo = PetInspector.instance.GetPetInfo (Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode.petId, true);
			Texture petTexture = PetInspector.instance.GetTextureLarge (petInfo.petString);
			Zenletia.Model.RewardGoods rewardGoods = Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode.rewardGoods;
			this.pet.mainTexture = petTexture;
			this.pet.MakePixelPerfect ();

			UpdateRewardInfo (rewardGoods);

			// Must run before InitText, which reads episodeSpecialType from the replaced special
			// episode.
			UpdateEpisodeInfo (result);

			InitText ();
		}

		/// <summary>
		/// Overwrites only the three special-episode fields of SharedData.instance.episodeInfo; the
		/// normal-episode fields stay as they were.
		/// </summary>
		private void UpdateEpisodeInfo(Zenletia.Model.Result result)
		{
			Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode = result.specialEpisode;
			Zenletia.Support.SharedData.instance.episodeInfo.isSpecialEpisodeComplete = result.isSpecialEpisodeComplete;
			Zenletia.Support.SharedData.instance.episodeInfo.isSpecialEpisodeReward = result.isSpecialEpisodeReward;
		}

		/// <summary>
		/// Both reward views start hidden. A null reward leaves them hidden and the amount label
		/// unchanged.
		/// </summary>
		private void UpdateRewardInfo(Zenletia.Model.RewardGoods rewardGoods)
		{
			this.rewardSprite.gameObject.SetActive (false);
			this.rewardTexture.gameObject.SetActive (false);
			if (rewardGoods == null) {
				return;
			}

			// The first match wins: a goods type other than NONE shows its item icon; otherwise a
			// pet id of 0 or more shows that pet's medium texture; otherwise a costume id other
			// than "ct_0" shows the costume texture. A reward with NONE, petId -1 and "ct_0" shows
			// no icon but still gets its amount.
			if (Zenletia.Model.GoodsType.NONE.Equals (rewardGoods.goodsType) == false) {
				this.rewardSprite.gameObject.SetActive (true);
				Zenletia.Support.ItemManager.SetItemIcon (rewardSprite, rewardGoods.goodsType);
			} else if (-1 < rewardGoods.petId) {
				this.rewardTexture.gameObject.SetActive (true);
				Zenletia.Model.Pet petInfo = PetInspector.instance.GetPetInfo (rewardGoods.petId);
				// A failed pet lookup leaves the texture view visible with its previous texture.
				if (petInfo != null) {
					this.rewardTexture.mainTexture = PetInspector.instance.GetTextureMedium (petInfo.petString);
					this.rewardTexture.MakePixelPerfect ();
				}
			} else if ("ct_0".Equals (rewardGoods.costumeId) == false) {
				this.rewardTexture.gameObject.SetActive (true);
				this.rewardTexture.mainTexture = CostumeInspector.instance.GetCostumeTexture (rewardGoods.costumeId);
				this.rewardTexture.MakePixelPerfect ();
			}

			// For example, an amount of 3 reads "x3".
			this.rewardAmount.text = string.Format ("x{0}", rewardGoods.amount);
		}

		private void InitText()
		{
			int episodeNum = (int)Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode.episodeSpecialType;
			// A type with integer value 2 gives "Text.SpecialEpisode.Title.Num.2". The bubble text
			// takes no format arguments.
			string titleKey = string.Format ("Text.SpecialEpisode.Title.Num.{0}", episodeNum);
			string wordBubbleKey = string.Format ("Text.SpecialEpisode.WordBubble.Normal.Num.{0}", episodeNum);
			this.titleText.text = Zenletia.Support.ScriptLocalization.Get (titleKey);
			this.wordBubbleText.text = Zenletia.Support.ScriptLocalization.Get (wordBubbleKey);
		}
	}
}
