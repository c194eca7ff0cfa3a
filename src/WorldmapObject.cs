using UnityEngine;

/// <summary>
/// Behaviour with no logic; it only marks an object on the world map.
/// </summary>
public class WorldmapObject : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
