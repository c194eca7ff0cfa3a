/*
 * Turns the home object on before the base menu setup. GoToWorld blocks touch, shows the click
 * effect and plays the intro sound, then loads the World scene 1.2 seconds later through Invoke,
 * which finds MoveToWorld by name.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;

namespace Zenletia.Menu
{
	public class QuestWorldMenuManager : MenuManager
	{
		public override void SetMenu(Result result)
		{
			home.SetActive(true);
			base.SetMenu(result);
		}

		private void GoToWorld()
		{
			SceneManager.instance.DisableTouchScreen().ChangeDimDepth(1);
			home.transform.Find("ClickEffect").gameObject.SetActive(true);

			SoundManager.instance.PlaySound("intro_start", false);
			Invoke("MoveToWorld", 1.2f);
		}

		private void MoveToWorld()
		{
			SceneManager.instance.GoToScene("World");
		}
	}
}
