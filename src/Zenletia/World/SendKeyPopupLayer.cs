/*
 * Shows a notice that a heart or key was sent to or received from a named user. Initialize reads
 * the user name from param[0] and a PostType from param[1], then finds the message label and both
 * icons. It picks the text and the visible icon from the post type before Show displays the layer.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class SendKeyPopupLayer : LayerManager {
		System.Action actionOk;
		System.Action actionCancel;

		string m_strUser;
		UILabel m_uiContents; 
		public SendKeyPopupLayer()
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

			m_strUser = (string)param[0];
			PostType _postType = (PostType)param[1];

			// Children are looked up by fixed names on each Initialize.
			m_uiContents = gameObject.transform.Find("Msg_txt01").GetComponent<UILabel>();
			GameObject heart = gameObject.transform.Find("icon_heart").gameObject;
			GameObject key = gameObject.transform.Find("icon_key").gameObject;

			// Stays as the message for GIFT, INVITE_REWARD and any unlisted post type, and those
			// types leave both icons in their prefab state.
			string message = "None Type";
			if(_postType == PostType.HEART_REQUEST) 
			{
				// The NGUI color tag tints only the name, and [-] ends the tint.
				message = string.Format("Sent a heart to\n[512500]{0}[-]", m_strUser);
				heart.SetActive(true);
				key.SetActive(false);
			}
			else if(_postType == PostType.HEART) 
			{
				message = string.Format("Received heart from\n[512500]{0}[-]", m_strUser);
				heart.SetActive(true);
				key.SetActive(false);
			}
			else if(_postType == PostType.KEY_REQUEST) 
			{
				message = string.Format("Sent a key to\n[512500]{0}[-]", m_strUser);
				heart.SetActive(false);
				key.SetActive(true);
			}
			else if(_postType == PostType.GIFT)
			{

			}
			else if(_postType == PostType.HEART_REQUEST_REPLY) 
			{
				message = string.Format("Received heart from\n[512500]{0}[-]", m_strUser);
				heart.SetActive(true);
				key.SetActive(false);
			}
			else if(_postType == PostType.HEART_REQUEST_REPLY_REWARD) 
			{
				message = string.Format("You've got heart too, by sending heart to [512500]{0}[-].\n(Check the message box)", m_strUser);
				heart.SetActive(true);
				key.SetActive(false);
			}
			else if(_postType == PostType.INVITE_REWARD)
			{
				
			}

			m_uiContents.text = message;

			Show( null, null );
		}

		void Ok()
		{
			Close();
		}

		void Cancel()
		{
			// With a cancel callback set, it runs and the layer is not hidden here; without one,
			// Close hides the layer.
			if(actionCancel != null)
				actionCancel();
			else
				Close();
		}

		void Close()
		{
			SceneManager.instance.HideLayer( null );
		}
	}
}
