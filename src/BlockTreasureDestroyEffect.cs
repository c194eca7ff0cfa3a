/*
 * Plays a one-off burst for a destroyed treasure box and then removes itself. ShowAnimation sets
 * the face sprite for the box type, shows either the _effect animation or the face's own effect,
 * and after the first child TweenAlpha finishes, or at once when there is none, waits one second
 * before destroying the object.
 */
using UnityEngine;
using Zenletia.Support;

public class BlockTreasureDestroyEffect : MonoBehaviour
{
	public void ShowAnimation(TreasureBoxType boxType, bool showEffect = true)
	{
		GameObject animationEffect = transform.Find("_effect").gameObject;
		GameObject newImageEffect = transform.Find("Face/effect1").gameObject;
		UISprite spriteFace = transform.Find("Face").GetComponent<UISprite>();

		string spriteName = null;
		// A box type outside the three cases leaves spriteName null, so the face keeps its current
		// sprite.
		switch (boxType)
		{
		case TreasureBoxType.BRONZE:
			{
				spriteName = "treasure_ingame_bronzebox_m";
				break;
			}
		case TreasureBoxType.GOLD:
			{
				spriteName = "treasure_ingame_goldbox_m";
				break;
			}
		case TreasureBoxType.SILVER:
			{
				spriteName = "treasure_ingame_silverbox_m";
				break;
			}
		}
		if (!string.IsNullOrEmpty(spriteName))
		{
			spriteFace.spriteName = spriteName;
			spriteFace.MakePixelPerfect();
		}

		gameObject.SetActive(true);
		animationEffect.SetActive(showEffect);
		newImageEffect.SetActive(!showEffect);
		TweenAlpha[] tweens = gameObject.GetComponentsInChildren<TweenAlpha>(true);
		if (tweens.Length > 0)
		{
			if (!showEffect) 
			{
				tweens[0].GetComponent<UISprite>().pivot = UIWidget.Pivot.Bottom;
				tweens[0].GetComponent<TweenScale>().to = new Vector3(2, 2, 1);
			}
			EventDelegate.Add(tweens[0].onFinished, OnFinishTweenAlpha, true);
		}
		else {
			OnFinishTweenAlpha();
		}
	}

	void OnFinishTweenAlpha()
	{
		Invoke("DestroyGameobject", 1f);
	}

	void DestroyGameobject()
	{
		Destroy(gameObject);
	}
}
