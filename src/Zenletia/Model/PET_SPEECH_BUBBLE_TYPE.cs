namespace Zenletia.Model
{
	/// <summary>
	/// Speech bubble a pet shows.
	/// </summary>
	public enum PET_SPEECH_BUBBLE_TYPE
	{
	}
}
