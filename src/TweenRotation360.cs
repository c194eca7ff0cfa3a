/*
 * Rotation tween that interpolates the from and to Euler angle vectors, not quaternions, before
 * building the rotation.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween Rotation 360")]
public class TweenRotation360 : TweenRotation
{
    override protected void OnUpdate(float factor, bool isFinished) { cachedTransform.localRotation = Quaternion.Euler(Vector3.Slerp(from, to, factor)); }
}
