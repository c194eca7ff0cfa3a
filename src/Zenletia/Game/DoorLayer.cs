using System;
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
	/// <summary>
	/// The two doors over the board ("Left" and "Right"): closed while the stage gets ready,
	/// opened when play starts, closed again when a stage is lost. Each move takes MOVE_TIME and
	/// then runs its action.
	/// </summary>
	public class DoorLayer : MonoBehaviour
	{
		private const float MOVE_TIME = 0.5f;
		private const float OPEN_X = 720f;

		/// <summary>
		/// Opens the doors after the "ready" pause and then runs action (the "go" of the stage).
		/// </summary>
		public IEnumerator ReadyToOpen(Action action)
		{
			yield return new WaitForSeconds(MOVE_TIME);
			yield return Move(true);
			if (action != null)
			{
				action();
			}
		}

		public void Open(Action action)
		{
			StartCoroutine(MoveThen(true, action));
		}

		public void Close(Action action)
		{
			gameObject.SetActive(true);
			StartCoroutine(MoveThen(false, action));
		}

		private IEnumerator MoveThen(bool open, Action action)
		{
			yield return Move(open);
			if (action != null)
			{
				action();
			}
		}

		private IEnumerator Move(bool open)
		{
			Transform left = transform.Find("Left");
			Transform right = transform.Find("Right");

			TweenPosition.Begin(left.gameObject, MOVE_TIME, new Vector3(open ? -OPEN_X : 0f, left.localPosition.y, 0f));
			TweenPosition.Begin(right.gameObject, MOVE_TIME, new Vector3(open ? OPEN_X : 0f, right.localPosition.y, 0f));
			yield return new WaitForSeconds(MOVE_TIME);
		}
	}
}
