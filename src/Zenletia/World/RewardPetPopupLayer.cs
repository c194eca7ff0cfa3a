/*
 * Shows the pet reward from an InviteReward in param[0]. It displays the pet's medium texture, a
 * message with the pet's localized name and the user's invite count, and a pointer placed beside
 * the note text; Ok and Close hide the layer.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class RewardPetPopupLayer : LayerManager {
		public UILabel petInfoMessage;
		public UITexture petIcon;
		public UILabel noteDesc;
		public UISprite msgPoint;

		InviteReward inviteReward;

		public RewardPetPopupLayer()
		{

		}

		void OnEnable()
		{
		}

		void OnDisable()
		{
		}

		public override void Initialize(params object[] param)
		{
			base.Initialize (param);
			inviteReward = (InviteReward)param[0];

			Pet info = PetInspector.instance.GetPetInfo(inviteReward.pet, true);
			petIcon.mainTexture = PetInspector.instance.GetTextureMedium(info.petString);
			// Resizes the texture widget to the pixel size of the loaded texture.
			petIcon.MakePixelPerfect();
			petInfoMessage.text = string.Format(ScriptLocalization.Get("Text.LineFriend.InviteEvent.Reward.Pet"), 
			                                    ScriptLocalization.Get("Text.Pet."+inviteReward.pet+".Name"),
			                                    SingletonGameobject<LocalInfo>.instance.User.inviteCount);
			Show( null, null );
			// Runs after Show and places the pointer half the note width plus 10 units to the
			// left, for example x -160 for a width of 300.
			msgPoint.transform.localPosition = new Vector3((noteDesc.width / 2) * -1 - 10, msgPoint.transform.localPosition.y, 0);
		}

		void Ok()
		{
			Close();
		}

		void Close()
		{
			SceneManager.instance.HideLayer( null );
		}
	}
}
