using UnityEngine;

/// <summary>
/// The battle scene's own wind prefab component; the wind values themselves come from
/// Battle/ClientWindSettings.
/// </summary>
public class ClientBattleWindSetup : MonoBehaviour
{
}
