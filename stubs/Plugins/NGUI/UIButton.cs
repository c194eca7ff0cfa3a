// Stand-in for NGUI's click receivers: UIButton, UIButtonMessage and UIPlaySound.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Calls its onClick delegates when clicked, while enabled.</summary>
public class UIButton : MonoBehaviour
{
    /// <summary>The button whose onClick delegates are running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>A disabled button takes no clicks: its collider is switched off (or the script, without one).</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = NGUITools.Get<Collider>(this);
            return col == null || col.enabled;
        }
        set
        {
            Collider col = NGUITools.Get<Collider>(this);
            if (col != null) col.enabled = value;
            else enabled = value;
        }
    }

    void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}

/// <summary>Sends functionName, with the clicked object as argument, to the target (or to its own object) when clicked.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>Plays a click sound; sound is not played here.</summary>
public class UIPlaySound : MonoBehaviour
{
}
