/*
 * Drives one creature's sprite through the realm's shared ClientCreatureSprites. It keeps a
 * normalized model name, the current animation, elapsed time and speed, and each Update queues one
 * sprite at Position facing Rotation's yaw.
 */
using System;
using UnityEngine;

namespace KingdomsClient {
	public class ModelControl {

		public Vector3 Position { get; set; }
		public Quaternion Rotation { get; set; }

		public ModelControl(string nameModel) {
			// Strips the clone suffix and baby tag and maps 02 and 03 variants to 01, so
			// "Wolf02_baby(Clone)" becomes "Wolf01".
			m_nameModel = nameModel.Replace("(Clone)", string.Empty).Replace("02", "01").Replace("03", "01").Replace("_baby", string.Empty);
			ClientRealm clientRealm = Client.Instance.ActiveComponent as ClientRealm;
			m_sprites = clientRealm.ClientSpritesAnimals;
			m_color = m_sprites.GetColor(m_nameModel);
		}
		public void Destroy() {
		}
		public void SetParent(Transform parent) {
		}
		public bool AnimationHas(string name) {
			return m_sprites.HasAnimation(m_nameModel, name);
		}
		public bool AnimationIsPlaying(string name) {
			// Elapsed time is compared without the speed factor, so a looping animation reports
			// not playing after one length.
			if(m_nameAnimation == name && m_time < AnimationGetLength(name)) {
				return true;
			}
			return false;
		}
		public void AnimationPlay(string name) {
			m_time = 0f;
			m_nameAnimation = name;
		}
		public void AnimationCrossFade(string name) {
			m_time = 0f;
			m_nameAnimation = name;
		}
		public void AnimationSetWrap(string name, WrapMode wrap) {
		}
		public float AnimationGetLength(string name) {
			return m_sprites.GetAnimationLenght(m_nameModel, name);
		}
		public void AnimationSetTime(string name, float time) {
			m_time = time;
		}
		public void AnimationSetSpeed(string name, float speed) {
			m_speed = speed;
		}
		public void Update(float time) {
			m_time += Time.deltaTime;
			Vector3 position = Position;
			float ang = Rotation.eulerAngles.y;
			m_sprites.Add(m_color, Color.white, position, ang, m_nameModel, m_nameAnimation, m_time * m_speed);
		}
		
		ClientCreatureSprites m_sprites;

		/// <summary>
		/// Starts at 0, so until AnimationSetSpeed runs the sampled time stays 0 and the first
		/// frame shows.
		/// </summary>
		float m_speed;
		string m_nameModel;
		string m_nameAnimation;
		float m_time;
		Color m_color;
	}
}
