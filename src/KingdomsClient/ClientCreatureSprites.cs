/*
 * Batches creature sprites into two dynamic meshes each frame, one for shadows and one for the
 * coloured sprites. The constructor turns CreatureModels data into per-model animations and
 * precomputed quad corner offsets. Callers queue sprites with Add, which uses GetSpriteIndex to
 * pick a frame and view direction and stores them in a fixed buffer. Update rebuilds the shadow
 * mesh and then the colour mesh from that buffer and empties it, so all Adds for a frame must come
 * before Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KingdomsClient {
	public class ClientCreatureSprites {
		const float Scale = 0.6f;

		public class Sprite {
			public Vector3 Offset;
			public Vector2 Size;
			/// <summary>
			/// UV corners in the order bottom-left, top-left, top-right, bottom-right, matching the
			/// vertex order used in CreateSpriteMesh.
			/// </summary>
			public readonly Vector2[] Coords = new Vector2[4];
			/// <summary>
			/// Corner offsets from the sprite position, with 0-3 for the normal view and 4-7 for
			/// the flipped view, in the same corner order as Coords.
			/// </summary>
			public readonly Vector2[] Distances = new Vector2[8];
		}
		public class Animation {
			public int[] Frames;
			public WrapMode Wrap;
			public float Lenght;
		}
		public class Model {
			public Sprite[] Sprites;
			public CreatureModels.Model CreatureModel;

			public readonly Dictionary<string, Animation> Animations = new Dictionary<string, Animation>();
		}
		private struct SpritePos {
			public Vector3 Pos;
			public Sprite Sprite;
			public Color Color1;
			public Color Color2;

			public float Scale;
			public bool Shadow;
			public bool Flip;
		}

		/// <summary>
		/// Shares the other instance's model dictionary, so both see the same Model objects, but
		/// builds its own meshes with a fixed shader and the given render queue.
		/// </summary>
		public ClientCreatureSprites(ClientCreatureSprites clientCreatureSprites, CreatureModels creatureModels, int queue) {
			m_models = clientCreatureSprites.Models;
			Init(creatureModels, "TWD_Battle/UnlitSpriteColour", queue);
		}
		public ClientCreatureSprites(CreatureModels creatureModels, string shaderName) {
			// With no CreatureModels no meshes are created, so CreateSpriteMesh still builds its
			// arrays but has nothing to upload them to.
			if(creatureModels) {
				Vector2 textureSize = creatureModels.TextureSize;
				foreach(var model in creatureModels.Models) {
					string name = model.Name;
					// For a repeated model name the first CreatureModel is kept, while animations
					// merge by name and the sprite array is replaced by the later entry.
					if(!m_models.ContainsKey(name)) {
						m_models[name] = new Model();
						m_models[name].CreatureModel = model;
					}
					var animations = m_models[name].Animations;
					foreach(var animation in model.Animations) {
						animations[animation.Name] = new Animation();
						animations[animation.Name].Wrap = animation.Wrap;
						animations[animation.Name].Lenght = animation.Lenght;
						animations[animation.Name].Frames = animation.Frames.ToArray();
					}

					// Allocated at six times the source count, but only indices below Count are
					// filled here and the rest stay null.
					m_models[name].Sprites = new Sprite[model.Sprites.Count * 6];
					for(int i = 0; i < model.Sprites.Count; i++) {
						CreatureModels.Sprite sprite = model.Sprites[i];

						Sprite dst = new Sprite();
						// Example: with Pos.x 100 the normal offset x is -5.4, and the flipped
						// offset set below is (100 - 256) * 0.054 = -8.424. Size is the rect's
						// pixel size times the same factor.
						dst.Offset = new Vector3(-sprite.Pos.x, sprite.Pos.y, 0) * 0.054000005f;
						// Rect is in normalized texture coordinates, which is why Size multiplies
						// by the texture's pixel size and Coords use the values directly as UVs.
						Vector4 r = new Vector4(sprite.Rect.min.x, sprite.Rect.min.y, sprite.Rect.max.x, sprite.Rect.max.y);
						dst.Size = new Vector2((r.z - r.x) * textureSize.x, (r.w - r.y) * textureSize.y) * 0.054000005f;
						dst.Coords[0] = new Vector2(r.x, r.y);
						dst.Coords[1] = new Vector2(r.x, r.w);
						dst.Coords[2] = new Vector2(r.z, r.w);
						dst.Coords[3] = new Vector2(r.z, r.y);
						dst.Distances[0] = new Vector2(dst.Offset.x - dst.Size.x * 0.5f, dst.Offset.y - dst.Size.y * 0.5f);
						dst.Distances[1] = new Vector2(dst.Offset.x - dst.Size.x * 0.5f, dst.Offset.y + dst.Size.y * 0.5f);
						dst.Distances[2] = new Vector2(dst.Offset.x + dst.Size.x * 0.5f, dst.Offset.y + dst.Size.y * 0.5f);
						dst.Distances[3] = new Vector2(dst.Offset.x + dst.Size.x * 0.5f, dst.Offset.y - dst.Size.y * 0.5f);

						// Overwrites Offset, so after construction the field holds the
						// flipped-view offset.
						dst.Offset = new Vector3(sprite.Pos.x - 256, sprite.Pos.y, 0) * 0.054000005f;
						dst.Distances[4] = new Vector2(dst.Offset.x - dst.Size.x * 0.5f, dst.Offset.y - dst.Size.y * 0.5f);
						dst.Distances[5] = new Vector2(dst.Offset.x - dst.Size.x * 0.5f, dst.Offset.y + dst.Size.y * 0.5f);
						dst.Distances[6] = new Vector2(dst.Offset.x + dst.Size.x * 0.5f, dst.Offset.y + dst.Size.y * 0.5f);
						dst.Distances[7] = new Vector2(dst.Offset.x + dst.Size.x * 0.5f, dst.Offset.y - dst.Size.y * 0.5f);

						m_models[name].Sprites[i] = dst;
					}
				}
				Init(creatureModels, shaderName);
			}
		}
		public Dictionary<string, Model> Models { get { return m_models; } }
		public void Destroy() {
			UnityEngine.Object.Destroy(m_goMesh);
			UnityEngine.Object.Destroy(m_goShadow);
		}
		/// <summary>
		/// Returns 0 when the animation is missing. Otherwise it returns a 1-based sprite index,
		/// which is negative when the sprite must be drawn mirrored; Add decodes this.
		/// </summary>
		public int GetSpriteIndex(Model model, string animationName, float ang, float time) {
			if(animationName != null && model.Animations.ContainsKey(animationName)) {
				Animation animation = model.Animations[animationName];
				float length = animation.Lenght;
				// Mathf.Repeat wraps time into one cycle, so for a 2 s animation a time of 5 gives
				// 1 / 2 = 0.5.
				float normalizedTime = Mathf.Repeat(time, length) / length;
				// Multiplies by Length so each frame gets an equal share of the cycle.
				int frame = Mathf.Min((int)(normalizedTime * animation.Frames.Length), animation.Frames.Length - 1);
				// Splits the angle into six 60 degree sectors, with sector 0 centred on 90. For
				// example, ang 90 gives (750 % 360) / 60 = 0, ang 180 gives 2 and ang 0 gives 5.
				// The + 720 keeps the dividend non-negative for angles above -660.
				int index = ((int)(ang - 90.0f + 30.0f + 720) % 360) / 60;

				// Mirrored models have only three views: sectors 0, 1 and 5 map to views 0, 1 and
				// 2, while sectors 2, 3 and 4 reuse views 1, 0 and 2 flipped.
				if(model.CreatureModel.Mirror) {
					if(index > 1 && index < 5) {
						int idx = 2 - ((index + 1) % 3);
						index = (idx + 2) % 3;
						return -(1 + animation.Frames[frame] + index);
					} else {
						index = index % 3;
					}
				}
				return 1 + animation.Frames[frame] + index;
			}
			return 0;
		}
		/// <summary>
		/// A spriteIndex of 0 queues nothing, and a negative value sets Flip and is negated before
		/// the 1-based lookup. Callers must keep to at most 16384 Adds between Resets, the size of
		/// m_spritesPos.
		/// </summary>
		public void Add(Model model, int spriteIndex, Vector3 position, Color color1, Color color2, float scale = 1, bool shadow = true) {
			if(spriteIndex != 0) {
				if(spriteIndex < 0) {
					spriteIndex = -spriteIndex;
					m_spritesPos[m_spritePosIndex].Flip = true;
				} else {
					m_spritesPos[m_spritePosIndex].Flip = false;
				}
				m_spritesPos[m_spritePosIndex].Sprite = model.Sprites[spriteIndex - 1];
				m_spritesPos[m_spritePosIndex].Pos = position;
				m_spritesPos[m_spritePosIndex].Color1 = color1;
				m_spritesPos[m_spritePosIndex].Color2 = color2;
				m_spritesPos[m_spritePosIndex].Scale = scale;
				m_spritesPos[m_spritePosIndex].Shadow = shadow;
				m_spritePosIndex++;
			}
		}
		public void Add(Color color1, Color color2, Vector3 position, float ang, string modelName, string animationName, float time, float scale = 1, bool shadow = true) {
			if(m_models.ContainsKey(modelName)) {
				Model model = m_models[modelName];
				int spriteIndex = GetSpriteIndex(model, animationName, ang, time);
				Add(model, spriteIndex, position, color1, color2, scale, shadow);
			}
		}
		public Color GetColor(string modelName) {
			if(m_models.ContainsKey(modelName)) {
				CreatureModels.Model model = m_models[modelName].CreatureModel;
				// Picks a random palette entry on every call, and falls back to white for an empty
				// palette or an unknown model.
				return model.Colors.Count > 0 ? model.Colors[UnityEngine.Random.Range(0, model.Colors.Count)] : Color.white;
			}
			return Color.white;
		}
		public float GetAnimationLenght(string modelName, string animationName) {
			if(m_models.ContainsKey(modelName)) {
				Model model = m_models[modelName];
				if(animationName != null && model.Animations.ContainsKey(animationName)) {
					Animation animation = model.Animations[animationName];
					return animation.Lenght;
				}
			}
			return 0f;
		}
		public bool HasAnimation(string modelName, string animationName) {
			if(m_models.ContainsKey(modelName)) {
				Model model = m_models[modelName];
				if(animationName != null && model.Animations.ContainsKey(animationName)) {
					return true;
				}
			}
			return false;
		}
		public void CreateSpriteMesh(bool shadow) {
			// Arrays are sized for every queued sprite. In the shadow pass, skipped sprites leave
			// zeroed vertices and triangle indices that all point at vertex 0, so they draw
			// nothing.
			Vector3[] vertices = new Vector3[m_spritePosIndex * 4];
			Vector2[] uv = new Vector2[m_spritePosIndex * 4];
			Color[] colors = new Color[m_spritePosIndex * 4];
			Vector4[] tangents = new Vector4[m_spritePosIndex * 4];
			int[] triangles = new int[m_spritePosIndex * 6];

			Transform trans = Camera.main.transform;

			Vector3 up, down, right, left;
			// Bottom vertices 0 and 3 use right and down, and top vertices 1 and 2 use left and
			// up. For shadows both vertical axes are world forward, which lays the quad flat, and
			// the top edge runs along world x at 0.8 instead of along the camera's right.
			if(shadow) {
				down = new Vector3(0, 0, 1);
				up = m_shadowUp;
				right = trans.right;
				left = m_shadowRight;
			} else {
				down = new Vector3(0, 1, 0);
				// The sprite's base rises along world up, and its top leans toward the camera's
				// up, shortened to 0.9.
				up = (trans.up + new Vector3(0, 1, 0)).normalized * 0.9f;
				right = trans.right;
				left = trans.right;
			}

			for(int i = 0; i < m_spritePosIndex; i++) {
				if(shadow && !m_spritesPos[i].Shadow) continue;

				Sprite sprite = m_spritesPos[i].Sprite;
				Vector3 pos = m_spritesPos[i].Pos;
				Color color1 = m_spritesPos[i].Color1;
				Color color2 = m_spritesPos[i].Color2;
				float scale = m_spritesPos[i].Scale;
				int j = i * 4;
				int k = i * 6;

				triangles[k + 0] = j + 0;
				triangles[k + 1] = j + 1;
				triangles[k + 2] = j + 2;
				triangles[k + 3] = j + 0;
				triangles[k + 4] = j + 2;
				triangles[k + 5] = j + 3;
				// Flipped sprites use the flipped corner offsets and take the UV corners in
				// reverse order, which mirrors the image horizontally.
				if(m_spritesPos[i].Flip) {
					vertices[j + 0] = pos + sprite.Distances[4].x * scale * right + sprite.Distances[4].y * scale * down;
					vertices[j + 1] = pos + sprite.Distances[5].x * scale * left + sprite.Distances[5].y * scale * up;
					vertices[j + 2] = pos + sprite.Distances[6].x * scale * left + sprite.Distances[6].y * scale * up;
					vertices[j + 3] = pos + sprite.Distances[7].x * scale * right + sprite.Distances[7].y * scale * down;
					uv[j + 3] = sprite.Coords[0];
					uv[j + 2] = sprite.Coords[1];
					uv[j + 1] = sprite.Coords[2];
					uv[j + 0] = sprite.Coords[3];
				} else {
					vertices[j + 0] = pos + sprite.Distances[0].x * scale * right + sprite.Distances[0].y * scale * down;
					vertices[j + 1] = pos + sprite.Distances[1].x * scale * left + sprite.Distances[1].y * scale * up;
					vertices[j + 2] = pos + sprite.Distances[2].x * scale * left + sprite.Distances[2].y * scale * up;
					vertices[j + 3] = pos + sprite.Distances[3].x * scale * right + sprite.Distances[3].y * scale * down;
					uv[j + 0] = sprite.Coords[0];
					uv[j + 1] = sprite.Coords[1];
					uv[j + 2] = sprite.Coords[2];
					uv[j + 3] = sprite.Coords[3];
				}

				colors[j + 0] = color1;
				colors[j + 1] = color1;
				colors[j + 2] = color1;
				colors[j + 3] = color1;

				// Color2 travels in the tangent channel through Color's implicit conversion to
				// Vector4.
				tangents[j + 0] = color2;
				tangents[j + 1] = color2;
				tangents[j + 2] = color2;
				tangents[j + 3] = color2;
			}
			Mesh mesh;
			if(shadow) {
				// No mesh means the game object was never created or has been destroyed, and the
				// arrays built above are then discarded.
				mesh = m_goShadow ? m_goShadow.GetComponent<MeshFilter>().mesh : null;
			} else {
				mesh = m_goMesh ? m_goMesh.GetComponent<MeshFilter>().mesh : null;
			}
			if(mesh) {
				mesh.Clear();
				mesh.vertices = vertices;
				mesh.normals = new Vector3[vertices.Length];
				mesh.uv = uv;
				mesh.colors = colors;
				mesh.tangents = tangents;
				mesh.triangles = triangles;
			}
		}
		GameObject m_goMesh;
		GameObject m_goShadow;

		int m_spritePosIndex = 0;

		readonly Dictionary<string, Model> m_models = new Dictionary<string, Model>();
		readonly SpritePos[] m_spritesPos = new SpritePos[16384];
		/// <summary>
		/// After the 1.2 factor these give local positions of (6.84, -6.36, -1.2) for the colour
		/// object and (6.84, 0.996, -8.568) for the shadow object.
		/// </summary>
		readonly Vector3 m_offsetColorPos = new Vector3(5.7f, -5.3f, -1f) * Scale * 2f;
		readonly Vector3 m_offsetShadowPos = new Vector3(5.7f, 0.83f, -7.14f) * Scale * 2f;
		readonly Vector3 m_shadowUp = Vector3.forward;
		readonly Vector3 m_shadowRight = Vector3.right * 0.8f;

		public void Reset() {
			m_spritePosIndex = 0;
		}
		/// <summary>
		/// Call once per frame after all Adds; sprites added after this call appear in the next
		/// frame's meshes.
		/// </summary>
		public void Update() {
			CreateSpriteMesh(true);
			CreateSpriteMesh(false);
			Reset();
		}
		void Init(CreatureModels creatureModels, string shaderName, int queue = -1) {
			Texture texture = creatureModels.Texture;
			// shadow
			{
				m_goShadow = new GameObject("CreaturesShadow");
				m_goShadow.AddComponent<MeshFilter>();
				m_goShadow.transform.localPosition = m_offsetShadowPos;
				MeshRenderer meshRenderer = m_goShadow.AddComponent<MeshRenderer>();
				meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				meshRenderer.receiveShadows = false;
				// Copies the shared material, so shader, queue and colour changes stay on this
				// instance.
				meshRenderer.material = UnityEngine.Object.Instantiate(ClientRealm.ClientCreaturesMiscSettings.CreatureMaterial);
                meshRenderer.material.shader = Shader.Find("TWD_Battle/UnlitSpriteShadows");
				// A negative queue, which is the default, keeps the material's own render queue.
				// Otherwise the shadow gets queue and the colour mesh gets queue + 1, so shadows
				// draw first.
				if(queue >= 0) {
					meshRenderer.material.renderQueue = queue;
				}
				meshRenderer.material.SetTexture("_MainTex", texture);
				meshRenderer.material.SetColor("_Color", new Color(0, 0, 0, 0.7f));
			}
			// base mesh
			{
				m_goMesh = new GameObject("Creatures");
				m_goMesh.AddComponent<MeshFilter>();
				m_goMesh.transform.localPosition = m_offsetColorPos;
				MeshRenderer meshRenderer = m_goMesh.AddComponent<MeshRenderer>();
				meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				meshRenderer.receiveShadows = false;
                meshRenderer.material = UnityEngine.Object.Instantiate(ClientRealm.ClientCreaturesMiscSettings.CreatureMaterial);
                meshRenderer.material.shader = Shader.Find(shaderName);
				if(queue >= 0) {
					meshRenderer.material.renderQueue = queue + 1;
				}
				meshRenderer.material.SetTexture("_MainTex", texture);
			}
		}
	}
}
