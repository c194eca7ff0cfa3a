/*
 * One cell of the profile image grid. It shows a picture, a frame or an empty slot, along with
 * in-use, new and locked markers. The list layer calls a SetData overload, which stores the item
 * and redraws the cell; the picture for which IsLocalUserLineData is true takes its own path and
 * loads the user's photo. Clicking opens the info layer with the item and whether it can be
 * equipped. A finished equip is passed on through onProfileImageChanged with this cell.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class WorldMapProfileImageListEntity : MonoBehaviour
	{
		public delegate void EntityEvent( WorldMapProfileImageListEntity entity );

		//-----------------------------------------------------
		#region Custom properties..
		
		const string NormalBgName = "profile_bg_0";
		const string NewBgName = "profile_bg_1";
		const string UsingBgName = "profile_select_bg";

		// ui
		public GameObject normalRoot;
		public GameObject emptyRoot;
		public GameObject usingUi;
		public GameObject newMarkUi;
		public GameObject lockUi;
		public UISprite bgUi;
		public UISprite imageUi;
		public UITexture pictureUi;

		// data
		ProfilePicture pictureData;
		Frame frameData;
		bool canEquip;

		/// <summary>
		/// Position of this cell in the list layer's data, used to redraw the cell after an equip.
		/// </summary>
		public int DataIndex { get; private set; }

		public event EntityEvent onProfileImageChanged;

		#endregion Custom properties..
		//-----------------------------------------------------
		#region Custom methods..

		public void SetData( int dataIndex, ProfilePicture data, bool userOwn, bool isUsing, bool isNew )
		{
			pictureData = data;
			// Clearing the other field keeps Refresh and OnClicked from seeing a leftover item
			// when a cell is given new data.
			frameData = null;
			DataIndex = dataIndex;

			if( data != null && data.IsLocalUserLineData() )
			{
				RefreshLocalUserPicture( isUsing );
			}
			else
			{
				Refresh( userOwn, isUsing, isNew );
			}
		}

		public void SetData( int dataIndex, Frame data, bool userOwn, bool isUsing, bool isNew )
		{
			pictureData = null;
			frameData = data;
			DataIndex = dataIndex;

			Refresh( userOwn, isUsing, isNew );
		}

		#endregion Custom methods..
		//-----------------------------------------------------
		#region Internal methods..

		private void RefreshLocalUserPicture( bool isUsing )
		{
			emptyRoot.SetActive( false );
			normalRoot.SetActive( true );

			// This picture is always owned, so it can be equipped whenever it is not in use, and
			// it never shows the new or lock marker.
			canEquip = !isUsing;

			// image

			imageUi.gameObject.SetActive( false );
			pictureUi.gameObject.SetActive( true );
			ProfilePhotoManager.instance.LoadPhoto( Zenletia.Support.LocalInfo.instance.User.pictureUrl, pictureUi );

			// ui

			if( usingUi != null )
			{
				usingUi.SetActive( isUsing );
			}

			if( newMarkUi != null )
			{
				newMarkUi.SetActive( false );
			}

			if( lockUi != null )
			{
				lockUi.SetActive( false );
			}

			if( bgUi != null )
			{
				string bgName = isUsing? UsingBgName : NormalBgName;
				bgUi.spriteName = bgName;
			}
		}

		private void Refresh( bool userOwn, bool isUsing, bool isNew )
		{
			// A slot past the end of the data list arrives here with null and shows the empty
			// view.
			if( pictureData == null && frameData == null )
			{
				canEquip = false;

				emptyRoot.SetActive( true );
				normalRoot.SetActive( false );

				return;
			}

			emptyRoot.SetActive( false );
			normalRoot.SetActive( true );

			canEquip = userOwn && !isUsing;

			// image

			string spriteName = pictureData!=null? pictureData.GetSpriteName() : frameData.GetSpriteName();
			imageUi.spriteName = spriteName;
			imageUi.gameObject.SetActive( true );

			if( pictureUi != null )
			{
				pictureUi.gameObject.SetActive( false );
			}

			// ui

			if( usingUi != null )
			{
				usingUi.SetActive( isUsing );
			}

			if( newMarkUi != null )
			{
				newMarkUi.SetActive( isNew );
			}

			if( lockUi != null )
			{
				lockUi.SetActive( !userOwn );
			}

			if( bgUi != null )
			{
				// In-use wins over new: a cell that is both in use and new gets the selected
				// background.
				string bgName = NormalBgName;
				if( isUsing )
				{
					bgName = UsingBgName;
				}
				else if( isNew )
				{
					bgName = NewBgName;
				}

				bgUi.spriteName = bgName;
			}
		}

		#endregion Internal methods..
		//-----------------------------------------------------
		#region UI Event

		private void OnClicked()
		{
			// The null frame or picture is passed along so the info layer can tell which kind it
			// shows.
			WorldMapProfileImageInfoLayer imageInfoLayer = SceneManager.instance.ShowLayer( "WorldMapProfileImageInfoLayer", SceneManager.HidePrevLayerType.NONE, new object[] { pictureData, frameData, canEquip } ) as WorldMapProfileImageInfoLayer;
		    imageInfoLayer.onEquipDone += () =>
			{
				if( onProfileImageChanged != null ) onProfileImageChanged( this );
			};
		}

		#endregion UI Event
		//-----------------------------------------------------
	}
}
