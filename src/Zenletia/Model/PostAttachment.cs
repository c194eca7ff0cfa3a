/*
 * Holds an attachment's target id, int type, pet and amount.
 */
namespace Zenletia.Model
{
	public class PostAttachment
	{
		public string targetId;

		public int attachmentType
		{
			get;
			set;
		}

		public int pet
		{
			get;
			set;
		}

		public int amount
		{
			get;
			set;
		}
	}
}
