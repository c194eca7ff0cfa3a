using System.Collections.Generic;

namespace Zenletia.Extensions
{
	/// <summary>
	/// Helpers on lists.
	/// </summary>
	public static class ListExtension
	{
		/// <summary>
		/// A copy of the list in random order (the engine's Random, so a seeded run repeats).
		/// </summary>
		public static List<T> Shuffle<T>(this List<T> list)
		{
			List<T> result = new List<T>(list);
			for (int i = result.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T item = result[i];
				result[i] = result[j];
				result[j] = item;
			}
			return result;
		}
	}
}
