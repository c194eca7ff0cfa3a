/*
 * Shows the name, description and image of one profile picture or frame and lets the player equip
 * it. Initialize reads a picture, a frame and an equipable flag from its parameters, and a
 * non-null picture takes priority over the frame. The picture for which IsLocalUserLineData is
 * true is loaded from the local user's picture URL instead of a sprite. Equipping sends a change
 * request for the shown item. On success it hides the layer, raises the matching global change
 * event and fires onEquipDone.
 */
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class WorldMapProfileImageInfoLayer : LayerManager
	{
		public delegate void VoidEvent();

		//-----------------------------------------------------
		#region Custom properties..

		// ui
		public UILabel titleUi;
		public UILabel descUi;
		public UISprite imageUi;
		public UITexture pictureUi;
		public Zenletia.Common.Button equipBtnUi;

		// data
		ProfilePicture pictureData;
		Frame frameData;

		public event VoidEvent onEquipDone;

		#endregion Custom properties..
		//-----------------------------------------------------
		#region Override LayerManager..

		/// <summary>オーバーライド用：初期化時に呼ばれるメソッド</summary>
		/// <param name="param">オブジェクト配列型の可変長引数</param>
		public override void Initialize( object[] param )
		{
			// Note.
			// param[0] : profile picture data
			// param[1] : profile frame data
			// param[2] : equipable

			base.Initialize( param );

			// Exactly three entries are required; otherwise the layer is hidden and nothing is
			// read or shown.
			if( param.Length != 3 )
			{
				TLog.LogWarning( "WorldMapProfileImageInfoLayer> invalid parameter count." );
				CloseWindow();
				return;
			}

			pictureData = (ProfilePicture)param[0];
			frameData = param.Length > 1? (Frame)param[1] : null;

			if( pictureData != null )
			{
				titleUi.text = pictureData.GetName();
				descUi.text = pictureData.GetDesc();
			
				bool isLineImage = pictureData.IsLocalUserLineData();
				// Only one of the sprite and the texture is visible at a time.
				imageUi.gameObject.SetActive( !isLineImage );
				pictureUi.gameObject.SetActive( isLineImage );
				if( isLineImage )
				{
					ProfilePhotoManager.instance.LoadPhoto( Zenletia.Support.LocalInfo.instance.User.pictureUrl, pictureUi );
				}
				else
				{
					imageUi.spriteName = pictureData.GetSpriteName();
				}
			}
			else
			{
				titleUi.text = frameData.GetName();
				descUi.text = frameData.GetDesc();
				imageUi.spriteName = frameData.GetSpriteName();
			}

			// The flag only enables or disables the equip button; OnEquipClicked does not check it
			// again.
			bool equipable = (bool)param[2];
			equipBtnUi.SetButtonEnable( equipable );

			Show();
		}

		#endregion Override LayerManager..
		//-----------------------------------------------------

		#region Custom methods..

		private void CloseWindow()
		{
			SceneManager.instance.HideLayer();
		}

		#endregion Custom methods..
		//-----------------------------------------------------

		#region UI Event

		private void OnEquipClicked()
		{
			string id = pictureData!=null? pictureData.id : frameData.id;
			// The local-user picture is equipped by sending an empty id, and the global change
			// event receives that same empty id.
			if( pictureData!=null && pictureData.IsLocalUserLineData() )
			{
				id = string.Empty;
			}
			
			Hashtable parameter = new Hashtable();
			parameter.Add( "id", id );
			ApiRequest request = pictureData!=null? ApiRequest.ChangeProfilePicture( parameter ) : ApiRequest.ChangeProfileFrame( parameter );
			request.Call
			(
				( result ) =>
				{
					CloseWindow();

					if( pictureData != null )
					{
						GlobalEvent.SetProfilePictureChange( id );
					}
					else
					{
						GlobalEvent.SetProfileFrameChange( id );
					}

					if( onEquipDone != null ) onEquipDone();
				}
			);
		}

		private void OnCancelClicked()
		{
			CloseWindow();
		}

		#endregion UI Event
		//-----------------------------------------------------
	}
}
