namespace Zenletia.Model
{
	/// <summary>
	/// Way a pet can be obtained.
	/// </summary>
	public enum PET_ACQUSITION
	{
	}
}
