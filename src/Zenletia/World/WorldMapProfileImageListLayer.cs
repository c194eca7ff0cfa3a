/*
 * Lists every profile picture or frame in a grid and marks which ones the user owns, uses or has
 * newly received. Initialize picks the kind from its first parameter, requests the catalogue and
 * the user's holdings, sorts the catalogue by order and then builds the grid. ShowWindow fills the
 * reference cell and clones it for the remaining slots, while SetEntityData works out each cell's
 * flags. When a cell reports a finished equip, OnImageChanged redraws the old and new active cells
 * and raises onRefreshData.
 */
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class WorldMapProfileImageListLayer : LayerManager
	{
		public delegate void VoidEvent();
		public enum ImageType
		{
			PictureImage,
			FrameImage
		}

		//-----------------------------------------------------
		#region Custom properties..

		const int ColumnCount = 3;

		// ui
		public UILabel titleUi;
		public UIScrollView scrollUi;
		public UIGrid gridUi;
		public WorldMapProfileImageListEntity referenceUi;

		// data
		List<WorldMapProfileImageListEntity> uis;
		/// <summary>
		/// Cell last found showing the item in use, so a later equip can redraw it as not in use.
		/// </summary>
		WorldMapProfileImageListEntity activeEntityUi;
		List<ProfilePicture> pictureList;
		List<Frame> frameList;
		UserProfileMeta userPforileData;

		public event VoidEvent onRefreshData;

		#endregion Custom properties..
		//-----------------------------------------------------
		#region Override LayerManager..

		/// <summary>オーバーライド用：初期化時に呼ばれるメソッド</summary>
		/// <param name="param">オブジェクト配列型の可変長引数</param>
		public override void Initialize( object[] param )
		{
			base.Initialize( param );

			ImageType imageType = ImageType.PictureImage;
			// With no parameter the layer lists pictures.
			if( param != null && param.Length > 0 )
			{
				imageType = (ImageType)param[0];
			}

			string titleKey = imageType==ImageType.FrameImage? "Text.Profile.ProfileFrame.Title" : "Text.Profile.ProfilePicture.Title";
			titleUi.text = ScriptLocalization.Get( titleKey );

			userPforileData = new UserProfileMeta();
			
			ApiRequest request = imageType==ImageType.FrameImage? ApiRequest.ProfileFrameMeta() : ApiRequest.ProfilePictureMeta();
			request.Call
			(
				( result ) =>
				{
					if( result.profilePictureMeta != null )
					{
						pictureList = new List<ProfilePicture>();
						// The local-user picture is added before the server entries; the sort
						// below then places it by its order value.
						pictureList.Add( ProfilePicture.LocalUserLineData() );
						pictureList.AddRange( result.profilePictureMeta );
					}
					frameList = result.frameMeta;

					// Either list may be null here; the finders then return null, so every item
					// counts as not owned.
					userPforileData.SetData( result.userProfilePictureMeta, result.userFrameMeta );

					if( pictureList != null )
					{
						pictureList.Sort( delegate( ProfilePicture l, ProfilePicture r )
						{
							return l.order.CompareTo( r.order );
						} );
					}

					if( frameList != null )
					{
						frameList.Sort( delegate( Frame l, Frame r )
						{
							return l.order.CompareTo( r.order );
						} );
					}

					ShowWindow();
				},
				( code ) =>
				{
					// On a failed request the grid is never built, and the profile layer is shown
					// in its place.
					CloseWindow();
				}
			);
		}

		#endregion Override LayerManager..
		//-----------------------------------------------------

		#region Custom methods..

		private void ShowWindow()
		{
			int profileImageCount = 0;
			if( pictureList != null ) 
			{
				profileImageCount = pictureList.Count;
			}
			else if( frameList != null ) 
			{
				profileImageCount = frameList.Count;
			}
			// Rounds up to whole rows of three and adds a full empty row when the count already
			// fits: 7 items give 7 + (3 - 1) = 9 cells, 6 give 6 + (3 - 0) = 9, and 0 give 3.
			int uiCount = (profileImageCount + ( ColumnCount - profileImageCount % ColumnCount ));
			uis = new List<WorldMapProfileImageListEntity>();

			// The reference cell becomes cell 0 and is also the template for the clones below.
			uis.Add( referenceUi );
			referenceUi.gameObject.SetActive( true );
			SetEntityData( referenceUi, 0 );
			referenceUi.onProfileImageChanged += OnImageChanged;

			for( int i = 1; i < uiCount; i++ )
			{
				// Clones are parented to the grid with their local transform kept, then laid out
				// by Reposition.
				WorldMapProfileImageListEntity ui = Instantiate( referenceUi, gridUi.transform, false );
				ui.gameObject.SetActive( true );
				ui.onProfileImageChanged += OnImageChanged;

				SetEntityData( ui, i );
				uis.Add( ui );
			}
			gridUi.Reposition();

			Show();
		}

		private void SetEntityData( WorldMapProfileImageListEntity entity, int dataIndex )
		{
			User localUser = Zenletia.Support.LocalInfo.instance.User;

			bool userOwn = false;
			bool using_profile = false;
			bool newImage = false;

			if( pictureList != null )
			{
				// Indices past the end of the list give null, which the entity shows as an empty
				// slot.
				ProfilePicture data = dataIndex < pictureList.Count? pictureList[ dataIndex ] : null;
				if( data != null )
				{
					UserProfilePicture userImage = null;

					if( data.IsLocalUserLineData() )
					{
						// The local-user picture is in use when the user has no other active
						// picture, and it is always owned.
						using_profile = !localUser.HasActiveProfilePicture;
						userOwn = true;
					}
					else
					{
						userImage = userPforileData.FindUserProfilePicture( data.id );
						userOwn = userImage != null;
						using_profile = localUser.IsActiveProfilePicture( data.id );

						if( userOwn )
						{
							newImage = userImage.newProfilePicture;
						}
					}
					
					if( using_profile )
					{
						activeEntityUi = entity;
					}
				}

				entity.SetData( dataIndex, data, userOwn, using_profile, newImage );
			}
			else // frame
			{
				Frame data = dataIndex < frameList.Count? frameList[ dataIndex ] : null;
				if( data != null )
				{
					UserFrame userImage = userPforileData.FindUserProfileFrame( data.id );
					userOwn = userImage != null;
					using_profile = localUser.IsActiveProfileFrame( data.id );
					if( userOwn )
					{
						newImage = userImage.newFrame;
					}

					if( using_profile )
					{
						activeEntityUi = entity;
					}
				}

				entity.SetData( dataIndex, data, userOwn, using_profile, newImage );
			}
		}

		#endregion Custom methods..
		//-----------------------------------------------------
		#region EntityEvent

		private void OnImageChanged( WorldMapProfileImageListEntity entity )
		{
			// Equipping the already active item again changes nothing and does not raise
			// onRefreshData.
			if( activeEntityUi != entity )
			{
				if( activeEntityUi )
				{
					// SetEntityData re-reads the user's active picture or frame, so both cells
					// show the current in-use state.
					SetEntityData( activeEntityUi, activeEntityUi.DataIndex );
				}

				if( entity )
				{
					SetEntityData( entity, entity.DataIndex );
				}

				// Set explicitly because SetEntityData above assigns it only for a cell it finds
				// in use.
				activeEntityUi = entity;

				if( onRefreshData != null ) onRefreshData();		// プロフィールアイコンを設定し直して、2P2Pプロフィールボタンで判定を取るために
			}
		}

		#endregion EntityEvent
		//-----------------------------------------------------
		#region Internal methods..

		private void CloseWindow()
		{
			SceneManager.instance.ShowLayer( "WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE );
		}

		#endregion Internal methods..
		//-----------------------------------------------------
		#region UI Event

		private void OnCancelClicked()
		{
			CloseWindow();
		}

		#endregion UI Event
		//-----------------------------------------------------

		private class UserProfileMeta
		{
			List<UserProfilePicture> userPicture;	// 自分の所持画像
			List<UserFrame> userFrame;

			public UserProfileMeta()
			{
			}

			public void SetData( List<UserProfilePicture> picture, List<UserFrame> frame )
			{
				userPicture = picture;
				userFrame = frame;
			}

			/// <summary>
			/// Looks up the user's owned entry by id; returns null when the list was never set or
			/// holds no match.
			/// </summary>
			public UserProfilePicture FindUserProfilePicture( string id )
			{
				if( userPicture != null )
				{
					return userPicture.Find( ( p ) => { return p.profilePictureId == id; } );
				}

				return null;
			}

			public UserFrame FindUserProfileFrame( string id )
			{
				if( userFrame != null )
				{
					return userFrame.Find( ( p ) => { return p.frameId == id; } );
				}

				return null;
			}
		}
	}
}
