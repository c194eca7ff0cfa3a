/*
 * Abstract block base whose subclasses build their own object and setup; touching stays off unless
 * overridden.
 */
using UnityEngine;
using Zenletia.Support;

public abstract class SpecialBlock : MonoBehaviour
{
    public virtual bool CanTouch
    {
        get
        {
            return false;
        }
    }

    public abstract GameObject CreateGameObject();
    public abstract void Initialize();
}
