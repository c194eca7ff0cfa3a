/*
 * Counts outstanding actions and runs onEnd once the count falls to zero or below. Only ActionDone
 * and CheckEnd test the count, so each call made at or below zero runs onEnd again.
 */
using UnityEngine;

public class ActionCountChecker
{
    private System.Action onEnd;
    private int checkCount;

    private ActionCountChecker() { }

    public bool DidEnd
    {
        get { return checkCount <= 0; }
    }

    public static ActionCountChecker NewChecker(int checkCount, System.Action onEnd)
    {
        return new ActionCountChecker()
        {
            checkCount = checkCount,
            onEnd = onEnd
        };
    }

    public void AddCheckCount()
    {
        ++checkCount;
    }

    public void SubCheckCount()
    {
        --checkCount;
    }
    
    /// <summary>
    /// Decrements and then tests in one call. For example, a checker built with 1 drops to 0 here
    /// and runs onEnd.
    /// </summary>
    public void ActionDone()
    {
        --checkCount;
        CheckEnd();
    }

    public void CheckEnd()
    {
        if (DidEnd && onEnd != null)
        {
            onEnd();
        }
    }
}
