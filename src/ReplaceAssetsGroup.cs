/*
 * A named GameObject array, marked Serializable so Unity can store it in a component.
 */
using UnityEngine;

[System.Serializable]
public class ReplaceAssetsGroup
{
    public string Name;
    public GameObject[] Objects;
}
