using UnityEngine;
using Zenletia;

/// <summary>
/// Base of the managers that live once per game: <see cref="instance"/> finds the one object of T
/// in the scene, or makes it on a new GameObject named "_" and T's full name, as the managers look theirs up.
/// </summary>
public class SingletonGameobject<T> : MonoBehaviour where T : SingletonGameobject<T>
{
	private static T _instance;

	public static T instance
	{
		get
		{
			// A destroyed instance compares equal to null, so a scene change that removed it
			// makes the next call look again.
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
				{
					_instance = new GameObject("_" + typeof(T).ToString()).AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Adds T on an object of its own under the given object (named as <see cref="instance"/> names it)
	/// and makes it the instance, unless one already lives there: a child controller that destroys its
	/// own object leaves the given one standing.
	/// </summary>
	public static T Create(GameObject target)
	{
		_instance = target.GetComponentInChildren<T>(true);
		if (_instance == null)
		{
			GameObject child = new GameObject("_" + typeof(T).ToString());
			child.transform.parent = target.transform;
			_instance = child.AddComponent<T>();
		}
		return _instance;
	}

	/// <summary>
	/// Keeps the manager's object alive across scene loads.
	/// </summary>
	protected void _dontDestroyOnLoad()
	{
		DontDestroyOnLoad(gameObject);
	}
}
