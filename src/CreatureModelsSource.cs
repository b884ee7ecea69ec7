/*
 * Serializable list of source creature entries, each pairing a prefab with a unique name, mirror
 * flag, behaviour settings and color palette.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreatureModelsSource : MonoBehaviour {

	[Serializable]
	public class Model {
		public GameObject Prefab;
		public string UniqueName;
		public bool Mirror;

		public CreatureModels.Behaviour Behaviour = new CreatureModels.Behaviour();
		public List<Color> Colors = new List<Color>();
	}

	public List<Model> Models = new List<Model>();
}
