/*
 * Turns a frame id into localized name and description text and into a sprite name, and puts that
 * sprite on a UISprite. Each helper first checks the id with IsValidId and returns an empty string
 * when the check fails. UserFrame calls these same static helpers.
 */
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Model
{
	public class Frame
	{
		public int order;

		public string id;

		public int[] acquisitionList;

		public string GetName()
		{
			return GetFrameName(id);
		}

		public string GetDesc()
		{
			return GetFrameDesc(id);
		}

		public string GetSpriteName()
		{
			return GetFrameSpriteName(id);
		}

		/// <summary>
		/// Null, empty, and the literal strings "null" and "NONE" all count as no frame.
		/// </summary>
		public static bool IsValidId(string frameId)
		{
			return !string.IsNullOrEmpty(frameId) && frameId != "null" && frameId != "NONE";
		}

		public static string GetFrameName(string frameId)
		{
			return IsValidId(frameId) ? ScriptLocalization.Get(string.Format("Text.Profile.Frame.{0}.Name", frameId)) : string.Empty;
		}

		public static string GetFrameDesc(string frameId)
		{
			return IsValidId(frameId) ? ScriptLocalization.Get(string.Format("Text.Profile.Frame.{0}.Desc", frameId)) : string.Empty;
		}

		/// <summary>
		/// For id "a1" this returns "picture_frame_a1".
		/// </summary>
		public static string GetFrameSpriteName(string frameId)
		{
			return IsValidId(frameId) ? string.Format("picture_frame_{0}", frameId) : string.Empty;
		}

		public static void SetImage(UISprite ui, string profileId, bool pixelPerfect = false)
		{
			if (ui != null)
			{
				// The atlas is swapped only when one is already set under another name. A null
				// atlas stays null, and a failed load keeps the old atlas.
				if (ui.atlas != null && ((Object)ui.atlas).name != "ProfileAtlas")
				{
					UIAtlas uIAtlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "ProfileAtlas", true);
					if (uIAtlas != null)
					{
						ui.atlas = uIAtlas;
					}
				}
				// An invalid id sets an empty sprite name.
				ui.spriteName = GetFrameSpriteName(profileId);
				// Sizing runs after the sprite name changes, so it fits the new sprite.
				if (pixelPerfect)
				{
					ui.MakePixelPerfect();
				}
			}
		}
	}
}
