/*
 * Hunting ground that fills its group with up to five bears, each built from the first bear model.
 * Each bear caches its three clip lengths and starts every clip at a random point, so a group does
 * not move in step. On each ChangeAnim it switches at random to one looping clip and idles for one
 * length of that clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KingdomsClient
	{
	public class ClientHuntingBearsStructure : ClientHuntingAnimalStructure
		{
		#region public
		public ClientHuntingBearsStructure(ClientRealmState realmState, ClientGridCell cell) :
			base(realmState, cell)
			{
			}
		#endregion

		class AnimatedHuntingBear : HuntingAnimal
			{
			#region types
			enum BearAnimType
				{
				Grizzle,
				Breathe,
				Eating,
				Count
				}
			#endregion

			#region AnimationValues
			BearAnimType m_animType;
			/// <summary>
			/// Clip lengths are read once in the constructor, so ChangeAnim does not have to query
			/// the model each time.
			/// </summary>
			readonly Dictionary<BearAnimType,float> m_animationLengths = new Dictionary<BearAnimType,float>();
			#endregion

			public AnimatedHuntingBear(
				ClientGridCell cell, 
				GameObject gameObject, 
				ClientHuntingAnimalStructure structure, 
				int animalIndex, 
				int groupSize, 
				HuntingAnimal previousState = null)
				: base(
					cell,
					gameObject,
					structure,
					animalIndex,
					groupSize, 
					previousState)
				{
				m_animationLengths.Add(BearAnimType.Grizzle, m_modelControl.AnimationGetLength("grizzling"));
				m_animationLengths.Add(BearAnimType.Breathe, m_modelControl.AnimationGetLength("Breathe"));
				m_animationLengths.Add(BearAnimType.Eating, m_modelControl.AnimationGetLength("EatingGrass"));

				// vary animation progress on start
				m_modelControl.AnimationSetTime("grizzling", m_modelControl.AnimationGetLength("grizzling") * UnityEngine.Random.Range(0f, 1f));
				m_modelControl.AnimationSetTime("Breathe", m_modelControl.AnimationGetLength("Breathe") * UnityEngine.Random.Range(0f, 1f));
				m_modelControl.AnimationSetTime("EatingGrass", m_modelControl.AnimationGetLength("EatingGrass") * UnityEngine.Random.Range(0f, 1f));
				}

			protected override void ChangeAnim()
				{
				// Integer Random.Range excludes its upper bound, so only Grizzle, Breathe or
				// Eating is picked, each with equal chance, and the default case is never reached.
				m_animType = (BearAnimType)UnityEngine.Random.Range(0, (int)BearAnimType.Count);
				switch (m_animType)
					{
					case BearAnimType.Grizzle:
						m_modelControl.AnimationCrossFade("grizzling");
						m_modelControl.AnimationSetWrap("grizzling", WrapMode.Loop);
						m_modelControl.AnimationSetSpeed("grizzling", 1f);
						// The idle interval equals exactly one loop of the chosen clip.
						m_targetIdleInterval = m_animationLengths[BearAnimType.Grizzle] * 1;
						break;
					case BearAnimType.Breathe:
						m_modelControl.AnimationCrossFade("Breathe");
						m_modelControl.AnimationSetWrap("Breathe", WrapMode.Loop);
						m_modelControl.AnimationSetSpeed("Breathe", 1f);
						m_targetIdleInterval = m_animationLengths[BearAnimType.Breathe] * 1;
						break;
					case BearAnimType.Eating:
						m_modelControl.AnimationCrossFade("EatingGrass");
						m_modelControl.AnimationSetWrap("EatingGrass", WrapMode.Loop);
						m_modelControl.AnimationSetSpeed("EatingGrass", 1f);
						m_targetIdleInterval = m_animationLengths[BearAnimType.Eating] * 1;
						break;
					default:
						break;
					}
				}
			}

		#region protected
		protected override int MaxGroupSize { get { return 5; } }

		protected override ClientHuntingAnimalStructure.HuntingAnimal CreateAnimal()
			{
			// m_animals.Count becomes the new bear's index, so bears are numbered in the order
			// they are created.
			return new AnimatedHuntingBear(
				ClientGridCell, 
				ClientRealm.HuntingSettings.BearModels[0], 
				this, 
				m_animals.Count, 
				m_groupSize);
			}
		#endregion
		}
	}
