using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Game
{
    /// <summary>
    /// The icon laid over an item block (hint, shuffle, hammer and their kinds); it sits in the
    /// special-blocks layer at the block's position.
    /// </summary>
    public class BlockItem : MonoBehaviour
    {
        public enum ItemType
        {
            NONE, HINT, SHUFFLE, HAMMER, BOMB, HINT_DESTINY, COLLABO_HINT,
            HINT_SPIN, SHUFFLE_SPIN, HAMMER_SPIN, EXCLAMATION_MARK, EXCLAMATION_MARK_SPIN
        }

        public UISprite image;
        public GameObject change;

        public void SetBlock(ItemType type, Vector3 pos, Block block)
        {
            transform.localPosition = pos;
            transform.localScale = block.transform.localScale;
            // A spin kind uses the sprite of its base kind. Every other kind, HINT and BOMB among
            // them, gets the default sprite.
            switch (type)
            {
                case ItemType.SHUFFLE:
                case ItemType.SHUFFLE_SPIN:
                    image.spriteName = "sblock_12";
                    break;
                case ItemType.HAMMER:
                case ItemType.HAMMER_SPIN:
                    image.spriteName = "sblock_13";
                    break;
                default:
                    image.spriteName = "sblock_11";
                    break;
            }
            // Run after spriteName is set, so the size matches the new sprite.
            image.MakePixelPerfect();
            gameObject.SetActive(true);
        }

        public void StartChangeEffect()
        {
            // The change effect shows only while the icon itself is shown.
            if (gameObject.activeSelf && change != null)
            {
                change.SetActive(true);
            }
        }

        /// <summary>Follows the enlarged copy of a pressed block, drawn above the board.</summary>
        public void Scale(GameObject go)
        {
            transform.localPosition = go.transform.localPosition;
            transform.localScale = go.GetComponent<Block>().image.transform.localScale;
            // Drawn above the board while the block is pressed; RestoreScale puts the depth back
            // to 10005.
            image.depth = 10020;
        }

        public void RestoreScale(GameObject go, Vector3 pos)
        {
            transform.localPosition = pos;
            transform.localScale = go.transform.localScale;
            image.depth = 10005;
        }

        public void SetGray(bool isGray)
        {
            image.GrayScale(isGray);
        }
    }
}
