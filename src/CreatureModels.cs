/*
 * Holds serializable creature sprite data and the shared texture with its pixel size. Each model
 * has named animations whose frames index into its sprite list, along with sprite positions and
 * texture rects, a behaviour table and a color palette. InitMaps builds name lookups for the
 * models and their animations, and ReleaseMaps drops them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreatureModels : MonoBehaviour {

	[Serializable]
	public class Animation {
		public string Name;
		public List<int> Frames = new List<int>();
		public WrapMode Wrap;
		public float Lenght;
	}
	[Serializable]
	public class Sprite {
		public Vector2 Pos;
		public Rect Rect;
	}
	[Serializable]
	public class AniIndexPercentage {
		public int AniIndex;
		public int Percentage;
	}
	[Serializable]
	public class Behaviour {
		public int AniMove;
		public List<AniIndexPercentage> Actions = new List<AniIndexPercentage>();
	}
	[Serializable]
	public class Model {
		public string Name;
		public bool Mirror;

		public List<Animation> Animations = new List<Animation>();
		public Dictionary<string, Animation> AnimationsMap;

		public List<Sprite> Sprites = new List<Sprite>();

		public Behaviour Behaviour = new Behaviour();
		public List<Color> Colors = new List<Color>();
	}

	public List<Model> Models = new List<Model>();
	public Dictionary<string, Model> ModelsMap;
	public Texture Texture;
	public Vector2 TextureSize;

	public void InitMaps() {
		ModelsMap = new Dictionary<string, Model>();
		for(int i = 0; i < Models.Count; i++) {
			Model model = Models[i];
			model.AnimationsMap = new Dictionary<string, Animation>();
			for(int ii = 0; ii < model.Animations.Count; ii++) {
				Animation animation = model.Animations[ii];
				// If two animations share a name, the later one overwrites the earlier one in the
				// map, and the same holds for model names just below.
				model.AnimationsMap[animation.Name] = animation;
			}
			ModelsMap[model.Name] = model;
		}
	}
	public void ReleaseMaps() {
		ModelsMap = null;
		for(int i = 0; i < Models.Count; i++) {
			Model model = Models[i];
			model.AnimationsMap = null;
		}
	}
}
