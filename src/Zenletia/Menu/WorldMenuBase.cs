/*
 * Provides the shared behaviour of the world map's menu buttons. Init runs the subclass hook
 * SetWorldMenu, then sets up the new badge and the countdown, and a subclass may override any of
 * these steps. The countdown coroutine rewrites a label once a second; when it runs out, Close
 * shrinks the button with its tween and then deactivates it. While isNewIcon is set, the badge
 * alternates between two sprites every half second.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;

namespace Zenletia.Menu
{
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(TweenScale))]
	public class WorldMenuBase : MonoBehaviour
	{
		public UILabel remainTimeLabel;

		public GameObject newIcon;
		public UISprite newIconSprite;

		public TweenScale tweenScale;

		[HideInInspector]
		public int remainTime = -1;
		[HideInInspector]
		public bool isNewIcon = false;

		protected Result result;

		/// <summary>
		/// The label and the badge start hidden; the first timer tick or SetNewIcon turns them on.
		/// </summary>
		protected virtual void Awake()
		{
			if (remainTimeLabel != null)
			{
				remainTimeLabel.gameObject.SetActive(false);
			}

			if (newIcon != null)
			{
				newIcon.SetActive(false);
			}
		}

		public virtual void Init()
		{
			SetWorldMenu();

			SetNewIcon();

			SetRemainTime();
		}

		/// <summary>
		/// The result is stored before Init so that subclass SetWorldMenu code reading it, such as
		/// the daily mission and grand prix buttons, finds it set.
		/// </summary>
		public virtual void Init(Result result)
		{
			this.result = result;

			Init();
		}

		protected virtual void SetWorldMenu() { }

		public virtual void SetNewIcon(bool isNewIcon)
		{
			this.isNewIcon = isNewIcon;
			SetNewIcon();
		}

		public virtual void SetNewIcon()
		{
			if (isNewIcon)
			{
				if (newIcon != null)
				{
					newIcon.SetActive(true);
					// Stopping by name first keeps repeated calls from running two flicker loops.
					StopCoroutine("FlickerNewIcon");
					StartCoroutine("FlickerNewIcon");
				}
			}
			else
			{
				if (newIcon != null)
				{
					newIcon.SetActive(false);
				}
			}
		}

		protected virtual IEnumerator FlickerNewIcon()
		{
			// i alternates 2, 3, 2, and so on: after 2, i++ gives 3 and 3 % 2 + 2 is 3; after 3,
			// i++ gives 4 and 4 % 2 + 2 is 2.
			for (int i = 2; ; )
			{
				if (!isNewIcon || !newIcon.activeSelf) break;

				newIconSprite.spriteName = "wm_badge_0" + i;

				i++;
				i = i % 2 + 2;

				yield return new UnityEngine.WaitForSeconds(0.5f);
			}
		}

		public virtual void SetRemainTime(int remainTime)
		{
			this.remainTime = remainTime;

			SetRemainTime();
		}

		public virtual void SetRemainTime()
		{
			if (remainTime > 0)
				StartRemainTimeTimer();
		}

		protected virtual void StartRemainTimeTimer()
		{
			StopCoroutine("RemainTimeTimer");
			StartCoroutine("RemainTimeTimer");
		}

		protected virtual IEnumerator RemainTimeTimer()
		{
			// The label shows the value before the decrement, so a remainTime of 2 shows 2, 1 and
			// 0 over about three seconds. It then reaches -1, the loop ends and Close runs.
			while (remainTime > -1)
			{
				if (remainTimeLabel != null)
				{
					if (remainTimeLabel.gameObject.activeSelf == false)
						remainTimeLabel.gameObject.SetActive(true);

					System.TimeSpan remainTimeSpan = new System.TimeSpan(0, 0, remainTime);
					if (remainTimeSpan.TotalHours <= 23)
					{
						remainTimeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Hour"), remainTimeSpan.Hours, remainTimeSpan.Minutes);
					}
					else
					{
						remainTimeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Day"), remainTimeSpan.Days, remainTimeSpan.Hours);
					}
				}

				remainTime--;

				yield return new UnityEngine.WaitForSeconds(1);
			}

			Close();
		}

		protected virtual void OnClick()
		{
			Debug.Log("--- OnClick : " + this.gameObject.name);
		}

		public virtual void Close()
		{
			if (tweenScale != null)
			{
				tweenScale.SetOnFinished(() =>
				{
					// Setting the GameObject inactive also stops every coroutine running on it,
					// including the timer and the flicker.
					this.gameObject.SetActive(false);
				});
				tweenScale.duration = 0.2f;
				tweenScale.PlayReverse();
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}
	}
}
