/*
 * Pairs a friend's profile with the reward goods for a comeback request.
 */
namespace Zenletia.Model
{
    public class ComebackRequest
    {
        public Zenletia.Model.LineFriend friendProfile { get; set; }
        public Goods reward { get; set; }
    }
}
