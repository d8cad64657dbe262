using UnityEngine;
using System.Collections.Generic;

public static partial class ComponentExtensions
{
    /// <summary>
    /// Returns the collected matches as an array. name is passed through unchanged and defaults to
    /// null.
    /// </summary>
    public static T[] GetComponentsInChildrenRecursivly<T>(this Component component, string name = null) where T : Component
    {
        var components = new List<T>();
        GetComponentInChildrenRecursivly(component.transform, name, components);
        return components.ToArray();
    }
}
