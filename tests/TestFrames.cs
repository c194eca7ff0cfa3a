using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// The wait the tests share: engine frames are run until the condition holds (at most 1000).
/// </summary>
static class TestFrames
{
    internal static void RunFramesUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            EngineLoop.Frame(1f / 60f);
            Thread.Sleep(2);
        }
    }
}
