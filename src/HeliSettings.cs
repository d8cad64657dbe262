/*
 * Serializable per-helicopter data: identifiers, mission and hangar prefabs, price, icon, type and
 * ratings.
 */
using UnityEngine;

[System.Serializable]
public class HeliSettings
{
    public string ID;
    public string Name;
    public GameObject MissionPrefab;
    public GameObject HangarPrefab;
    public int Price;
    public Sprite Icon;
    public HeliType HeliType;
    public HeliProperties Properties;
}
