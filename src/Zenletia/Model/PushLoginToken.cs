/*
 * Holds a URI and a token string.
 */
namespace Zenletia.Model
{
	public class PushLoginToken
	{
		public string uri;

		public string token;
	}
}
