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
}

public class UIPopupList : MonoBehaviour
{
    [HideInInspector] [SerializeField] UIFont mBitmapFont;

    public Font trueTypeFont;

    public UIFont bitmapFont { get { return mBitmapFont; } set { mBitmapFont = value; } }
    public List<EventDelegate> onChange = new List<EventDelegate>();
}
