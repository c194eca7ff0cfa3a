/*
 * Describes one limited-time offer: a product with discount and bonus rates, a bought count
 * against a buy cap, a begin and end window with remaining seconds, and textures for display.
 */
namespace Zenletia.Model
{
    public class LimitedSale
    {
        public int limitedSaleType { get; set; }

        public Product product { get; set; }

        public int discountRate { get; set; }

        public int bonusRate { get; set; }

        public SpecialPackageReward specialPackageGoods;

        public int userBoughtCount;

        public int limitedBuyCount;

        public long begin;

        public long end;

        public long remainSeconds { get; set; }

        public bool popupRequired { get; set; }

        public bool petAllMax;

        public bool costumeAllMax;

        public string titleTextureName;

        public string textureName;
    }
}
