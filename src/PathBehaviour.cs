/*
 * Component linking a CreatureModels asset, a path type and a model name.
 */
using System;
using UnityEngine;

public class PathBehaviour : MonoBehaviour {
	public enum PathType {
		Path,
		Random,
		PingPong,
	}

	public CreatureModels CreatureModels;
	public PathType Path;
	public string ModelName;
}
