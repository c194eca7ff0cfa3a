using UnityEngine;

/// <summary>
/// Behaviour with no logic; it exists only to be attached to an object.
/// </summary>
public class WorldmapObjectModels : MonoBehaviour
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
