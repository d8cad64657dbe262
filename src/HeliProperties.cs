/*
 * Serializable numeric ratings of a helicopter, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class HeliProperties
{
    public float Speed;
    public float Acceleration;
    public float Controls;
    public float Overall;
}
