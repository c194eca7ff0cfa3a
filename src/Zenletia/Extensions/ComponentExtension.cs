using UnityEngine;

namespace Zenletia
{
    /// <summary>
    /// Component lookup on game objects, for every part of the game (the play code calls it
    /// without importing Zenletia.Extensions).
    /// </summary>
    public static class ComponentExtension
    {
        public static T GetOrAddCompopent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
                component = go.AddComponent<T>();
            return component;
        }
    }
}
