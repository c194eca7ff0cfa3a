using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.GrandPrix {
	/// <summary>
	/// A racer on the gold, silver or bronze stand of the grand prix ranking. In the solo race the
	/// player stands in their costume (drawn in the ranking's root panel) and the NPCs as their
	/// pets; in the world and friends rankings a ranked user shows their profile picture.
	/// </summary>
	public class GrandPrixRankingTop3Item : MonoBehaviour {
		// Object
		GameObject _character;
		UITexture _profileImage;
		UISprite _profileDefault;
		UISprite _profilePhoto;
		UILabel _name;
		UILabel _record;

		/// <summary>
		/// The children are looked up again on every Init, so either overload may run first; a
		/// missing child throws.
		/// </summary>
		void GetRefObject () {
			Transform t = this.transform;
			_character = t.Find ("Character").gameObject;
			_profileImage = t.Find ("Profile/Image").GetComponent<UITexture> ();
			_profileDefault = t.Find ("Profile/Default").GetComponent<UISprite> ();
			_profilePhoto = t.Find ("Profile/Photo").GetComponent<UISprite> ();
			_name = t.Find ("Name").GetComponent<UILabel> ();
			_record = t.Find ("Record").GetComponent<UILabel> ();
		}

		public void Init (GrandPrixSingleRanking ranking, UIPanel rootPanel) {
			GetRefObject ();
			// The sprite photo is only for ranked users with a profile picture id, so the solo
			// race always hides it.
			_profilePhoto.gameObject.SetActive (false);

			if (ranking.racerType == GrandPrixRacerType.USER) {
				_profileImage.gameObject.SetActive (false);
				_character.SetActive (true);

				UserCostume costume = SingletonGameobject<LocalInfo>.instance.User.activeCostume;
				// With no active costume, the "ct_0" costume is drawn.
				string costumeId = costume != null ? costume.costumeId : "ct_0";
				GameObject go = CostumeInspector.instance.AttachCostumeSpine (costumeId, _character, rootPanel);
				if (go != null) {
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = new Vector3 (100, 100, 1);
				}

				_name.text = SingletonGameobject<LocalInfo>.instance.User.GetDisplayName ();
			} else {
				_character.SetActive (false);
				_profileImage.gameObject.SetActive (true);

				// A racer type other than the three NPCs leaves the picture and name as they were.
				if (ranking.racerType == GrandPrixRacerType.NPC_A) {
					_profileImage.mainTexture = PetInspector.instance.GetTextureMedium ("ROBIN");
					_name.text = PetInspector.instance.GetName (201);
				} else if (ranking.racerType == GrandPrixRacerType.NPC_B) {
					_profileImage.mainTexture = PetInspector.instance.GetTextureMedium ("LITTLE_BEAR");
					_name.text = PetInspector.instance.GetName (204);
				} else if (ranking.racerType == GrandPrixRacerType.NPC_C) {
					_profileImage.mainTexture = PetInspector.instance.GetTextureMedium ("PINOCCHIO");
					_name.text = PetInspector.instance.GetName (194);
				}
				// Sizes the widget to the texture just assigned.
				_profileImage.MakePixelPerfect ();
			}

			_record.text = ranking.recordString;
		}

		public void Init (GrandPrixRanking ranking) {
			GetRefObject ();
			_character.SetActive (false);

			// A chosen profile picture id takes precedence over the photo at pictureUrl, and only
			// one of the two widgets stays active.
			if (!string.IsNullOrEmpty (ranking.lineFriend.activeProfilePictureId)) {
				_profileImage.gameObject.SetActive (false);
				_profilePhoto.gameObject.SetActive (true);
				ProfilePicture.SetImage (_profilePhoto, ranking.lineFriend.activeProfilePictureId);
			} else {
				_profileImage.gameObject.SetActive (true);
				_profilePhoto.gameObject.SetActive (false);
				ProfilePhotoManager.instance.LoadPhoto (ranking.lineFriend.pictureUrl, _profileImage, _profileDefault.mainTexture);
			}

			_name.text = ranking.lineFriend.GetDisplayName (true);
			_record.text = ranking.recordString;
		}
	}
}
