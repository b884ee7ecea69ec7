/*
 * Plays sound-engine events in step with a soldier's animations. On each frame-step,
 * FramestepUpdate first posts release and fire events whenever the view's projectile counter has
 * risen. It then takes the enabled animation state with the highest weight, looks up that state's
 * tag table by name, and posts an event for each tag whose time falls inside the span just played.
 * Impact tags pick their event from the unit's weapon and the enemy's shield and armour, and
 * bodyfall tags add the ground type to the event name. Initialise must run before FramestepUpdate,
 * because it supplies the view, the tag tables and the ground type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace KingdomsClient
{

    public class AnimationSound : MonoBehaviour
    {

        /// <summary>
        /// Sound timing for one animation clip: whether its time wraps, the length used to wrap it,
        /// and the tags to fire within it.
        /// </summary>
        public class Data
        {

            /// <summary>
            /// One point in a clip's time at which a sound of the given type is posted.
            /// </summary>
            public class Tag
            {
                /// <summary>
                /// Uses the same units and origin as AnimationState.time, since FramestepUpdate
                /// compares it directly against the clip time of the current step.
                /// </summary>
                public float time;
                public TagType type;
            }


            public bool loop;
            public float length;
            /// <summary>
            /// Iterated in full on every step, so the tags need not be sorted and may share a time,
            /// in which case each of them posts its event.
            /// </summary>
            public Tag[] tags;

            public Data(bool _loop, float _length, Tag[] _tags)
            {
                loop = _loop;
                length = _length;
                tags = _tags;
            }

        }


        /// <summary>
        /// Which sound a tag triggers. Impact types resolve to an event from combat state at fire
        /// time, bodyfall types from armour and ground, and each vocal type maps to one fixed
        /// event.
        /// </summary>
        public enum TagType
        {
            WeaponImpact,
            ShieldImpact,
            Punch,
            BodyfallHuman,
            BodyfallHorse,
            VocalHumanCheer,
            VocalHumanTaunt,
            VocalHumanMeleeSwing,
            VocalHumanWinded,
            VocalHumanOnFire,
            VocalHumanOnFireLong,
            VocalHumanKnockedFlying,
            VocalHumanDeath,
            VocalHorseSnort,
            VocalHorseDeath
        }


        /// <summary>
        /// The source of the projectile counter, the Animation component that is sampled, and the
        /// unit and melee model that impact sounds read.
        /// </summary>
        public SoldierView mView;
        /// <summary>
        /// The projectile count already answered with release sounds, so a shot is voiced only
        /// once.
        /// </summary>
        int mLastProjectile;

        /// <summary>
        /// Keyed by AnimationState name. An animation with no entry plays no tag sounds.
        /// </summary>
        public Dictionary<string, Data> mAnimationData;

        /// <summary>
        /// The name of the dominant animation at the last step that found one. A change triggers a
        /// new lookup and the wider first-step window.
        /// </summary>
        string mCurrentAnim;
        /// <summary>
        /// Null while the current animation has no entry, which skips tag processing until the
        /// animation changes.
        /// </summary>
        Data mCurrentData;
        /// <summary>
        /// Added in Start and destroyed in OnDisable.
        /// </summary>
        AkGameObj mGameObjectTracker;
        /// <summary>
        /// Its enum name, in lower case, ends the bodyfall event names.
        /// </summary>
        AkAmbientSoundSettings.GroundType mGroundType;

        void Start()
        {
            // Registers this game object with the sound engine, so the PostEvent calls below have
            // an emitter to target.
            mGameObjectTracker = gameObject.AddComponent<AkGameObj>();
        }


        /// <summary>
        /// Must be called before the first FramestepUpdate, which dereferences mView and
        /// mAnimationData without checks.
        /// </summary>
        public void Initialise(SoldierView view, Dictionary<string, Data> data, AkAmbientSoundSettings.GroundType groundType)
        {
            mView = view;
            mAnimationData = data;
            // Takes the counter's present value as the baseline, so shots fired before
            // initialisation produce no release sound.
            mLastProjectile = mView.ProjectileCounter;
            mGroundType = groundType;
        }


        public void StopSounds()
        {
            // Posts one stop event on this object. Which sounds it halts depends on the sound
            // engine project, not on this class.
            AkSoundEngine.PostEvent("battle_animation_stop_sounds", gameObject);
        }


        void OnDisable()
        {
            // Removes the tracker added in Start.
            UnityEngine.Object.Destroy(mGameObjectTracker);
        }


        /// <summary>
        /// deltaRealtime is the time since the previous call, in the units of AnimationState.time.
        /// It sets how far back the tag window reaches.
        /// </summary>
        public void FramestepUpdate(float deltaRealtime)
        {
            // fire anim special case
            if (mView.ProjectileCounter > mLastProjectile)
            {
                // Jumps straight to the current count, so a rise of several shots in one step
                // still posts each event once. For example, going from 3 to 5 posts a single pair.
                mLastProjectile = mView.ProjectileCounter;

                // Arrows and bolts post a release sound and a fire sound, javelins post only a
                // fire sound, and any other projectile type is silent.
                switch(mView.Model.Unit.RangeProjectileType)
                {
                    case ProjectileType.Arrow:              AkSoundEngine.PostEvent("battle_animation_bow_release", gameObject);
                                                            AkSoundEngine.PostEvent("battle_projectile_arrow_fire", gameObject); break;
                    case ProjectileType.FlamingArrow:       AkSoundEngine.PostEvent("battle_animation_bow_release", gameObject);
                                                            AkSoundEngine.PostEvent("battle_projectile_arrow_flaming_fire", gameObject); break;
                    case ProjectileType.Javelin:            AkSoundEngine.PostEvent("battle_projectile_javelin_fire", gameObject); break;
                    case ProjectileType.CrossbowBolt:       AkSoundEngine.PostEvent("battle_animation_crossbow_release", gameObject);
                                                            AkSoundEngine.PostEvent("battle_projectile_bolt_fire", gameObject); break;
                    default: break;
                }
            }

            // Starting at -1 lets any enabled state win, even one at zero weight. Because the test
            // is strict, ties keep the first state enumerated.
            AnimationState referenceAnim = null;
            float refWeight = -1;

            // Without an Animation component no reference is found, and the method ends after the
            // projectile sounds.
            if (mView.Transform.gameObject.GetComponent<Animation>())
            {
                foreach (AnimationState state in mView.Transform.gameObject.GetComponent<Animation>())
                {
                    if (state.enabled && state.weight > refWeight)
                    {
                        referenceAnim = state;
                        refWeight = state.weight;
                    }
                }
            }

            // Returning here leaves mCurrentAnim unchanged, so a brief gap with no playing state
            // does not count as a switch when the same animation resumes.
            if (referenceAnim == null || referenceAnim.name.Length == 0) return;

            float shift = 0;

            // The dominant animation differs from the previous step, either because a new clip
            // started or because weights shifted between blended clips.
            if (mCurrentAnim != referenceAnim.name)
            {
                // Start new anim

                mCurrentAnim = referenceAnim.name;

                // Unknown names still update mCurrentAnim, so the failed lookup is not repeated on
                // every step.
                if (mAnimationData.ContainsKey(referenceAnim.name))
                {
                    mCurrentData = mAnimationData[referenceAnim.name];
                }
                else
                {
                    mCurrentData = null;
                }

                // On a switch, the window reaches half a second further back, so tags the new clip
                // has already passed are still fired. For example, with time 0.2 and delta 0.03,
                // prev becomes 0.2 - 0.03 - 0.5 = -0.33, so tags in (-0.33, 0.2] fire.
                shift = 0.5f;
            }

            // Set above for a new animation, or kept from an earlier step when the animation is
            // unchanged.
            if (mCurrentData == null) return;

            // A looping clip's time keeps growing past its length, so the modulo folds it into one
            // cycle. For example, a time of 5.3 with length 2 gives 1.3. Looping clips therefore
            // need a positive length, while non-looping clips use the raw time.
            float current = mCurrentData.loop ? referenceAnim.time % mCurrentData.length : referenceAnim.time;
            // Can be negative just after a clip starts or wraps. With the shift it can be more
            // than half a second below zero.
            float prev = current - deltaRealtime - shift;

            foreach (Data.Tag tag in mCurrentData.tags)
            {
                if (current < prev)
                {
                    // In this branch a tag is skipped when its time lies in (current, prev], so it
                    // fires when it is at or before current or after prev.
                    if ((tag.time <= prev) && (tag.time > current)) continue;
                }
                else
                {
                    // A tag fires only when prev < time <= current. For example, with current
                    // 1.30, delta 0.05 and no shift, prev is 1.25, so a tag at 1.28 fires but a
                    // tag at 1.25 does not. Because the intervals are half-open, consecutive steps
                    // fire each tag once, provided delta matches the advance of the clip time.
                    if ((tag.time <= prev) || (tag.time > current)) continue;
                }

                switch (tag.type)
                {
                    case TagType.WeaponImpact:
                        {
                            // No sound unless the unit currently has an enemy.
                            if (mView.Model.Unit.CurrentState.Enemy != null)
                            {
                                // The weapon family chooses the event prefix, and any weapon type
                                // not listed is silent.
                                switch (mView.Model.Unit.ContactWeapon)
                                {
                                    case ContactWeaponType.Axe:
                                    case ContactWeaponType.GreatAxe:
                                        {
                                            // A shield sound is posted only when the enemy has a
                                            // shield, a melee fight exists, and the pending attack
                                            // is not a kill. A killing blow or the lack of a fight
                                            // falls through to the enemy's armour instead, and
                                            // armour types not listed post nothing.
                                            if ((mView.Model.Unit.CurrentState.Enemy.Shield != ShieldType.None) && (mView.Model.MeleeFight != null) && !mView.Model.MeleeFight.CurrentState.PendingAttackIsKill)
                                            {
                                                AkSoundEngine.PostEvent("battle_weapon_axe_impact_shield", gameObject);
                                            }
                                            else
                                            {
                                                switch (mView.Model.Unit.CurrentState.Enemy.Armour)
                                                {
                                                    case ArmourType.Cloth: AkSoundEngine.PostEvent("battle_weapon_axe_impact_cloth", gameObject); break;
                                                    case ArmourType.SoftLeather:
                                                    case ArmourType.HardLeather: AkSoundEngine.PostEvent("battle_weapon_axe_impact_leather", gameObject); break;
                                                    case ArmourType.ChainMail:
                                                    case ArmourType.ScaleArmour:
                                                    case ArmourType.SemiPlate: AkSoundEngine.PostEvent("battle_weapon_axe_impact_metal", gameObject); break;
                                                    default: break;
                                                }
                                            }
                                            break;
                                        }
                                    case ContactWeaponType.Mace:
                                    case ContactWeaponType.GreatMace:
                                        {
                                            // Same shield-then-armour choice as for axes, with
                                            // mace events.
                                            if ((mView.Model.Unit.CurrentState.Enemy.Shield != ShieldType.None) && (mView.Model.MeleeFight != null) && !mView.Model.MeleeFight.CurrentState.PendingAttackIsKill)
                                            {
                                                AkSoundEngine.PostEvent("battle_weapon_mace_impact_shield", gameObject);
                                            }
                                            else
                                            {
                                                switch (mView.Model.Unit.CurrentState.Enemy.Armour)
                                                {
                                                    case ArmourType.Cloth: AkSoundEngine.PostEvent("battle_weapon_mace_impact_cloth", gameObject); break;
                                                    case ArmourType.SoftLeather:
                                                    case ArmourType.HardLeather: AkSoundEngine.PostEvent("battle_weapon_mace_impact_leather", gameObject); break;
                                                    case ArmourType.ChainMail:
                                                    case ArmourType.ScaleArmour:
                                                    case ArmourType.SemiPlate: AkSoundEngine.PostEvent("battle_weapon_mace_impact_metal", gameObject); break;
                                                    default: break;
                                                }
                                            }
                                            break;
                                        }
                                    case ContactWeaponType.Staff:
                                    case ContactWeaponType.Spear:
                                        {
                                            // Staves share the spear events.
                                            if ((mView.Model.Unit.CurrentState.Enemy.Shield != ShieldType.None) && (mView.Model.MeleeFight != null) && !mView.Model.MeleeFight.CurrentState.PendingAttackIsKill)
                                            {
                                                AkSoundEngine.PostEvent("battle_weapon_spear_impact_shield", gameObject);
                                            }
                                            else
                                            {
                                                switch (mView.Model.Unit.CurrentState.Enemy.Armour)
                                                {
                                                    case ArmourType.Cloth: AkSoundEngine.PostEvent("battle_weapon_spear_impact_cloth", gameObject); break;
                                                    case ArmourType.SoftLeather:
                                                    case ArmourType.HardLeather: AkSoundEngine.PostEvent("battle_weapon_spear_impact_leather", gameObject); break;
                                                    case ArmourType.ChainMail:
                                                    case ArmourType.ScaleArmour:
                                                    case ArmourType.SemiPlate: AkSoundEngine.PostEvent("battle_weapon_spear_impact_metal", gameObject); break;
                                                    default: break;
                                                }
                                            }
                                            break;
                                        }
                                    // All four blade types share the sword events.
                                    case ContactWeaponType.Dagger:
                                    case ContactWeaponType.ShortSword:
                                    case ContactWeaponType.LongSword:
                                    case ContactWeaponType.GreatSword:
                                        {

                                            if ((mView.Model.Unit.CurrentState.Enemy.Shield != ShieldType.None) && (mView.Model.MeleeFight != null) && !mView.Model.MeleeFight.CurrentState.PendingAttackIsKill)
                                            {
                                                AkSoundEngine.PostEvent("battle_weapon_sword_impact_shield", gameObject);
                                            }
                                            else
                                            {
                                                switch (mView.Model.Unit.CurrentState.Enemy.Armour)
                                                {
                                                    case ArmourType.Cloth: AkSoundEngine.PostEvent("battle_weapon_sword_impact_cloth", gameObject); break;
                                                    case ArmourType.SoftLeather:
                                                    case ArmourType.HardLeather: AkSoundEngine.PostEvent("battle_weapon_sword_impact_leather", gameObject); break;
                                                    case ArmourType.ChainMail:
                                                    case ArmourType.ScaleArmour:
                                                    case ArmourType.SemiPlate: AkSoundEngine.PostEvent("battle_weapon_sword_impact_metal", gameObject); break;
                                                    default: break;
                                                }
                                            }
                                            break;

                                        }
                                    default: break;
                                }

                            }
                            break;
                        }
                    case TagType.ShieldImpact:
                        {
                            // Needs both an enemy and a shield on this unit itself. The enemy's
                            // shield and armour then pick the event by the same rule as weapon
                            // impacts.
                            if (mView.Model.Unit.CurrentState.Enemy != null && (mView.Model.Unit.Shield != ShieldType.None))
                            {
                                if ((mView.Model.Unit.CurrentState.Enemy.Shield != ShieldType.None) && (mView.Model.MeleeFight != null) && !mView.Model.MeleeFight.CurrentState.PendingAttackIsKill)
                                {
                                    AkSoundEngine.PostEvent("battle_shield_impact_shield", gameObject);
                                }
                                else
                                {
                                    switch (mView.Model.Unit.CurrentState.Enemy.Armour)
                                    {
                                        case ArmourType.Cloth: AkSoundEngine.PostEvent("battle_shield_impact_cloth", gameObject); break;
                                        case ArmourType.SoftLeather:
                                        case ArmourType.HardLeather: AkSoundEngine.PostEvent("battle_shield_impact_leather", gameObject); break;
                                        case ArmourType.ChainMail:
                                        case ArmourType.ScaleArmour:
                                        case ArmourType.SemiPlate: AkSoundEngine.PostEvent("battle_shield_impact_metal", gameObject); break;
                                        default: break;
                                    }
                                }
                            }
                            break;
                        }
                    case TagType.Punch:
                        {
                            if (mView.Model.Unit.CurrentState.Enemy != null)
                            {

                                // Same shield-then-armour choice as weapon impacts, but it needs
                                // no weapon type.
                                if ((mView.Model.Unit.CurrentState.Enemy.Shield != ShieldType.None) && (mView.Model.MeleeFight != null) && !mView.Model.MeleeFight.CurrentState.PendingAttackIsKill)
                                {
                                    AkSoundEngine.PostEvent("battle_punch_shield", gameObject);
                                }
                                else
                                {
                                    switch (mView.Model.Unit.CurrentState.Enemy.Armour)
                                    {
                                        case ArmourType.Cloth: AkSoundEngine.PostEvent("battle_punch_cloth", gameObject); break;
                                        case ArmourType.SoftLeather:
                                        case ArmourType.HardLeather: AkSoundEngine.PostEvent("battle_punch_leather", gameObject); break;
                                        case ArmourType.ChainMail:
                                        case ArmourType.ScaleArmour:
                                        case ArmourType.SemiPlate: AkSoundEngine.PostEvent("battle_punch_metal", gameObject); break;
                                        default: break;
                                    }
                                }

                            }
                            break;
                        }
                    case TagType.BodyfallHuman:
                        {
                            // Uses this unit's own armour, not the enemy's, because the sound is
                            // this soldier falling. The ground suffix is appended to the event
                            // name.
                            switch (mView.Model.Unit.Armour)
                            {
                                case ArmourType.Cloth: AkSoundEngine.PostEvent("battle_animation_bodyfall_human_cloth_" + mGroundType.ToString().ToLower(), gameObject); break;
                                case ArmourType.SoftLeather:
                                case ArmourType.HardLeather: AkSoundEngine.PostEvent("battle_animation_bodyfall_human_leather_" + mGroundType.ToString().ToLower(), gameObject); break;
                                case ArmourType.ChainMail:
                                case ArmourType.ScaleArmour:
                                case ArmourType.SemiPlate: AkSoundEngine.PostEvent("battle_animation_bodyfall_human_metal_" + mGroundType.ToString().ToLower(), gameObject); break;
                                default: break;
                            }
                            break;
                        }
                    // Depends only on the ground type, not on armour.
                    case TagType.BodyfallHorse: AkSoundEngine.PostEvent("battle_animation_bodyfall_horse_" + mGroundType.ToString().ToLower(), gameObject); break;

                    // Vocal tags ignore combat state and each posts one fixed event.
                    case TagType.VocalHumanCheer: AkSoundEngine.PostEvent("battle_vocalisation_human_cheer", gameObject); break;
                    case TagType.VocalHumanTaunt: AkSoundEngine.PostEvent("battle_vocalisation_human_taunt", gameObject); break;
                    case TagType.VocalHumanMeleeSwing: AkSoundEngine.PostEvent("battle_vocalisation_human_melee_swing", gameObject); break;
                    case TagType.VocalHumanWinded: AkSoundEngine.PostEvent("battle_vocalisation_human_winded", gameObject); break;
                    case TagType.VocalHumanOnFire: AkSoundEngine.PostEvent("battle_vocalisation_human_onfire", gameObject); break;
                    case TagType.VocalHumanOnFireLong: AkSoundEngine.PostEvent("battle_vocalisation_human_onfire_long", gameObject); break;
                    case TagType.VocalHumanKnockedFlying: AkSoundEngine.PostEvent("battle_vocalisation_human_knocked_flying", gameObject); break;
                    case TagType.VocalHumanDeath: AkSoundEngine.PostEvent("battle_vocalisation_human_death", gameObject); break;
                    case TagType.VocalHorseSnort: AkSoundEngine.PostEvent("battle_vocalisation_horse_snort", gameObject); break;
                    case TagType.VocalHorseDeath: AkSoundEngine.PostEvent("battle_vocalisation_horse_death", gameObject); break;
                    default: break;
                }
            }
        }


    }

}
