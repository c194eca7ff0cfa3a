using System;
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

		/// <summary>
		/// The entry of the given level among per-level entries (a costume's or a treasure's
		/// effects); past the last level, the last one; null when there are none.
		/// </summary>
		public static T AtLevel<T>(this List<T> entries, int level, Func<T, int> levelOf) where T : class
		{
			if (entries == null || entries.Count == 0)
				return null;

			T found = null;
			foreach (T entry in entries)
			{
				if (levelOf(entry) == level)
					return entry;
				if (levelOf(entry) < level && (found == null || levelOf(found) < levelOf(entry)))
					found = entry;
			}
			return found ?? entries[0];
		}
	}
}
