/*
 * Pairs a numbered pet slot with the product id that prices it.
 */
namespace Zenletia.Model
{
    public class ExplorePetSlotPrice
    {
        public int no;
        public string productId;
    }
}
