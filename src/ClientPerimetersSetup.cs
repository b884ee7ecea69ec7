/*
 * Holds inspector references to perimeter prefabs: variation arrays and join pieces for slopes,
 * inner and outer walls and barricades, plus gatehouse variations and a bridge elevation piece.
 * The dashed string fields hold separator text only.
 */
using UnityEngine;

public class ClientPerimetersSetup : MonoBehaviour
{
    public GameObject[] SlopeVariationsE;
    public GameObject SlopeJoinTier1NW;
    public GameObject SlopeJoinTier1NWInverted;

    public GameObject[] InnerWallVariationsE;
	public GameObject InnerWallJoinTier1NW;

	public GameObject[] OuterWallVariationsE;
	public GameObject OuterWallJoinTier1NW;

    public GameObject[] GatehouseWallVariations;

    public GameObject BridgeWallElevation;

    public GameObject[] BarricadeVariationsE;
	public GameObject[] BarricadeJoins;


    //formatting helpers
    public string ___ = "-------------------";
    public string ______ = "-------------------";
    public string _________ = "-------------------";
    public string __________ = "-------------------";
}
