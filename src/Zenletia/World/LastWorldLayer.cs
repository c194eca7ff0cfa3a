/*
 * Shows a summary popup of the player's total clear grade across all stages, built from a
 * stage-to-grade dictionary and a maximum grade passed to Initialize. Show sums the grades. If the
 * sum equals the maximum, it shows the cleared panel. Otherwise it collects the stages whose grade
 * is not 3 and hands them, in an unpredictable order, to the fixed LastWorldItem slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.World
{
	public class LastWorldLayer : Zenletia.Support.LayerManager
	{
		public GameObject allStageCleared;
		public GameObject allStageNotCleared;
		public UILabel maxGradeLabel;
		public UILabel myGradeLabel;
		public LastWorldItem[] notClearedStages;

		private Dictionary<int, int> stageClearGradeDic;
		private int maxGrade;

		protected override Vector3 GetInitPosition()
		{
			return new Vector3(0f, -70f, 0f);
		}

		public override void Initialize (object[] param)
		{
			base.Initialize(param);

			// param must hold the stage-number-to-grade dictionary at index 0 and the maximum
			// total grade as an int at index 1, or these casts throw.
			stageClearGradeDic = (Dictionary<int, int>)param[0];
			maxGrade = (int)param[1];

			Show();
		}

		private void Show()
		{
			maxGradeLabel.text = "/ " + maxGrade.ToString();

			int myGrade = 0;

			foreach(KeyValuePair<int, int> entry in stageClearGradeDic)
			{
				myGrade += entry.Value;
			}

			myGradeLabel.text = myGrade.ToString();

			if(myGrade == maxGrade)
			{
				allStageCleared.SetActive(true);
				allStageNotCleared.SetActive(false);
			}
			else
			{
				allStageCleared.SetActive(false);
				allStageNotCleared.SetActive(true);

				List<int> notClearedStageList = new List<int>();

				foreach(KeyValuePair<int, int> entry in stageClearGradeDic)
				{
					if(entry.Value != 3)
					{
						notClearedStageList.Add(entry.Key);
					}
				}

				// The comparer ignores x and y and answers -1 or 1 by a coin flip, so the order of
				// the candidate stages changes from call to call.
				notClearedStageList.Sort(delegate(int x, int y)
				{
					if (UnityEngine.Random.Range(0,100) < 50)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				});

				ShowCandidateStage(notClearedStageList);
			}

			Show(null, null);
		}

		private void ShowCandidateStage(List<int> challengeStageNums)
		{
			// Fills at most as many slots as exist. With 5 candidates and 3 slots, 3 are filled.
			// With 2 candidates and 3 slots, the third slot is hidden.
			int candidateItemCount = Mathf.Min(challengeStageNums.Count, notClearedStages.Length);

			for (int i = 0; i < candidateItemCount; ++i)
			{
				notClearedStages[i].Init(challengeStageNums[i], stageClearGradeDic[challengeStageNums[i]], stageClearGradeDic, maxGrade);
			}

			for (int j = candidateItemCount; j < notClearedStages.Length; ++j)
			{
				notClearedStages[j].gameObject.SetActive(false);
			}
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
