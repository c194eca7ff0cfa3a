/*
 * Turns a profile picture id into localized text and a sprite name and applies the sprite to a
 * UISprite. It follows the same rules as Frame but uses Photo text keys and a picture_photo_
 * prefix. One reserved id, made by LocalUserLineData, gets fixed text keys in GetName and GetDesc,
 * while GetSpriteName treats it like any other valid id.
 */
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Model
{
	public class ProfilePicture
	{
		public int order;

		public string id;

		public int[] acquisitionList;

		private const string LocalUserLineDataId = "_LOCAL_USER_LINE_PICTURE_";

		public const string AtlasName = "ProfileAtlas";

		/// <summary>
		/// Each call returns a new instance. IsLocalUserLineData compares ids, not references, so
		/// every such instance matches.
		/// </summary>
		public static ProfilePicture LocalUserLineData()
		{
			return new ProfilePicture
			{
				id = LocalUserLineDataId,
				order = -1
			};
		}

		public bool IsLocalUserLineData()
		{
			return id == LocalUserLineDataId;
		}

		public string GetName()
		{
			if (IsLocalUserLineData())
			{
				return ScriptLocalization.Get("Text.Profile.Photo.Line.Name");
			}
			return GetPictureName(id);
		}

		public string GetDesc()
		{
			if (IsLocalUserLineData())
			{
				return ScriptLocalization.Get("Text.Profile.Photo.Line.Desc");
			}
			return GetPictureDesc(id);
		}

		/// <summary>
		/// There is no special case here. The reserved id passes IsValidId, so it yields
		/// "picture_photo__LOCAL_USER_LINE_PICTURE_".
		/// </summary>
		public string GetSpriteName()
		{
			return GetPictureSpriteName(id);
		}

		/// <summary>
		/// Null, empty, "null" and "NONE" count as no picture, the same as in Frame.
		/// </summary>
		public static bool IsValidId(string pictureId)
		{
			return !string.IsNullOrEmpty(pictureId) && pictureId != "null" && pictureId != "NONE";
		}

		public static string GetPictureName(string pictureId)
		{
			return IsValidId(pictureId) ? ScriptLocalization.Get(string.Format("Text.Profile.Photo.{0}.Name", pictureId)) : string.Empty;
		}

		public static string GetPictureDesc(string pictureId)
		{
			return IsValidId(pictureId) ? ScriptLocalization.Get(string.Format("Text.Profile.Photo.{0}.Desc", pictureId)) : string.Empty;
		}

		public static string GetPictureSpriteName(string pictureId)
		{
			return IsValidId(pictureId) ? string.Format("picture_photo_{0}", pictureId) : string.Empty;
		}

		public static void SetImage(UISprite ui, string profileId, bool pixelPerfect = false)
		{
			if (ui != null)
			{
				// The atlas is replaced only when one is already set under another name. A null
				// atlas or a failed load leaves it unchanged.
				if (ui.atlas != null && ((Object)ui.atlas).name != "ProfileAtlas")
				{
					UIAtlas uIAtlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "ProfileAtlas", true);
					if (uIAtlas != null)
					{
						ui.atlas = uIAtlas;
					}
				}
				// An invalid id gives an empty sprite name, and sizing below then uses that
				// sprite.
				ui.spriteName = GetPictureSpriteName(profileId);
				if (pixelPerfect)
				{
					ui.MakePixelPerfect();
				}
			}
		}
	}
}
