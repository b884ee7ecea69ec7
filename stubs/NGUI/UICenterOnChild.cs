// Stand-in for NGUI's UICenterOnChild (NGUI 3.x UI library: centres a scroll view on one child):
// not its code. It keeps the centred child and reports each change.
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	/// <summary>Called after the centred child changes (the game's addition to NGUI).</summary>
	public Action onCenterItemChanged;

	public GameObject centeredObject { get; private set; }

	public void CenterOn(Transform target, bool immediate)
	{
		centeredObject = target != null ? target.gameObject : null;
		if (onCenterItemChanged != null)
		{
			onCenterItemChanged();
		}
	}
}
