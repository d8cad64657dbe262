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

    /// <summary>
    /// Adds every T below the transform, at any depth, whose object is named name, or every T when
    /// name is null.
    /// </summary>
    public static void GetComponentInChildrenRecursivly<T>(Transform transform, string name, List<T> components) where T : Component
    {
        foreach (Transform child in transform)
        {
            if (name == null || child.name == name)
            {
                components.AddRange(child.GetComponents<T>());
            }
            GetComponentInChildrenRecursivly(child, name, components);
        }
    }
}
