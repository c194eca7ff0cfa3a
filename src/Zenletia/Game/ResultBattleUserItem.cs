/*
 * Fills one row of the battle result list from a user's match record and then animates its
 * numbers. Init stores the record, looks up the child widgets by path, and fills in the static
 * values: rank, pet, profile frame, score, exp, blocks or play time, level, trophy and costume.
 * The caller then triggers the animations through the public Show methods. ShowPetExp chains into
 * ShowTreasureExp and then ShowCostumeExp, one second apart, so the exp label counts up through
 * each bonus in turn. Every animation is skipped for a user who is still playing.
 */
using UnityEngine;

namespace Zenletia.Game
{
	public class ResultBattleUserItem : MonoBehaviour
	{
		private Zenletia.Model.UserMatchRecord userRecord;
		/// <summary>
		/// Taken from the record's ranking entry; SetCostume and the own-user sound checks read it.
		/// </summary>
		private Zenletia.Model.LineUser user;

		// ref object
		private UISprite frame;
		private UISprite rank;
		private UserProfileUI profileUi;
		private UISprite defaultProfileFrame;
		private UITexture pet;
		private UILabel petLevel;
		private UILabel score;
		private UILabel exp;
		private GameObject petBonus;
		private GameObject treasureBonus;
		private UILabel blocks;
		private UILabel level;
		private UISprite trophy;
		private GameObject effect;
		// costume
		private UITexture costumeIcon;
		private UILabel costumeLevel;
		private GameObject costumeBonus;

		// フラグ系
		private bool isPlayingUser;

		/// <summary>
		/// Must be called before any Show method, because the widget fields and isPlayingUser are
		/// only set here.
		/// </summary>
		public void Init(Zenletia.Model.UserMatchRecord record, int index, bool didFinishGame)
		{
			this.userRecord = record;
			this.user = record.userMatch.matchRanking.lineFriend;

			// The widget lookups must come first, since ShowUserItem writes into every one of
			// these fields.
			this.SetRefObject();
			this.ShowUserItem(didFinishGame);
		}

		/// <summary>
		/// Resolves each widget by its child path under this object; a renamed child in the prefab
		/// makes Find return null and the following GetComponent call throw.
		/// </summary>
		private void SetRefObject()
		{
			this.frame = this.transform.Find("Frame").GetComponent<UISprite>();
			this.rank = this.transform.Find("Rank").GetComponent<UISprite>();
			this.profileUi = this.gameObject.GetComponent<UserProfileUI>();
			this.defaultProfileFrame = this.transform.Find("Pic/DefaultFrame").GetComponent<UISprite>();
			this.pet = this.transform.Find("Pet/Pet").GetComponent<UITexture>();
			this.petLevel = this.transform.Find("Pet/Level").GetComponent<UILabel>();
			this.score = this.transform.Find("Score").GetComponent<UILabel>();
			this.exp = this.transform.Find("Exp/Text").GetComponent<UILabel>();
			this.petBonus = this.transform.Find("Exp/Pet").gameObject;
			this.treasureBonus = this.transform.Find("Exp/Treasure").gameObject;
			this.blocks = this.transform.Find("Blocks").GetComponent<UILabel>();
			this.level = this.transform.Find("Level/Text").GetComponent<UILabel>();
			this.trophy = this.transform.Find("Level/Trophy").GetComponent<UISprite>();
			this.effect = this.transform.Find("Effect").gameObject;
			// costume
			this.costumeIcon = this.transform.Find("Costume/Icon").GetComponent<UITexture>();
			this.costumeLevel = this.transform.Find("Costume/Level").GetComponent<UILabel>();
			this.costumeBonus = this.transform.Find("Exp/Costume").gameObject;
		}

