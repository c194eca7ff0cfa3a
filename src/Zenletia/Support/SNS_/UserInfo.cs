/*
 * Holds a signed-in user's profile as SNSLine builds it from the login reply. Every value is set
 * by the constructor, and only statusMessage has a public setter, so only it can change later.
 */
namespace Zenletia.Support.SNS_
{
	public class UserInfo
	{
		public UserInfo(string mid, string displayName, string pictureUrl, string statusMessage, bool messageBlocked)
		{
			this.mid = mid;
			this.displayName = displayName;
			this.pictureUrl = pictureUrl;
			this.statusMessage = statusMessage;
			this.messageBlocked = messageBlocked;
		}

		public string mid
		{
			get;
			private set;
		}

		public string displayName
		{
			get;
			private set;
		}

		public string pictureUrl
		{
			get;
			private set;
		}

		public string statusMessage
		{
			get;
			set;
		}

		public bool messageBlocked
		{
			get;
			private set;
		}
	}
}
