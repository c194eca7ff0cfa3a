/*
 * Fills one ranking row from either a GrandPrixSingleRanking or a GrandPrixRanking, whichever Init
 * overload supplied it. Awake caches the child widgets, Init stores the entry and index, and
 * UpdateItem first hides every optional part and then shows the medal or rank text, portrait, name
 * and record. A negative index marks the player's duplicate row in the MyRanking slot, and that
 * row never shows the highlight frame.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.GrandPrix {
	public class GrandPrixRankingListItem : MonoBehaviour {
		// Object
		GameObject _myFrame;
		GameObject _rankGold;
		GameObject _rankSilver;
		GameObject _rankBronze;
		UILabel _rankOther;
		UITexture _profileImage;
		UISprite _profileDefault;
		UISprite _profilePhoto;
		GameObject _profileFrame;
		UILabel _name;
		UILabel _record;


		// Data
		int _index;
		/// <summary>
		/// The layer calls Init once per item, so only one of these is set; if both were set,
		/// UpdateItem would take the single entry.
		/// </summary>
		GrandPrixSingleRanking _grandPrixSingleRanking;
		GrandPrixRanking _grandPrixRanking;

		// Awake
		void Awake () {
			Transform t = this.transform;
			_myFrame = t.Find ("MyFrame").gameObject;
			_rankGold = t.Find ("Rank/Gold").gameObject;
			_rankSilver = t.Find ("Rank/Silver").gameObject;
			_rankBronze = t.Find ("Rank/Bronze").gameObject;
			_rankOther = t.Find ("Rank/Other").GetComponent<UILabel> ();
			_profileImage = t.Find ("Profile/Image").GetComponent<UITexture> ();
			_profileDefault = t.Find ("Profile/Default").GetComponent<UISprite> ();
			_profilePhoto = t.Find ("Profile/Photo").GetComponent<UISprite> ();
			_profileFrame = t.Find ("Profile/Frame").gameObject;
			_name = t.Find ("Name").GetComponent<UILabel> ();
			_record = t.Find ("Record").GetComponent<UILabel> ();
		}

		public void Init (int index, GrandPrixSingleRanking grandPrixSingleRanking) {
			_index = index;
			_grandPrixSingleRanking = grandPrixSingleRanking;

			UpdateItem ();
		}

		/// <summary>
		/// isWorldRanking defaults to true here but false in UpdateItem; it only changes how the
		/// display name is produced.
		/// </summary>
		public void Init (int index, GrandPrixRanking grandPrixRanking, bool isWorldRanking = true) {
			_index = index;
			_grandPrixRanking = grandPrixRanking;

			UpdateItem (isWorldRanking);
		}

		/// <summary>
		/// Hides all toggled parts first so each call starts from the same state; _profileImage
		/// itself is not part of that reset.
		/// </summary>
		void UpdateItem (bool isWorldRanking = false)
		{
			_myFrame.SetActive (false);
			_rankGold.SetActive (false);
			_rankSilver.SetActive (false);
			_rankBronze.SetActive (false);
			_rankOther.gameObject.SetActive (false);
			_profileDefault.gameObject.SetActive (false);
			_profilePhoto.gameObject.SetActive (false);
			_profileFrame.SetActive (false);


			if (_grandPrixSingleRanking != null) {
				// Rank
				if (_grandPrixSingleRanking.rank == 1) {
					_rankGold.SetActive (true);
				} else if (_grandPrixSingleRanking.rank == 2) {
					_rankSilver.SetActive (true);
				} else if (_grandPrixSingleRanking.rank == 3) {
					_rankBronze.SetActive (true);
				} else {
					// Ranks above 3 get a localized ordinal text, while zero or negative ranks
					// show the Unknown text.
					_rankOther.gameObject.SetActive (true);
					if (_grandPrixSingleRanking.rank > 0) {
						_rankOther.text = ZenleTiaUtils.GetRankSuffixLocalization (_grandPrixSingleRanking.rank);
					} else {
						_rankOther.text = ScriptLocalization.Get ("Text.GrandPrix.Unknown");
					}
				}


				// Profile
				if (_grandPrixSingleRanking.racerType == GrandPrixRacerType.USER) {
					// The user row shows the local player's active costume, or costume ct_0 when
					// none is active, scaled to 0.6.
					UserCostume costume = SingletonGameobject<LocalInfo>.instance.User.activeCostume;
					if (costume != null) {
						_profileImage.mainTexture = CostumeInspector.instance.GetCostumeTexture (costume.costumeId);
					} else {
						_profileImage.mainTexture = CostumeInspector.instance.GetCostumeTexture ("ct_0");
					}
					_profileImage.MakePixelPerfect ();
					_profileImage.transform.localScale = new Vector3 (0.6f, 0.6f, 1.0f);


					// Name
					_name.text = SingletonGameobject<LocalInfo>.instance.User.GetDisplayName ();


					// My
					if (_index >= 0) {
						_myFrame.SetActive (true);
					}
				} else {
					// Each of the three NPC types maps to a fixed pet texture and name; any other
					// racer type keeps the texture and name the row already had.
					if (_grandPrixSingleRanking.racerType == GrandPrixRacerType.NPC_A) {
						_profileImage.mainTexture = PetInspector.instance.GetTextureMedium ("ROBIN");
						_name.text = PetInspector.instance.GetName (201);
					} else if (_grandPrixSingleRanking.racerType == GrandPrixRacerType.NPC_B) {
						_profileImage.mainTexture = PetInspector.instance.GetTextureMedium ("LITTLE_BEAR");
						_name.text = PetInspector.instance.GetName (204);
					} else if (_grandPrixSingleRanking.racerType == GrandPrixRacerType.NPC_C) {
						_profileImage.mainTexture = PetInspector.instance.GetTextureMedium ("PINOCCHIO");
						_name.text = PetInspector.instance.GetName (194);
					}
					_profileImage.MakePixelPerfect ();
					_profileImage.transform.localScale = new Vector3 (0.7f, 0.7f, 1.0f);
				}

				// Record
				_record.text = _grandPrixSingleRanking.recordString;
			} else if (_grandPrixRanking != null) {
				// Entries of this kind always show the portrait frame.
				_profileFrame.SetActive (true);

				// Rank
				if (_grandPrixRanking.rank == 1) {
					_rankGold.SetActive (true);
				} else if (_grandPrixRanking.rank == 2) {
					_rankSilver.SetActive (true);
				} else if (_grandPrixRanking.rank == 3) {
					_rankBronze.SetActive (true);
				} else {
					_rankOther.gameObject.SetActive (true);
					if (_grandPrixRanking.rank > 0) {
						_rankOther.text = ZenleTiaUtils.GetRankSuffixLocalization (_grandPrixRanking.rank);
					} else {
						_rankOther.text = ScriptLocalization.Get ("Text.GrandPrix.Unknown");
					}
				}


				// Profile
				if (!string.IsNullOrEmpty (_grandPrixRanking.lineFriend.activeProfilePictureId)) {
					// プロフィール画像設定
					_profileImage.gameObject.SetActive (false);
					_profilePhoto.gameObject.SetActive (true);

					ProfilePicture.SetImage (_profilePhoto, _grandPrixRanking.lineFriend.activeProfilePictureId);
				} else {
					// Without a profile picture id, the photo at pictureUrl is loaded into the
					// texture with the default sprite's texture passed along. The size is then
					// forced to 61 by 61 after MakePixelPerfect, so the loaded texture's native
					// size does not carry over.
					ProfilePhotoManager.instance.LoadPhoto (_grandPrixRanking.lineFriend.pictureUrl, _profileImage, _profileDefault.mainTexture);
					_profileImage.MakePixelPerfect ();
					_profileImage.width = 61;
					_profileImage.height = 61;
					_profileImage.gameObject.SetActive (true);
					_profilePhoto.gameObject.SetActive (false);
				}


				// Name
				_name.text = _grandPrixRanking.lineFriend.GetDisplayName (isWorldRanking);

				// Record
				_record.text = _grandPrixRanking.recordString;

				// My
				if (_grandPrixRanking.mine && _index >= 0) {
					// Highlighted only when the server marks the entry as the player's and it sits
					// in the list rather than in the MyRanking slot.
					_myFrame.SetActive (true);
				}
			}
		}
	}
}