		/// <summary>
		/// isPlayingUser can only become true in infinite block mode, for a user whose record is
		/// not playerOver while the game has not finished; such a row shows "-" and no rank.
		/// </summary>
		private void ShowUserItem(bool didFinishGame)
		{
			bool showRanking = true;
			this.isPlayingUser = false;

			if (Zenletia.Support.ZenleTiaUtils.IsInfiniteBlockMode ())
			{
				this.isPlayingUser = didFinishGame ? false : !this.userRecord.playerOver;
			}

			// 順位
			int ranking = this.userRecord.userMatch.matchRanking.ranking;
			if (this.isPlayingUser)
			{
				ranking = 0;
			}

			// A ranking of 0 hides the rank sprite, so a still-playing user shows no place.
			this.rank.gameObject.SetActive(ranking > 0);
			if (ranking > 0)
			{
				this.rank.spriteName = "vs_result_num_" + this.userRecord.userMatch.matchRanking.ranking;

				if (Zenletia.Support.ZenleTiaUtils.IsMyMid(this.user.mid))
				{
		    		this.rank.gameObject.GetComponent<TweenScale>().PlayForward ();
				}
			}

			// ペット
			var pet = PetInspector.instance.GetPetInfo(this.userRecord.userMatch.matchRanking.userPet.pet, true);
			// For the "dummy" pet only the level label is hidden; the pet texture is left as it
			// is.
			if (pet.petString == "dummy")
			{
				this.petLevel.gameObject.SetActive (false);
			}
			else
			{
				this.petLevel.text = "Lv." + this.userRecord.userMatch.matchRanking.userPet.level.ToString();
				this.pet.mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
			}

			// profile画像
			Zenletia.Model.LineUser lineUser = this.userRecord.userMatch.matchRanking.lineFriend;
			
			this.profileUi.Refresh(lineUser);
			
			// The default stroke is shown only when the user has no frame of their own, and it
			// uses a different sprite for the local user.
			if (this.defaultProfileFrame)
			{
				if (!lineUser.HasFrame())
				{
					if (Zenletia.Support.ZenleTiaUtils.IsMyMid(lineUser.mid))
					{
			    		this.defaultProfileFrame.spriteName = "vs_profile_stroke_2";
					}
					else
					{
			    		this.defaultProfileFrame.spriteName = "vs_profile_stroke_1";
					}

					this.defaultProfileFrame.gameObject.SetActive(true);
				}
				else
				{
					this.defaultProfileFrame.gameObject.SetActive(false);
				}
			}
			// バトルポイント
			this.score.text = (this.isPlayingUser) ? "-" : this.userRecord.userMatch.matchRanking.score.ToString();

			// 取得経験値
			this.exp.text = (this.isPlayingUser) ? "-" : this.userRecord.gainExp.ToString();

			// 消去ブロック数
			if (Zenletia.Support.ZenleTiaUtils.IsInfiniteBlockMode())
			{
				// showRanking is always true here, so this reads as: still playing, or the game
				// finished and this user is not playerOver; such a user shows the survive text
				// instead of a play time.
				bool isSurvive = (this.isPlayingUser || (didFinishGame && this.userRecord.playerOver != showRanking));
				string playTime = null;
				
				if (isSurvive)
				{
					playTime = Zenletia.Support.ScriptLocalization.Get("Text.Battle.Result.Survive");
				}
				else
				{
					playTime = this.userRecord.playTime.ToString();
				}

				this.blocks.text = playTime;
			}
			else
			{
				this.blocks.text = this.userRecord.remainBlocks.ToString();
			}
						
			// Lv
			this.level.text = "Lv." + this.userRecord.userMatch.level.ToString();
			
			// silver, gold, jia
			this.trophy.spriteName = "vs_lv_" + string.Format("{0:D2}", this.userRecord.userMatch.matchGrade) + "_s";

			this.SetCostume();
		}

		private void SetCostume()
		{
			string costumeId = CostumeInspector.instance.GetCostumeId(user.costume.costumeId);

			CostumeInspector.instance.AttachCostumeTextureById(this.costumeIcon, costumeId);

			// A default costume shows no level label.
			if (CostumeInspector.instance.IsDefaultCosumeById (costumeId))
			{
				this.costumeLevel.gameObject.SetActive(false);
			}
			else
			{
				this.costumeLevel.text = "Lv."+user.costume.level;
			}
		}

		/// <summary>
		/// Counts the label from "from" up to "to" in ticks of 0.05 seconds, writing whole numbers
		/// with group separators; for example, from 0 to 1000 in 1 second gives 20 ticks of 50. If
		/// "from" is already at or above "to", the loop writes "to" at once and ends.
		/// </summary>
		private System.Collections.IEnumerator RollingNumber(int from, int to, float playTime, UILabel label, bool isPlaySound)
		{
			float num = (float)from;
			float diff = (float)to - from;
			float step = diff / (playTime/0.05f);

			while(true)
			{
				// The final value is written exactly, so float rounding in step never leaves the
				// label short.
				if ((int)num >= to)
				{
					label.text = to.ToString("n0");
					break;
				}
				
				label.text = ((int)num).ToString("n0");
				
				num += step;

				yield return new WaitForSeconds(0.05f);

				// The tick sound plays after each wait, so one tick plays per counted step.
				if (isPlaySound) {
					SoundManager.instance.PlaySound ("se_number", false);
				}
			}
		}

		public void ShowBattlePoint()
		{
			if (this.isPlayingUser)
				return;

			StartCoroutine(this.ShowBattlePointCoroutine());
		}

		private System.Collections.IEnumerator ShowBattlePointCoroutine()
		{
			bool isPlaySound = false;
			if (Zenletia.Support.ZenleTiaUtils.IsMyMid(this.user.mid))
			{
				isPlaySound = true;
			}
			// Waits until the count-up ends before showing the effect and playing the star sound.
			yield return StartCoroutine(this.RollingNumber(0, this.userRecord.userMatch.matchRanking.score, 1f, this.score, isPlaySound));

			effect.SetActive (true);
			if (Zenletia.Support.ZenleTiaUtils.IsMyMid(this.user.mid))
			{
				SoundManager.instance.PlaySound ("se_result_star", false);
		    }
		}

