using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// One stage to replay in the last-world screen: its number and stars ("Star1".."Star3").
	/// Tapping it opens its stage info, which goes back to the last-world screen when closed.
	/// </summary>
	public class LastWorldItem : MonoBehaviour
	{
		private const int MAX_STAR = 3;

		private int stageNum;
		private Dictionary<int, int> stageClearGradeDic;
		private int maxGrade;

		public void Init(int stageNum, int grade, Dictionary<int, int> stageClearGradeDic, int maxGrade)
		{
			this.stageNum = stageNum;
			this.stageClearGradeDic = stageClearGradeDic;
			this.maxGrade = maxGrade;

			gameObject.SetActive(true);
			transform.Find("StageNum").GetComponent<UILabel>().text = stageNum.ToString();
			for (int i = 0; i < MAX_STAR; i++)
				transform.Find("Star" + (i + 1)).gameObject.SetActive(i < grade);
		}

		void OnClick()
		{
			SharedData.instance.stage = stageNum;
			SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.ONE, new object[] { true, stageClearGradeDic, maxGrade }, null);
		}
	}
}
