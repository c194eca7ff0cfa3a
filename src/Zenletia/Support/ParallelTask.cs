/*
 * Starts every appended task at once, passing OnTaskEnd as each one's callback, and reports its
 * own end once every task has reported back; success means no task failed. With stopIfAnyTaskFail
 * set (the default), the first failure cancels the tasks not yet finished and reports failure at
 * once. completeTasks records which children have already ended, so cancellation skips them, and
 * it is reset at each run.
 */
using System;
using System.Collections.Generic;

namespace Zenletia.Support
{
    public class ParallelTask : Task
    {
        //失敗タスク数
        private int failTaskCount = 0;

        //並列タスク
        private List<Task> tasks = new List<Task>();
        //完了済みタスク
        private List<Task> completeTasks = new List<Task>();

        //どんなタスクが失敗したら処理を止めるか
        private bool stopIfAnyTaskFail = true;



        public ParallelTask() { }

        public void SetStopIfAnyTaskFail(bool stopIfAnyTaskFail)
        {
            this.stopIfAnyTaskFail = stopIfAnyTaskFail;
        }

        public void AppendTask(Task task)
        {
            tasks.Add(task);
        }



        protected override void OnRun()
        {
            completeTasks.Clear();
            failTaskCount = 0;
            // An empty task list never reaches the completion check below, so it reports its end
            // here.
            if (tasks.Count == 0)
            {
                CallEnd(true);
                return;
            }
            foreach(var task in tasks)
            {
                task.Run(OnTaskEnd);
            }
        }
        /// <summary>
        /// Children already in completeTasks have reported their end, so only the ones still
        /// running are cancelled.
        /// </summary>
        protected override void OnCancelRun()
        {
            foreach (var task in tasks)
            {
                if (completeTasks.Contains(task))
                {
                    continue;
                }
                task.CancelRun();
            }
            completeTasks.Clear();
        }



        /// <summary>
        /// For example, three tasks with one failure and stopping turned off end with
        /// CallEnd(false) when the third report arrives.
        /// </summary>
        void OnTaskEnd(bool success, Task task)
        {
            completeTasks.Add(task);

            if (false == success)
            {
                failTaskCount++;

                if (stopIfAnyTaskFail)
                {
                    // CancelRun(true) cancels the unfinished children, which report nothing, then
                    // reports failure through CallEnd(false).
                    CancelRun(true);
                    return;
                }
            }

            if (completeTasks.Count == tasks.Count)
            {
                CallEnd(failTaskCount == 0);
            }
        }
    }
}
