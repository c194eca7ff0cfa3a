using System;
using System.Collections.Generic;
using Xunit;
using Zenletia.Support;
using Task = Zenletia.Support.Task;

/// <summary>
/// The game's task chains (TaskList, ParallelTask) and step chain (ActionList), which the intro
/// and the scene loading run their steps through.
/// </summary>
public class SupportTaskTests
{
    /// <summary>A task that finishes when the test says so, recording its runs and cancels.</summary>
    class ManualTask : Task
    {
        public int runs;
        public bool cancelled;
        protected override void OnRun() { runs++; }
        protected override void OnCancelRun() { cancelled = true; }
        /// <summary>
        /// A task ends only when the test calls Finish, so each step can be checked while it runs.
        /// </summary>
        public void Finish(bool success) { End(success); }
    }

    [Fact]
    public void TaskListRunsItsTasksOneAfterAnotherAndEndsWithSuccess()
    {
        var first = new ManualTask();
        var second = new ManualTask();
        var list = new TaskList();
        list.AppendTask(first);
        list.AppendTask(second);
        bool? result = null;

        list.Run((success, task) => result = success);
        Assert.Equal(1, first.runs);
        // The second task does not start until the first has ended.
        Assert.Equal(0, second.runs);
        first.Finish(true);
        Assert.Equal(1, second.runs);
        // No result until the last task ends.
        Assert.Null(result);
        second.Finish(true);

        Assert.True(result);
    }

    [Fact]
    public void TaskListStopsOnTheFirstFailure()
    {
        var first = new ManualTask();
        var second = new ManualTask();
        var list = new TaskList();
        list.AppendTask(first);
        list.AppendTask(second);
        bool? result = null;

        list.Run((success, task) => result = success);
        first.Finish(false);

        Assert.False(result);
        // After a failure the list ends and later tasks never start.
        Assert.Equal(0, second.runs);
    }

    [Fact]
    public void ParallelTaskStartsAllAndEndsWhenTheLastOneEnds()
    {
        var a = new ManualTask();
        var b = new ManualTask();
        var parallel = new ParallelTask();
        parallel.AppendTask(a);
        parallel.AppendTask(b);
        bool? result = null;

        parallel.Run((success, task) => result = success);
        Assert.Equal(1, a.runs);
        Assert.Equal(1, b.runs);
        // Tasks may end in any order; the result waits for the last one.
        b.Finish(true);
        Assert.Null(result);
        a.Finish(true);

        Assert.True(result);
    }

    [Fact]
    public void ParallelTaskStopsOnTheFirstFailureAndCancelsTheRest()
    {
        var a = new ManualTask();
        var b = new ManualTask();
        var parallel = new ParallelTask();
        parallel.AppendTask(a);
        parallel.AppendTask(b);
        var results = new List<bool>();

        parallel.Run((success, task) => results.Add(success));
        a.Finish(false);
        b.Finish(true);

        // A task ending after the failure reports nothing more; the callback runs once.
        Assert.Equal(new[] { false }, results);
        Assert.True(b.cancelled);
    }

    [Fact]
    public void ActionListPausesWhileTheCheckSaysNoAndGoesOnWithContinue()
    {
        bool canGoOn = false;
        var steps = new List<string>();
        bool? result = null;
        ActionList list = ActionList.NewActionList()
            .Add(onEnd => { steps.Add("one"); onEnd(true); })
            .Add(onEnd => { steps.Add("two"); onEnd(true); })
            .OnNextActionCheck(() => canGoOn);

        list.Run(success => result = success);
        // The check is asked before each step, so while it says no even the first step waits.
        Assert.Empty(steps);

        canGoOn = true;
        // Continue asks the check again and resumes the steps.
        list.Continue();

        Assert.Equal(new[] { "one", "two" }, steps);
        Assert.True(result);
    }

    [Fact]
    public void ActionListForceStopCallsOnStopAndRunsNoFurtherStep()
    {
        Action<bool> pending = null;
        var steps = new List<string>();
        bool stopped = false;
        bool? result = null;
        ActionList list = ActionList.NewActionList()
            .Add(onEnd => { steps.Add("one"); pending = onEnd; })
            .Add(onEnd => { steps.Add("two"); onEnd(true); })
            .OnStop(() => stopped = true);

        list.Run(success => result = success);
        list.ForceStop();
        // A late end of the step that was running when the list stopped starts no further step and
        // reports no result.
        pending(true);

        Assert.True(stopped);
        Assert.Equal(new[] { "one" }, steps);
        Assert.Null(result);
    }

    [Fact]
    public void ActionListEndsWithFailureWhenAStepFails()
    {
        var steps = new List<string>();
        bool? result = null;
        ActionList.NewActionList()
            .Add(onEnd => { steps.Add("one"); onEnd(false); })
            .Add(onEnd => { steps.Add("two"); onEnd(true); })
            .Run(success => result = success);

        Assert.False(result);
        // A failed step ends the list and later steps are skipped.
        Assert.Equal(new[] { "one" }, steps);
    }
}
