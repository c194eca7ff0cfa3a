namespace Zenletia.Model
{
	/// <summary>
	/// Kind of a mailbox post.
	/// </summary>
	public enum PostType
	{
		ADMIN_SEND,
		GIFT,
		GIFT_REPLY,
		HEART,
		HEART_REQUEST,
		HEART_REQUEST_REPLY,
		HEART_REQUEST_REPLY_REWARD,
		KEY_REQUEST,
		INVITE_REWARD
	}
}
