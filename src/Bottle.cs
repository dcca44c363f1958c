/*
 * Serializable set of objects for one bottle: its body, surface, substitute and debris.
 */
using UnityEngine;

[System.Serializable]
public class Bottle {
    public GameObject bottle;
    public GameObject bottleSurface;
    public GameObject bottleSubstitute;
    public GameObject[] bottleDebris;
}
