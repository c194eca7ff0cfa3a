/*
 * Holds a match key, a URI, a token and a key as strings.
 */
namespace Zenletia.Model
{
	public class MatchJoinToken
	{
		public string matchKey;

		public string uri;

		public string token;

		public string key;
	}
}
