/*
 * Marks an instance as pooled, remembering its pool path and the local position and world rotation
 * to restore on reuse.
 */
using UnityEngine;

public class GameObjectPoolItem : MonoBehaviour
{
	public string objectPath{ get; private set; }

	Vector3 initPos;
	Quaternion initRot;

	public void Initialize (string objectPath)
	{
		this.objectPath = objectPath;
		this.initPos = transform.localPosition;
		this.initRot = transform.rotation;
	}

	public void Reset()
	{
		transform.localPosition = this.initPos;
		transform.rotation = this.initRot;
	}
}
