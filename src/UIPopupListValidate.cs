/*
 * On start, makes the popup list's valid change callbacks persistent and copies the fonts of the
 * first UILabel they target onto the list, then asks its components to revalidate.
 */
using UnityEngine;

[RequireComponent(typeof(UIPopupList))]
public class UIPopupListValidate : MonoBehaviour
{
	void Start()
	{
		UIPopupList popupList = gameObject.GetComponent<UIPopupList>();

		UILabel label = null;

		foreach(var onChange in popupList.onChange)
		{
			if (onChange != null && onChange.isValid)
			{
				onChange.oneShot = false;

				if (label == null && onChange.target is UILabel)
				{
					label = (UILabel)onChange.target;
				}
			}
		}

		if (label != null)
		{
			popupList.trueTypeFont = label.trueTypeFont;
			popupList.bitmapFont = label.bitmapFont;
			popupList.SendMessage("OnValidate", SendMessageOptions.DontRequireReceiver);
		}
	}
}
