/*
 * Holds an inspector-edited color array, which starts with five entries.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientCellLevelColorsSetup : MonoBehaviour
{
    public Color[] Colors = new Color[5];
}
