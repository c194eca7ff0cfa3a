using System.Collections;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Quest
{
	/// <summary>
	/// The quest world's cut scene: the map's boss appears over a dim and carries the world's
	/// reward off to the last stage, where the gift then bobs (PlayGiftAnim). The reward kind
	/// from QuestWorldManager picks the gift: 1 an item (pet, costume, coupon), 2 a box. Touch is
	/// off while the cut scene plays.
	/// </summary>
	public class CutSceneAnimation : MonoBehaviour
	{
		private GameObject dim;
		private GameObject boss;
		private GameObject bossComment;
		private GameObject gift;

		public void Init(string questMapId, int questWorldReward)
		{
			Transform root = transform;
			dim = root.Find("Dim").gameObject;
			boss = root.Find("Boss").gameObject;
			bossComment = root.Find("Boss/Comment").gameObject;
			gift = root.Find("Gift").gameObject;

			foreach (Transform map in boss.transform.Find("Maps"))
			{
				map.gameObject.SetActive(map.name == questMapId);
			}
			gift.transform.Find("Item").gameObject.SetActive(questWorldReward == 1);
			gift.transform.Find("Box").gameObject.SetActive(questWorldReward == 2);

			dim.SetActive(false);
			boss.SetActive(false);
			gift.SetActive(false);
		}

		public void ShowCutScene()
		{
			gameObject.SetActive(true);
			StartCoroutine(Show());
		}

		private IEnumerator Show()
		{
			SceneManager.instance.DisableTouchScreen();
			dim.SetActive(true);

			boss.SetActive(true);
			bossComment.SetActive(true);
			yield return new WaitForSeconds(2.0f);

			bossComment.SetActive(false);
			gift.SetActive(true);
			yield return new WaitForSeconds(1.5f);

			boss.SetActive(false);
			dim.SetActive(false);
			SceneManager.instance.EnableTouchScreen();

			PlayGiftAnim();
		}

		public void PlayGiftAnim()
		{
			gameObject.SetActive(true);
			gift.SetActive(true);

			TweenPosition bob = gift.GetComponent<TweenPosition>();
			bob.style = UITweener.Style.PingPong;
			bob.ResetToBeginning();
			bob.PlayForward();
		}
	}
}