		public void ShowExp ()
		{
			if (this.isPlayingUser)
				return;

			StartCoroutine(RollingNumber(0, this.userRecord.gainExp, 1f, this.exp, false));
		}

		/// <summary>
		/// Starts the bonus chain: each bonus counts up from the total of the parts before it, and
		/// a one-second Invoke starts the next bonus even when this one is zero; for example, exp
		/// 100, pet 20 and treasure 30 roll 100→120 and then 120→150.
		/// </summary>
		public void ShowPetExp ()
		{
			if (this.isPlayingUser)
				return;

			if (this.userRecord.gainPetBonusExp > 0)
			{
				bool isPlaySound = false;
				if (Zenletia.Support.ZenleTiaUtils.IsMyMid(this.user.mid))
					isPlaySound = true;

				petBonus.SetActive (true);

				// EventDelegate.Set replaces any earlier onFinished handlers, so the count-up and
				// the second tween start only once the first scale tween ends.
				EventDelegate.Set ((Zenletia.Support.ZenleTiaUtils.GetTweenFromGroup (petBonus, 0) as TweenScale).onFinished, 
					() => 
					{
						(Zenletia.Support.ZenleTiaUtils.GetTweenFromGroup (petBonus, 1) as TweenScale).PlayForward ();
						StartCoroutine (RollingNumber (this.userRecord.gainExp, this.userRecord.gainExp + this.userRecord.gainPetBonusExp, 1f, this.exp, isPlaySound));
						this.petBonus.transform.Find("Effect").gameObject.SetActive(true);
					}
				);
			}

			// Invoke names the method by string, so renaming ShowTreasureExp silently breaks the
			// chain.
			Invoke("ShowTreasureExp", 1f);
		}

		public void ShowTreasureExp ()
		{
			if (this.isPlayingUser)
				return;

			if (this.userRecord.gainTreasureBonusExp > 0)
			{
				// Hides the pet badge so that only the current bonus badge is visible.
				petBonus.SetActive (false);
				bool isPlaySound = false;
				if (Zenletia.Support.ZenleTiaUtils.IsMyMid(this.user.mid))
					isPlaySound = true;

				treasureBonus.SetActive (true);

				EventDelegate.Set ((Zenletia.Support.ZenleTiaUtils.GetTweenFromGroup (treasureBonus, 0) as TweenScale).onFinished, 
					() => 
					{
						(Zenletia.Support.ZenleTiaUtils.GetTweenFromGroup (treasureBonus, 1) as TweenScale).PlayForward ();
						StartCoroutine (RollingNumber (this.userRecord.gainExp + this.userRecord.gainPetBonusExp, this.userRecord.gainExp + this.userRecord.gainPetBonusExp + this.userRecord.gainTreasureBonusExp, 1f, this.exp, isPlaySound));
						this.treasureBonus.transform.Find("Effect").gameObject.SetActive(true);
					}
				);
			}

			Invoke("ShowCostumeExp", 1f);
		}

		public void ShowCostumeExp ()
		{
			if (this.isPlayingUser)
				return;

			if (this.userRecord.gainCostumeBonusExp > 0)
			{
				// Both earlier badges are hidden before the costume badge appears; this is the
				// last link, so it schedules nothing further.
				petBonus.SetActive (false);
				treasureBonus.SetActive (false);

				bool isPlaySound = false;
				if (Zenletia.Support.ZenleTiaUtils.IsMyMid(this.user.mid))
					isPlaySound = true;

				costumeBonus.SetActive (true);

				EventDelegate.Set((Zenletia.Support.ZenleTiaUtils.GetTweenFromGroup(costumeBonus, 0) as TweenScale).onFinished, 
					() => 
					{
						(Zenletia.Support.ZenleTiaUtils.GetTweenFromGroup(costumeBonus, 1) as TweenScale).PlayForward ();
						StartCoroutine (RollingNumber (this.userRecord.gainExp + this.userRecord.gainPetBonusExp + this.userRecord.gainTreasureBonusExp, this.userRecord.gainExp + this.userRecord.gainPetBonusExp + this.userRecord.gainTreasureBonusExp + this.userRecord.gainCostumeBonusExp, 1f, this.exp, isPlaySound));
						this.costumeBonus.transform.Find("Effect").gameObject.SetActive (true);
					}
				);
			}
		}

		/// <summary>
		/// Looks up the scene's "Camera" object on each call and returns screen-space coordinates
		/// of the exp label.
		/// </summary>
		public Vector3 GetExpPosition()
		{
			var cam = SceneManager.instance.FindGameObject("Camera").GetComponent<Camera>();
			// The exp label's world position is projected to the screen.
			return cam.WorldToScreenPoint(this.exp.transform.position);
		}
	}
}
