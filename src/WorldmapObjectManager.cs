/*
 * Receives a drag callback with a pressed flag and a float value.
 */
using UnityEngine;

public class WorldmapObjectManager : MonoBehaviour
{
    public void OnDragStarted( bool pressed, float y ) 
    {
		if( pressed )
		{
		}
        else
        {
        }
    }
}
