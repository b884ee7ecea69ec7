/*
 * Boar herd for a hunting structure. The structure builds each boar from the first boar model in
 * the realm's hunting settings. The boar's constructor caches the lengths of its three idle clips
 * and starts each clip at a random point, so boars created together do not move in step. Each time
 * ChangeAnim runs, the boar picks one of the three clips at random, cross-fades to it in ping-pong
 * mode and sets the idle interval from the cached length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient {
  public class ClientHuntingBoarsStructure : ClientHuntingAnimalStructure {

    public ClientHuntingBoarsStructure(ClientRealmState realmState, ClientGridCell cell)
      : base(realmState, cell) {}

    /// <summary>
    /// Group size limit of 12 for boars; the wolf structure returns 4.
    /// </summary>
    protected override int MaxGroupSize { get { return 12; } }

    protected override HuntingAnimal CreateAnimal() {
      // The current m_animals count becomes the new boar's index. Only the first entry of
      // BoarModels is used, so every boar shares one model.
      return new AnimatedHuntingBoar(ClientGridCell, ClientRealm.HuntingSettings.BoarModels[0], this, m_animals.Count, m_groupSize);
    }

    private class AnimatedHuntingBoar : HuntingAnimal {

      private enum BoarAnimType { Bleat, Breathe, Eating, Count }
      private BoarAnimType m_animType;
      private readonly Dictionary<BoarAnimType, float> m_animationLengths = new Dictionary<BoarAnimType, float>();

      public AnimatedHuntingBoar(ClientGridCell cell, GameObject gameObject, ClientHuntingAnimalStructure structure, int animalIndex, int groupSize, HuntingAnimal previousState = null)
        : base(cell, gameObject, structure, animalIndex, groupSize, previousState) {
        m_animationLengths.Add(BoarAnimType.Bleat, m_modelControl.AnimationGetLength("Bleat"));
        m_animationLengths.Add(BoarAnimType.Breathe, m_modelControl.AnimationGetLength("Breathe"));
        m_animationLengths.Add(BoarAnimType.Eating, m_modelControl.AnimationGetLength("EatingGrass"));
        m_modelControl.AnimationSetTime("Bleat", m_modelControl.AnimationGetLength("Bleat") * UnityEngine.Random.Range(0f, 1f));
        m_modelControl.AnimationSetTime("Breathe", m_modelControl.AnimationGetLength("Breathe") * UnityEngine.Random.Range(0f, 1f));
        m_modelControl.AnimationSetTime("EatingGrass", m_modelControl.AnimationGetLength("EatingGrass") * UnityEngine.Random.Range(0f, 1f));
      }

      protected override void ChangeAnim() {
        // Range with int bounds excludes the upper bound, so values 0 to 2 map to Bleat, Breathe
        // or Eating with equal odds, and Count is never picked.
        m_animType = (BoarAnimType)UnityEngine.Random.Range(0, (int)BoarAnimType.Count);
        switch (m_animType) {
          case BoarAnimType.Bleat:
            m_modelControl.AnimationCrossFade("Bleat");
            m_modelControl.AnimationSetWrap("Bleat", WrapMode.PingPong);
            m_modelControl.AnimationSetSpeed("Bleat", 1f);
            // The idle interval is one clip length at speed 1; for example, a 2-second Bleat clip
            // gives 2 seconds.
            m_targetIdleInterval = m_animationLengths[BoarAnimType.Bleat] * 1f;
            break;
          case BoarAnimType.Breathe:
            m_modelControl.AnimationCrossFade("Breathe");
            m_modelControl.AnimationSetWrap("Breathe", WrapMode.PingPong);
            m_modelControl.AnimationSetSpeed("Breathe", 1f);
            m_targetIdleInterval = m_animationLengths[BoarAnimType.Breathe] * 1f;
            break;
          case BoarAnimType.Eating:
            m_modelControl.AnimationCrossFade("EatingGrass");
            m_modelControl.AnimationSetWrap("EatingGrass", WrapMode.PingPong);
            m_modelControl.AnimationSetSpeed("EatingGrass", 1f);
            m_targetIdleInterval = m_animationLengths[BoarAnimType.Eating] * 1f;
            break;
        }
      }
    }
  }
}
