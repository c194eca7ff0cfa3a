/*
 * Shows one bundle as a clickable label reading "name (size)", turning yellow when marked loaded,
 * and passes itself to the callback given to Init when clicked.
 */
using UnityEngine;

public class BundleEntityUI : MonoBehaviour {
	public string BundleName { get; private set; }

	public UILabel labelUI;

	System.Action<BundleEntityUI> onClick;

	readonly Color normalColor = Color.white;
	readonly Color loadedColor = Color.yellow;

	public void Init(string bundleName, string fileSizeStr, System.Action<BundleEntityUI> onClick) {
		BundleName = bundleName;
		this.onClick = onClick;

		labelUI.text = string.Format("{0} ({1})", bundleName, fileSizeStr);

		SetLoaded(false);
	}

	public void SetLoaded(bool selected) {
		labelUI.color = selected ? loadedColor : normalColor;
	}

	/// <summary>
	/// Does nothing when Init was given a null callback.
	/// </summary>
	void OnClick() {
		if(onClick != null) {
			onClick(this);
		}
	}
}
