/*
 * Orders an event notice banner and names its title and content textures.
 */
namespace Zenletia.Model
{
    public class EventNoticeBanner
    {
        public int orderId { get; set; }
        public string titleTextureName { get; set; }
        public string contentTextureName { get; set; }
    }
}
