/*
 * Shows the reward described by an InviteReward in param[0], laying out text and visuals by reward
 * type, and hides itself on close. Diamond rewards show a message with the user's invite count and
 * the amount. Pet rewards get a larger frame with a shifted icon, effect and button. Any other
 * type sets the icon from the reward type and shows a generic description.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class RewardItemPopupLayer : LayerManager {
		public GameObject itemIcon;
		public GameObject effect;
		public GameObject particleStar;
		public UILabel itemInfoMessage;
		public GameObject boxFrame;
		public GameObject button;

		InviteReward inviteReward;

		public RewardItemPopupLayer()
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

			if(inviteReward.rewardType == RewardType.DIAMOND)
			{
				// The placeholders are filled with the user's current inviteCount and the reward
				// amount.
				itemInfoMessage.text = string.Format(ScriptLocalization.Get("Text.LineFriend.InviteEvent.Reward.Product"), 
				                                     SingletonGameobject<LocalInfo>.instance.User.inviteCount,
				                                     inviteReward.amount);
			}
			else if(inviteReward.rewardType == RewardType.PET)
			{
				// For the pet layout, the icon, effect and star are moved and scaled, the frame
				// grows to 532 by 440 and the button moves to y -220; these offsets fit that box
				// size.
				itemIcon.transform.localPosition = new Vector3(0f, -71f, 0f);
				itemIcon.transform.localScale = new Vector3(0.6f,0.6f,1f);

				effect.transform.localPosition = new Vector3(0f, -46f, 0f);
				effect.transform.localScale = new Vector3(1.1f,1.1f,1f);

				particleStar.transform.localPosition = new Vector3(0f, -40f, 5f);

				boxFrame.GetComponent<UISprite>().width = 532;
				boxFrame.GetComponent<UISprite>().height = 440;
				button.transform.localPosition = new Vector3(0f, -220f, 0f);

				// The text is built from the pet's localized name, looked up with the key
				// Text.Pet.<pet>.Name, and from subAmount.
				itemInfoMessage.text = string.Format(ScriptLocalization.Get("Text.LineFriend.Invite.Reward.Diamond"), 
				                                     ScriptLocalization.Get("Text.Pet."+inviteReward.pet+".Name"),
				                                     inviteReward.subAmount);
			}
			else
			{
				ItemManager.SetItemIcon(transform.Find("Item_Icon_P/Item_Icon").GetComponent<UISprite>(), inviteReward.rewardType);
				itemInfoMessage.text = ScriptLocalization.Get("Text.LineFriend.Invite.Desc");
			}
			
			Show( null, null );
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
