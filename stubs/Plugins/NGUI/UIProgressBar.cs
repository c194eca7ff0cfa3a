// Stand-in for NGUI's value widgets: UIProgressBar, UISlider, UIInput and UIPopupList, keeping their values.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;

    [SerializeField] float mValue = 1f;

    /// <summary>From 0 to 1; shown at once as the foreground sprite's fill.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val) return;
            mValue = val;
            ForceUpdate();
        }
    }

    public void ForceUpdate()
    {
        UISprite sprite = foregroundWidget as UISprite;
        if (sprite != null) sprite.fillAmount = mValue;
    }
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    [SerializeField] string mValue = "";

    /// <summary>The text shown while the input is empty.</summary>
    public string defaultText = "";

    public string value { get { return mValue; } set { mValue = value ?? ""; } }

    /// <summary>The input that is submitting, while its onSubmit runs.</summary>
    public static UIInput current;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    /// <summary>Submits the text (the keyboard's Enter): runs onSubmit with this input as current.</summary>
    public void Submit()
    {
        if (!NGUITools.GetActive(this) || current != null) return;
        current = this;
        EventDelegate.Execute(onSubmit);
        current = null;
    }
}

public class UIPopupList : MonoBehaviour
{
    [HideInInspector] [SerializeField] UIFont mBitmapFont;

    public Font trueTypeFont;

    public UIFont bitmapFont { get { return mBitmapFont; } set { mBitmapFont = value; } }
    public List<EventDelegate> onChange = new List<EventDelegate>();
}
