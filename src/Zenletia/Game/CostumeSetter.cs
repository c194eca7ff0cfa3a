/*
 * On Awake, points this sprite at the atlas of the player's active costume and rewrites the sprite
 * name's prefix; with id 12, base/face becomes 12/face. The sprite name must contain a slash.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Game
{
    public class CostumeSetter : MonoBehaviour
    {
		private void Awake()
		{
			SetCostumeImage();
		}
		
		private void SetCostumeImage()
		{
			UISprite sprite = gameObject.GetComponent<UISprite>();
			
			if(null != sprite)
			{
				string id = CostumeInspector.instance.GetMyActiveCostumeId();
				sprite.atlas = CostumeInspector.instance.GetCostumeAtlas(id);
				
				var splitedSpriteName = sprite.spriteName.Split('/');
				sprite.spriteName = id + "/" + splitedSpriteName[1];
				
				sprite.MakePixelPerfect();
			}
		}
    }
}
