/*
 * Shows a normal or special episode popup with a pet portrait, a reward and localized title and
 * speech text. Initialize reads which kind to show from param and, if the shared episode data for
 * that kind exists, calls the matching episode API. Success runs Init, while missing data or an
 * API error closes the layer. Init fills the view from the episode stored in SharedData, copies
 * the API result into SharedData, and then builds the text from it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zenletia.World
{
	public class EpisodeLayer : Zenletia.Support.LayerManager
	{
		private bool isSpecialEpisode;
		private Action action;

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
		/// param[0] selects special (true) or normal, and param[1] is the action passed to
		/// HideLayer when the layer closes. Missing entries leave false and null.
		/// </summary>
		public override void Initialize (object[] param)
		{
			base.Initialize (param);

			if (param != null && 1 <= param.Length) {
				isSpecialEpisode = (bool)param [0];
			}
			if (param != null && 2 <= param.Length) {
				action = (Action)param [1];
			}

			// Each missing-data check closes the layer straight away, so no request is sent and
			// Init never runs.
			if (Zenletia.Support.SharedData.instance.episodeInfo == null) {
				Close ();
			} else {
				if (isSpecialEpisode) {
					if (Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode == null) {
						Close ();
					} else {
						Zenletia.Support.ApiRequest.EpisodeSpecial ().Call (Init, (apiErrorType) => {
							Close ();
						});
					}
				} else {
					if (Zenletia.Support.SharedData.instance.episodeInfo.normalEpisode == null) {
						Close ();
					} else {
						Zenletia.Support.ApiRequest.EpisodeNormal ().Call (Init, (apiErrorType) => {
							Close ();
						});
					}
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
			// This is the same object as the level label found above, so hiding it also hides the
			// stage number.
			this.normalEpisodeText_1 = base.transform.Find ("background/paper/content/left/bg/stage/level").gameObject;
			this.normalEpisodeText_2 = base.transform.Find ("background/paper/content/left/bg/stage/text_bottom").gameObject;
			this.normalSpecialEpisodeText = base.transform.Find ("background/paper/content/left/bg/stage/text_for_special_episode").gameObject;
		}

		public void Close()
		{
			SceneManager.instance.HideLayer (action);
		}

		private void Init(Zenletia.Model.Result result)
		{
			// Runs only as the success callback, so on an API error the layer closes without being
			// shown.
			Show (null, null);

			// Special-only pieces take the flag and normal-only pieces take its negation.
			this.specialEpisodeTitleImage.SetActive (isSpecialEpisode);
			this.normalEpisodeTitleImage.SetActive (!isSpecialEpisode);
			this.decoTitle.SetActive (isSpecialEpisode);
			this.normalEpisodeText_1.SetActive (!isSpecialEpisode);
			this.normalEpisodeText_2.SetActive (!isSpecialEpisode);
			this.normalSpecialEpisodeText.SetActive (isSpecialEpisode);

			this.spriteTitle.spriteName = (isSpecialEpisode) ? "episode_titlebg_special" : "episode_titlebg";
			this.spriteContent.spriteName = (isSpecialEpisode) ? "episode_popup_bg3_special" : "episode_popup_bg3";

			Texture petTexture = null;
			Zenletia.Model.RewardGoods rewardGoods = null;
			if (isSpecialEpisode) {
				// Pet and reward come from the episode held in SharedData before UpdateEpisodeInfo
				// overwrites it with the result below.
				Zenletia.Model.Pet petInfo = PetInspector.instance.GetPetInfo (Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode.petId, true);
				petTexture = PetInspector.instance.GetTextureLarge (petInfo.petString);
				rewardGoods = Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode.rewardGoods;
			} else {
				Zenletia.Model.Pet petInfo = PetInspector.instance.GetPetInfo (Zenletia.Support.SharedData.instance.episodeInfo.normalEpisode.petId, true);
				petTexture = PetInspector.instance.GetTextureLarge (petInfo.petString);
				rewardGoods = Zenletia.Support.SharedData.instance.episodeInfo.normalEpisode.rewardGoods;
				// Only the normal episode shows a stage number.
				this.level.text = Zenletia.Support.SharedData.instance.episodeInfo.normalEpisode.endStageNum.ToString ();
			}
			this.pet.mainTexture = petTexture;
			this.pet.MakePixelPerfect ();

			UpdateRewardInfo (rewardGoods);

			// Must come before InitText, which reads the episode fields that this call replaces.
			UpdateEpisodeInfo (isSpecialEpisode, result);

			InitText ();
		}

		/// <summary>
		/// Copies only the fields for the chosen kind from result into
		/// SharedData.instance.episodeInfo and leaves the other kind's fields untouched. It assumes
		/// episodeInfo is not null.
		/// </summary>
		internal static void UpdateEpisodeInfo(bool isSpecialEpisode, Zenletia.Model.Result result)
		{
			if (isSpecialEpisode) {
				Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode = result.specialEpisode;
				Zenletia.Support.SharedData.instance.episodeInfo.isSpecialEpisodeComplete = result.isSpecialEpisodeComplete;
				Zenletia.Support.SharedData.instance.episodeInfo.isSpecialEpisodeReward = result.isSpecialEpisodeReward;
			} else {
				Zenletia.Support.SharedData.instance.episodeInfo.normalEpisode = result.normalEpisode;
				Zenletia.Support.SharedData.instance.episodeInfo.isEpisodeComplete = result.isEpisodeComplete;
				Zenletia.Support.SharedData.instance.episodeInfo.nextNormalEpisodeStage = result.nextNormalEpisodeStage;
			}
		}

		/// <summary>
		/// Both reward views start hidden and at most one is switched on. A null reward leaves both
		/// hidden and the amount label unchanged.
		/// </summary>
		private void UpdateRewardInfo(Zenletia.Model.RewardGoods rewardGoods)
		{
			this.rewardSprite.gameObject.SetActive (false);
			this.rewardTexture.gameObject.SetActive (false);
			if (rewardGoods == null) {
				return;
			}

			// Precedence goes to a goods type other than NONE, then a pet id of 0 or more, then a
			// costume id other than "ct_0". For example, goods NONE with petId 3 shows that pet's
			// medium texture.
			if (Zenletia.Model.GoodsType.NONE.Equals (rewardGoods.goodsType) == false) {
				this.rewardSprite.gameObject.SetActive (true);
				Zenletia.Support.ItemManager.SetItemIcon (rewardSprite, rewardGoods.goodsType);
			} else if (-1 < rewardGoods.petId) {
				this.rewardTexture.gameObject.SetActive (true);
				Zenletia.Model.Pet petInfo = PetInspector.instance.GetPetInfo (rewardGoods.petId);
				// If the pet lookup returns null, the texture view stays visible with whatever
				// texture it already had.
				if (petInfo != null) {
					this.rewardTexture.mainTexture = PetInspector.instance.GetTextureMedium (petInfo.petString);
					this.rewardTexture.MakePixelPerfect ();
				}
			} else if ("ct_0".Equals (rewardGoods.costumeId) == false) {
				this.rewardTexture.gameObject.SetActive (true);
				this.rewardTexture.mainTexture = CostumeInspector.instance.GetCostumeTexture (rewardGoods.costumeId);
				this.rewardTexture.MakePixelPerfect ();
			}

			// Set for every non-null reward, even when no branch above showed an icon.
			this.rewardAmount.text = string.Format ("x{0}", rewardGoods.amount);
		}

		private void InitText()
		{
			// Special episodes use the integer value of episodeSpecialType, and normal ones use
			// their num.
			int episodeNum = (isSpecialEpisode) ? (int)Zenletia.Support.SharedData.instance.episodeInfo.specialEpisode.episodeSpecialType : (int)Zenletia.Support.SharedData.instance.episodeInfo.normalEpisode.num;

			// The empty prefix makes a normal episode 5 yield "Text.Episode.Title.Num.5", while a
			// special one with type value 2 yields "Text.SpecialEpisode.Title.Num.2".
			string titleKey = string.Format ("Text.{0}Episode.Title.Num.{1}", ((isSpecialEpisode) ? "Special" : string.Empty), episodeNum);
			string wordBubbleKey = string.Format ("Text.{0}Episode.WordBubble.Normal.Num.{1}", ((isSpecialEpisode) ? "Special" : string.Empty), episodeNum);

			this.titleText.text = Zenletia.Support.ScriptLocalization.Get (titleKey);
			// Only the normal bubble text is a format string, and it is filled with endStageNum.
			this.wordBubbleText.text = (isSpecialEpisode) ? Zenletia.Support.ScriptLocalization.Get (wordBubbleKey) : string.Format (Zenletia.Support.ScriptLocalization.Get (wordBubbleKey), Zenletia.Support.SharedData.instance.episodeInfo.normalEpisode.endStageNum);
		}
	}
}
