/*
 * Marks a unit drop target and holds its X and Y; the drag item passes this component to
 * ReleaseDrag.
 */
using UnityEngine;

public class MilitaryUnitDragDropSurface : MonoBehaviour
{
	//
	// Fields
	//

	public int X;

	public int Y;
}
