/*
 * Holds one notice: an order id, two texture names, a target URL, three separate date strings and
 * a list of notice types, so one notice can carry several types.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class Notice
	{
		public enum NoticeType
		{
			BANNER,
			FULL_SCREEN,
			COLLABO,
			PET
		}

		public int orderId;

		public string titleTextureName;

		public string contentTextureName;

		public string targetUrl;

		public string enDateTime;

		public string jaDateTime;

		public string twDateTime;

		public List<NoticeType> noticeTypes;
	}
}
