using System;
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
	/// <summary>
	/// The two doors over the board ("Left" and "Right"), closed while a stage gets ready: after
	/// the "ready" text ReadyToOpen waits for the doors' ready time and hands over to the stage's
	/// "go", which opens them; a lost stage closes them again. Each move takes MOVE_TIME and then
	/// runs its action.
	/// </summary>
	public class DoorLayer : MonoBehaviour
	{
		private const float READY_TIME = 0.5f;
		private const float MOVE_TIME = 0.5f;
		private const float OPEN_DISTANCE = 720f;

		private Transform left;
		private Transform right;
		private Vector3 leftClosed;
		private Vector3 rightClosed;

		private void GetRefObject()
		{
			if (left != null)
				return;
			left = transform.Find("Left");
			right = transform.Find("Right");
			leftClosed = left.localPosition;
			rightClosed = right.localPosition;
		}

		public IEnumerator ReadyToOpen(Action action)
		{
			yield return new WaitForSeconds(READY_TIME);
			if (action != null)
			{
				action();
			}
		}

		public void Open(Action action)
		{
			GetRefObject();
			StartCoroutine(Move(leftClosed - new Vector3(OPEN_DISTANCE, 0f, 0f), rightClosed + new Vector3(OPEN_DISTANCE, 0f, 0f), action));
		}

		public void Close(Action action)
		{
			GetRefObject();
			gameObject.SetActive(true);
			StartCoroutine(Move(leftClosed, rightClosed, action));
		}

		private IEnumerator Move(Vector3 leftTo, Vector3 rightTo, Action action)
		{
			TweenPosition.Begin(left.gameObject, MOVE_TIME, leftTo);
			TweenPosition.Begin(right.gameObject, MOVE_TIME, rightTo);
			yield return new WaitForSeconds(MOVE_TIME);
			if (action != null)
			{
				action();
			}
		}
	}
}
