/*
 * Holds a pair of double coordinates, x and y.
 */
namespace Zenletia.Model
{
	public class PandaMove
	{
		public double x
		{
			get;
			set;
		}

		public double y
		{
			get;
			set;
		}
	}
}
