/*
 * Wolf pack for a hunting structure, built like the boar version but with two idle clips. Each
 * wolf uses the first wolf model, caches the breathing and eating clip lengths, and starts both
 * clips at random points. On each ChangeAnim it cross-fades to one of the two clips in ping-pong
 * mode and sets the idle interval to that clip's length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient {
  public class ClientHuntingWolvesStructure : ClientHuntingAnimalStructure {

    public ClientHuntingWolvesStructure(ClientRealmState realmState, ClientGridCell cell)
      : base(realmState, cell) { }

    /// <summary>
    /// Group size limit of 4, against 12 for boars.
    /// </summary>
    protected override int MaxGroupSize { get { return 4; } }

    protected override HuntingAnimal CreateAnimal() {
      return new AnimatedHuntingWolf(ClientGridCell, ClientRealm.HuntingSettings.WolfModels[0], this, m_animals.Count, m_groupSize);
    }

    private class AnimatedHuntingWolf : HuntingAnimal {

      private enum WolfAnimType { Breathe, Eating, Count }
      private WolfAnimType m_animType;

      private readonly Dictionary<WolfAnimType, float> m_animationLengths = new Dictionary<WolfAnimType, float>();

      public AnimatedHuntingWolf(ClientGridCell cell, GameObject gameObject, ClientHuntingAnimalStructure structure, int animalIndex, int groupSize, HuntingAnimal previousState = null)
        : base(cell, gameObject, structure, animalIndex, groupSize, previousState) {
        m_animationLengths.Add(WolfAnimType.Eating, m_modelControl.AnimationGetLength("EatingGrass"));
        m_animationLengths.Add(WolfAnimType.Breathe, m_modelControl.AnimationGetLength("Breathe"));
        m_modelControl.AnimationSetTime("Breathe", m_modelControl.AnimationGetLength("Breathe") * UnityEngine.Random.Range(0f, 1f));
        m_modelControl.AnimationSetTime("EatingGrass", m_modelControl.AnimationGetLength("EatingGrass") * UnityEngine.Random.Range(0f, 1f));
      }

      protected override void ChangeAnim() {
        // Range(0, 2) yields 0 or 1; 0 gives Breathe and 1 gives Eating, so each clip is chosen
        // half the time.
        m_animType = UnityEngine.Random.Range(0, (int)WolfAnimType.Count) == 0 ? WolfAnimType.Breathe : WolfAnimType.Eating;
        switch (m_animType) {
          case WolfAnimType.Breathe:
            m_modelControl.AnimationCrossFade("Breathe");
            m_modelControl.AnimationSetWrap("Breathe", WrapMode.PingPong);
            m_modelControl.AnimationSetSpeed("Breathe", 1f);
            // The idle interval equals one clip length at speed 1; for example, a 3-second Breathe
            // clip gives 3 seconds.
            m_targetIdleInterval = m_animationLengths[WolfAnimType.Breathe] * 1f;
            break;
          case WolfAnimType.Eating:
            m_modelControl.AnimationCrossFade("EatingGrass");
            m_modelControl.AnimationSetWrap("EatingGrass", WrapMode.PingPong);
            m_modelControl.AnimationSetSpeed("EatingGrass", 1f);
            m_targetIdleInterval = m_animationLengths[WolfAnimType.Eating] * 1f;
            break;
        }
      }
    }
  }
}
