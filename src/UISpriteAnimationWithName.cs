/*
 * Sprite animation whose frame list is exactly the spriteNames array, in order; a null array
 * leaves it empty, and base Start is not called.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
[AddComponentMenu("NGUI/UI/Sprite Animation with name (extend)")]
public class UISpriteAnimationWithName : UISpriteAnimation
{
    public string[] spriteNames;

    protected override void Start()
    {
        if (mSprite == null) mSprite = GetComponent<UISprite>();

        mSpriteNames.Clear();

        if (spriteNames != null)
            mSpriteNames.AddRange(spriteNames);
    }
}
