namespace Zenletia.Model
{
	/// <summary>
	/// Battle mode that a match event period offers.
	/// </summary>
	public enum MatchEventMode
	{
		STAGE
	}
}
