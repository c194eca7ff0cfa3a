namespace Zenletia.Model
{
	/// <summary>
	/// A pet the user owns: its pet number, level and whether it is in the active slots.
	/// </summary>
	public class UserPet
	{
		public int pet;
		public int level;
		public bool active;
	}
}
