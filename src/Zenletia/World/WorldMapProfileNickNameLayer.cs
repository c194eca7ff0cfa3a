/*
 * Lets the local user edit their nickname, starting from the profile passed in by the profile
 * layer. OnOkClicked returns without a request when the text is empty or unchanged. It then checks
 * the text against an ASCII letters-and-digits pattern and asks for confirmation before
 * ChangeNickName sends it to the server. Leaving returns to WorldMapProfileLayer instead of just
 * hiding this layer.
 */
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using System.Collections;
using System.Text.RegularExpressions;
using Zenletia.Extensions;

namespace Zenletia.World
{
	public class WorldMapProfileNickNameLayer : LayerManager
	{
		public UIInput inputUi;

        GameFriendProfile gameFriendProfile;

		public override void Initialize( object[] param )
		{
			base.Initialize( param );
			// Expects the GameFriendProfile as param[0]; without it the layer logs a warning and
			// goes back to the profile layer.
			if( param.Length > 0 )
			{
                gameFriendProfile = (GameFriendProfile)param[0];                
			}
			else
			{
				TLog.LogWarning( new string[]{ "WorldMapProfileNickNameLayer> invalid parameter." } );
				CloseWindow();
				return;
			}

            string defaultValue = gameFriendProfile.displayNickName;
            inputUi.value = defaultValue;
            inputUi.defaultText = defaultValue;

            Show(null, null);
		}

		void CloseWindow()
		{
            // Reopens WorldMapProfileLayer without passing a user id.
            SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE);
		}

		void ChangeNickName(string newNickName)
		{
			var hash = new Hashtable();
			hash.Add("displayNickName", newNickName );

			ApiRequest.ChangeNickName( hash )
			.Call(
				result =>
				{
					CloseWindow();
				},
				null,				
				res =>
				{
					// A null response maps to int.MaxValue, which matches neither handled code.
					// The handler returns true after showing its own popup for a banned word or
					// bad length, and false for any other error.
					var apiErrType = (ApiErrorType)(res != null ? res.code : int.MaxValue);
					string errText = null;
					if( apiErrType == ApiErrorType.BANNED_WORD )
					{
						errText = "Text.Profile.ChangeNickName.BannedWrod";
					}
					else if( apiErrType == ApiErrorType.NICK_NAME_LENGTH_ERROR )
					{
						errText = "Text.Profile.ChangeNickName.InvalidNameLength";
					}
					if( !string.IsNullOrEmpty( errText ) )
					{
                        SceneManager.instance.ShowPopup( PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get( errText ), UIWidget.Pivot.Center );
						return true;
					}
					return false;
				}
			);
		}

		void OnOkClicked()
		{
			string newNickName = inputUi.value;
			
			if( string.IsNullOrEmpty( newNickName ) || gameFriendProfile.displayNickName == newNickName )
			{
				CloseWindow();
				return;
			}

			// Only ASCII letters and digits, at least one: "Player1" passes, while "Player_1" or a
			// name with a space fails.
			Regex regex = new Regex("^[a-zA-Z0-9]+$");
			if(regex.Match(newNickName).Success == true)
			{
				SceneManager.instance.ShowPopup
				(
					PopupLayer.PopupType.CONFIRM, 
					SceneManager.HidePrevLayerType.NONE, 
					ScriptLocalization.Get( "Text.Profile.ChangeNickName.Confirm" ), 
					UIWidget.Pivot.Center,
					()=> ChangeNickName( newNickName ),
					()=>{ } 
				);
			}
			else
			{
				SceneManager.instance.ShowPopup
				(
					PopupLayer.PopupType.GENERAL, 
					SceneManager.HidePrevLayerType.NONE, 
					"You cannot use this nickname", 
					UIWidget.Pivot.Center,
					()=>{ }
				);
			}

			return;
		}

		void OnCancelClicked()
		{
			CloseWindow();
		}
    }
}
