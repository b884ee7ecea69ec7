// Stand-in for NGUI's NGUITools (NGUI 3.x UI library: helpers on the object hierarchy): not its
// code. They work on the engine stand-in's GameObjects.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	/// <summary>Whether the object is active in the hierarchy.</summary>
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>A copy of the prefab under the parent, named as the prefab, at the parent's origin and on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			Place(parent, go);
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Moves an existing object under the parent, at the parent's origin.</summary>
	public static void AddExistingChild(GameObject parent, GameObject child)
	{
		Place(parent, child);
	}

	/// <summary>Detaches the object from its parent at once, then destroys it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
		{
			Object.DestroyImmediate(obj);
		}
	}

	/// <summary>Puts the object and everything below it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			SetLayer(go.transform.GetChild(i).gameObject, layer);
		}
	}

	private static void Place(GameObject parent, GameObject child)
	{
		Transform t = child.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}
}
