using UnityEngine;

namespace Zenletia
{
    /// <summary>
    /// Greys a sprite out (disabled look) or gives it back its normal colour, keeping its alpha.
    /// </summary>
    public static class UISpriteExtension
    {
        private static readonly Color GRAY = new Color(0.4f, 0.4f, 0.4f);

        public static void GrayScale(this UISprite sprite, bool isGray)
        {
            if (sprite == null)
                return;
            Color c = isGray ? GRAY : Color.white;
            c.a = sprite.color.a;
            sprite.color = c;
        }
    }
}
