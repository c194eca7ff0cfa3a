/*
 * Holds a frame id and a new flag. Every text and sprite lookup goes through Frame's static
 * helpers, so an invalid id gives empty strings.
 */
namespace Zenletia.Model
{
	public class UserFrame
	{
		public string frameId;

		public bool newFrame;

		public string GetName()
		{
			return Frame.GetFrameName(frameId);
		}

		public string GetDesc()
		{
			return Frame.GetFrameDesc(frameId);
		}

		public string GetSpriteName()
		{
			return Frame.GetFrameSpriteName(frameId);
		}
	}
}
