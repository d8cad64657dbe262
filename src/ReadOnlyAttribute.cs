/*
 * Empty marker attribute for serialized fields, with no data or behaviour of its own.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {
    
}
