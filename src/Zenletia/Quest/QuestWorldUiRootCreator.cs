/*
 * Overrides the base UiRootCreator's asset bundle name with the fixed value "questworld"; the
 * constructor adds nothing.
 */
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Quest
{
	public class QuestWorldUiRootCreator : UiRootCreator
	{
		public QuestWorldUiRootCreator()
		{
			
		}
		
		public override string GetAssetBundleName()
		{
			return "questworld";
		}
	}
}
