/*
 * Maps string keys to MTimeoutInfo entries through a settable dictionary property.
 */
using System.Collections.Generic;

public class MTimeoutInfos
{
	public Dictionary<string, MTimeoutInfo> values
	{
		get;
		set;
	}
}
