/*
 * Holds one post: its id, type, sender, title, content, send time, world number, icon type, reason
 * and remaining seconds, plus two attachment lists.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class Post
	{
		/// <summary>
		/// This is a public field, unlike the sender property; both hold a LineUser and are set
		/// separately.
		/// </summary>
		public LineUser lineFriend;

		public string postId
		{
			get;
			set;
		}

		public PostType postType
		{
			get;
			set;
		}

		public LineUser sender
		{
			get;
			set;
		}

		public string title
		{
			get;
			set;
		}

		public string content
		{
			get;
			set;
		}

		public long sendDtm
		{
			get;
			set;
		}

		public int worldNum
		{
			get;
			set;
		}

		public List<PostAttachment> postAttachments
		{
			get;
			set;
		}

		public List<PostAttachment> receivedAttachments
		{
			get;
			set;
		}

		public string postIconType
		{
			get;
			set;
		}

		public Reason reason
		{
			get;
			set;
		}

		public long remainSeconds
		{
			get;
			set;
		}
	}
}
