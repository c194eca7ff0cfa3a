/*
 * Item display strings (icon, name, nameWithNewLine) keyed by an int type.
 */
namespace Zenletia.Model
{
    public class ItemAssetInfo
    {
        public int type;
        public string icon;
        public string name;
        public string nameWithNewLine;
    }
}
