/*
 * Serializable per-level data: identifiers, image, required helicopter, base reward and three ad
 * rewards.
 */
using UnityEngine;

[System.Serializable]
public class LevelSettings
{
    public string ID;
    public Sprite Image;
    public string Level;
    public string RequiredHeli;
    public int Reward;
    public int Ad1Reward;
    public int Ad2Reward;
    public int Ad3Reward;
}
