namespace Zenletia.Model
{
	/// <summary>
	/// A friend's progress in the stage (adventure) mode.
	/// </summary>
	public class AdventureModeProfile
	{
		public int star;
	}
}
