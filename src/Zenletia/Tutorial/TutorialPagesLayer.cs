using System;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Tutorial
{
	/// <summary>
	/// The picture pages explaining a game mode (battle, spirits, treasures...), shown one at a
	/// time (the children of "Pages") with next and previous buttons. The first showing must be
	/// read to the last page before it can be closed; a review (from a help button) can be closed
	/// at once. Closing records the mode's tutorial as shown and runs the caller's onClose.
	/// </summary>
	public class TutorialPagesLayer : LayerManager
	{
		public enum TutorialType
		{
			BATTLE,
			BATTLE_CLASSIC,
			BATTLE_INFINITE,
			INFINITE_BATTLE,
			SPIRIT,
			TREASURE
		}

		private const string PREF_KEY = "TutorialPages_";

		private TutorialType tutorialType;
		private Action onClose;
		private bool isReview;
		private Transform pages;
		private GameObject closeButton;
		private int page;
		private bool closing;

		public static bool DidShowTutorial(TutorialType tutorialType)
		{
			return PlayerPrefs.GetInt(PREF_KEY + tutorialType, 0) == 1;
		}

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			tutorialType = (TutorialType)param[0];
			onClose = param.Length > 1 ? param[1] as Action : null;
			isReview = param.Length > 2 && param[2] is bool && (bool)param[2];
			page = 0;
			closing = false;
			ShowPage();

			Show(null, null);
		}

		protected override void GetRefObject()
		{
			pages = transform.Find("Pages");
			closeButton = transform.Find("Close").gameObject;
		}

		private void ShowPage()
		{
			for (int i = 0; i < pages.childCount; i++)
				pages.GetChild(i).gameObject.SetActive(i == page);
			closeButton.SetActive(isReview || page >= pages.childCount - 1);
		}

		private void Next()
		{
			if (page < pages.childCount - 1)
			{
				page++;
				ShowPage();
			}
		}

		private void Prev()
		{
			if (page > 0)
			{
				page--;
				ShowPage();
			}
		}

		private void Close()
		{
			if (closeButton.activeSelf)
				HideWindow();
		}

		/// <summary>
		/// Closes the pages now, as read.
		/// </summary>
		public void HideWindow()
		{
			if (closing)
				return;
			closing = true;

			PlayerPrefs.SetInt(PREF_KEY + tutorialType, 1);
			PlayerPrefs.Save();
			SceneManager.instance.HideLayer(onClose);
		}
	}
}
