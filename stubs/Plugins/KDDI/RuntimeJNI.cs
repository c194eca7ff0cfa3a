// Stand-in for the analytics SDK's Android bridge (RuntimeJNI): keeps the session state, user id and purchase events (a log line each); nothing is sent.
using System.Collections.Generic;

public static class RuntimeJNI
{
    public static bool Initialized { get; private set; }
    public static bool InSession { get; private set; }
    public static string UserId { get; private set; }

    /// <summary>
    /// Each purchase event as (item name, quantity, usd, mmk), oldest first.
    /// </summary>
    public static readonly List<KeyValuePair<string, double[]>> PurchaseEvents = new List<KeyValuePair<string, double[]>>();

    public static void init()
    {
        Initialized = true;
    }

    public static void startSession()
    {
        InSession = true;
    }

    public static void finishSession()
    {
        InSession = false;
    }

    public static void userId(string id)
    {
        UserId = id;
    }

    public static void purchaseEvent(string itemName, int quantity, double usd, double mmk)
    {
        PurchaseEvents.Add(new KeyValuePair<string, double[]>(itemName, new double[] { quantity, usd, mmk }));
        UnityEngine.Debug.Log("[KDDI] purchase " + itemName + " x" + quantity + " usd " + usd + " mmk " + mmk);
    }
}
