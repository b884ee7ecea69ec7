/*
 * Unity component that stores one integer index on its game object.
 */
using UnityEngine;

public class BattleIndex : MonoBehaviour
{
	public int Index;
}
