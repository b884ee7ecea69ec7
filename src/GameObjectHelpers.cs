using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;

public static class GameObjectHelpers
{
	/// <summary>
	/// Gives the object a new component of the source's type holding copies of the source's
	/// field values.
	/// </summary>
	public static Component CopyComponent(Component source, GameObject destination)
	{
		Component copy = destination.AddComponent(source.GetType());
		CopyComponent(source, copy);
		return copy;
	}

	/// <summary>
	/// Copies every field the source's type declares, public or not, into the destination, which
	/// must be of the same type or derived from it. Fields of Component and the engine classes
	/// above it are left alone.
	/// </summary>
	public static void CopyComponent(Component source, Component destination)
	{
		for (Type type = source.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				field.SetValue(destination, field.GetValue(source));
			}
		}
	}

	/// <summary>
	/// No renderer under the object, inactive ones included, casts or receives shadows.
	/// </summary>
	public static void RecursiveShadowsOff(this GameObject gameObject)
	{
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
		{
			renderer.shadowCastingMode = ShadowCastingMode.Off;
			renderer.receiveShadows = false;
		}
	}

	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	/// <summary>
	/// As SetLayerRecursively, but objects with a particle system keep their layer; their
	/// children are still set.
	/// </summary>
	public static void SetLayerRecursivelyExcludeParticles(GameObject gameObject, int layer)
	{
		if (gameObject.GetComponent<ParticleSystem>() == null)
		{
			gameObject.layer = layer;
		}
		foreach (Transform child in gameObject.transform)
		{
			SetLayerRecursivelyExcludeParticles(child.gameObject, layer);
		}
	}
}
