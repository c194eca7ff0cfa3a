/*
 * Runs a list of asynchronous steps in order, each reporting success through a callback.
 * RunNextAction and ProcessActionDone call each other and share the index and the pause and stop
 * flags. An optional gate function can pause the list before a step, and Continue resumes it.
 * ForceStop ends the run through onStop. The end callback gets true only once the last step
 * succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Zenletia.Support
{
	public class ActionList
	{
		private List<ActionInfo> actionInfos;
		private int currentActionInfoIndex;
		private bool forceStop;
		private bool isPause;

		private Func<bool> nextActionCheckFunc;
        private Action onStop;
		private Action<bool> onEndAction;

		private ActionList()
		{
			this.actionInfos = new List<ActionInfo>();
		}

		public static ActionList NewActionList()
		{
			return new ActionList();
		}

		public ActionList Add(ActionFuncType func, bool stopOnError = true)
		{
			this.actionInfos.Add(new ActionInfo(func, stopOnError));

			return this;
		}

		public ActionList OnNextActionCheck(Func<bool> nextActionCheckFunc)
		{
			this.nextActionCheckFunc = nextActionCheckFunc;

			return this;
		}

        public ActionList OnStop(Action onStop)
        {
            this.onStop = onStop;
            return this;
        }

		/// <summary>
		/// An empty list reports false at once and returns null instead of this, so a call chained
		/// onto the result must check for null.
		/// </summary>
		public ActionList Run(Action<bool> onEnd = null)
		{
			if (this.actionInfos.Count == 0)
			{
				if (onEnd != null)
				{
					onEnd(false);
				}
				return null;
			}

			this.onEndAction = onEnd;
			this.currentActionInfoIndex = 0;

			this.RunNextAction();

			return this;
		}

		/// <summary>
		/// Once the index is past the last step, RunNextAction reports success instead of calling
		/// onStop. After the flag is set, ProcessActionDone ignores every later step callback.
		/// </summary>
		public void ForceStop()
		{
			this.forceStop = true;
			
			this.RunNextAction();
		}

		public void Continue()
		{
			TLog.Log("ActionList> continue.");

			// Resumes only a pause set by the gate. RunNextAction clears the flag and asks the
			// gate again, so a gate that still returns false pauses again.
			if (this.isPause)
			{
				this.RunNextAction();
			}
		}

		/// <summary>
		/// Lets a caller report the current step's result directly, taking the same path as a
		/// step's own callback.
		/// </summary>
		public void ActionDoneByManual(bool success)
		{
			this.ProcessActionDone(success);
		}

		private void RunNextAction()
		{
			this.isPause = false;
			
			// 마지막까지 성공하면 성공
			if (this.currentActionInfoIndex >= this.actionInfos.Count)
			{
				this.NotifyResult(true);
				return;
			}

			// 강제 스톱..
			if (this.forceStop)
			{
				TLog.Log("ActionList> force stop.");

                if (this.onStop != null)
                {
                    this.onStop();
                }

				return;
			}

			ActionInfo actionInfo = this.actionInfos[this.currentActionInfoIndex];

			// 다음 액션을 진행할 수 없는 상태
			if (this.nextActionCheckFunc != null && !this.nextActionCheckFunc())
			{
				TLog.Log("ActionList> pause.");
				
				this.isPause = true;
				return;
			}


			// A step that finishes synchronously re-enters RunNextAction before this call returns,
			// so a long run of such steps deepens the call stack.
			actionInfo.Run((success) =>
			{
				this.ProcessActionDone(success);
			});
		}

		private void ProcessActionDone(bool success)
		{
			if (this.forceStop)
			{
				return;
			}

			if (success)
			{
				this.currentActionInfoIndex++;
				this.RunNextAction();
			}
			else
			{
				this.NotifyResult(false);
			}
		}		

		private void NotifyResult(bool success)
		{
			if (this.onEndAction != null)
			{
				this.onEndAction(success);
			}
		}

		public delegate void ActionFuncType(Action<bool> onEndAction);

		private class ActionInfo
		{
			private ActionFuncType actionFunc;
			private bool stopOnError;

			public ActionInfo(ActionFuncType actionFunc, bool stopOnError)
			{
				this.actionFunc = actionFunc;
				this.stopOnError = stopOnError;
			}

			/// <summary>
			/// When stopOnError is false, a failure is passed on as success. For example, a failing
			/// step added with false moves the list on instead of ending it with false.
			/// </summary>
			public void Run(Action<bool> onEnd)
			{
				this.actionFunc((success) =>
				{
					if (!success && !this.stopOnError)
					{
						success = true;
					}
					onEnd(success);
				});
			}
		}
	}
}
