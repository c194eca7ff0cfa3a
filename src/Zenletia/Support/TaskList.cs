/*
 * Runs appended tasks one after another: each child's end callback advances taskRunningIndex and
 * starts the next child, and moving past the last one reports success. With stopIfAnyTaskFail set
 * (the default), a failed child ends the list with failure at once; otherwise failures are ignored
 * and the list still reports success.
 */
using System;
using System.Collections.Generic;

namespace Zenletia.Support
{
    public class TaskList : Task
    {
        //実行中タスクのインデックス
        private int taskRunningIndex = 0;

        //続行タスク
        private List<Task> tasks = new List<Task>();

        //どんなタスクが失敗したら処理を止めるか
        private bool stopIfAnyTaskFail = true;



        public TaskList() { }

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
            // Starting at -1 lets RunNextTask's increment land on 0, and an empty list reports
            // success immediately.
            taskRunningIndex = -1;
            RunNextTask();
        }
        protected override void OnCancelRun()
        {
            if ((0 <= taskRunningIndex) && (taskRunningIndex < tasks.Count))
            {
                tasks[taskRunningIndex].CancelRun();
            }
            // The list is emptied, so a later Run reports success straight away unless tasks are
            // appended again.
            tasks.Clear();
        }



        void RunNextTask()
        {
            taskRunningIndex++;
            if (taskRunningIndex >= tasks.Count)
            {
                CallEnd(true);
                return;
            }

            tasks[taskRunningIndex].Run(OnTaskEnd);
        }

        void OnTaskEnd(bool success, Task task)
        {
            if ((false == success) && (stopIfAnyTaskFail))
            {
                CallEnd(false);
            }
            else
            {
                //次のタスクを開始
                RunNextTask();
            }
        }
    }
}
