/*
 * Renders one simulated soldier on screen, as a skinned mesh or as a camera-facing sprite, by
 * reading its SoldierModel state. The constructor builds the visual for the current quality
 * setting. The owner then calls FramestepUpdate each step: it samples terrain height, detects
 * newly fired actions, advances crossfades on two animation layers, runs a locomotion state
 * machine and a ranged-weapon state machine, then places the transform or handles death.
 * FrameStepPostUpdate must run afterwards, since it adds a ranged-aim spine twist on top of the
 * sampled pose. Clips start through PlayAnimation and fade in UpdateAnimations, whose fade-out
 * completion calls back into the two state machines.
 */
using System;
using System.Collections.Generic;
using static KingdomsClient.ClientBattle;
using KingdomsBattle;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
    /// <summary>
    /// Keeps two animation layers, indexed 0 and 1 in every per-layer array.
    /// EnsureAnimationIsLoaded puts the torso-only clips it marks as additive on layer 1, and
    /// RangeChangeState(Finish) fades that layer out. Locomotion speed scaling is always applied to
    /// layer 0.
    /// </summary>
    public class SoldierView
    {
        /// <summary>
        /// Sprite playback cursor. PlayAnimation sets it to the category value, and SpriteUpdate
        /// reads it to pick the frame list.
        /// </summary>
        public int bakePlayIndex;
        /// <summary>
        /// Seconds gathered toward the next sprite frame. SpriteUpdate advances one frame each time
        /// this passes 0.1, then subtracts 0.1.
        /// </summary>
        public float bakeTime;
        public int bakePlayFrameIndex;
        /// <summary>
        /// The sprite state last started by PlayAnimation. SpriteUpdate advances its Time by frame
        /// delta.
        /// </summary>
        public SoldierAnimState _bakeState;

        /// <summary>
        /// Found only for units with a range attack on mesh techs, so FrameStepPostUpdate checks
        /// m_spineTransform for null before using either.
        /// </summary>
        private readonly Transform m_hipsTransform;
        /// <summary>
        /// Hips yaw, in degrees, that counts as facing forward for the unit's range weapon. It is
        /// subtracted in the spine-aim formula so the aim starts from the weapon's rest pose.
        /// </summary>
        private readonly float m_hipsNeutralAngle;
        private readonly Transform m_spineTransform;
        private readonly Transform m_horseSpineTransform;
        private readonly Transform m_rightHandWeaponTransform;
        private readonly Transform m_leftHandShieldTransform;
        /// <summary>
        /// A clone of a scene particle template, chosen in the constructor. It is null when no
        /// template matches, which turns dust emission off.
        /// </summary>
        private readonly GameObject m_movementParticleSystem;
        private readonly UnitView m_unit;
        private readonly GameObject m_skinningModel;
        /// <summary>
        /// Last ActionStartID consumed. FramestepUpdate compares it with the model to fire each
        /// action animation once.
        /// </summary>
        private int m_actionStartID;
        /// <summary>
        /// Model.IsDead as of the previous FramestepUpdate. ViewStateDeath uses it to tell the
        /// first dead frame, which snaps to the death spot, from later frames.
        /// </summary>
        private bool m_viewIsDead;
        private Vector3 m_deathPosition;
        private bool m_gameObjectActive;
        private bool m_enabled;
        private bool m_onFire;
        /// <summary>
        /// These three arrays run parallel to m_renderers: the original materials, burn-shader
        /// copies and fresnel-shader copies, all at the same index.
        /// </summary>
        private readonly Material[] m_materialsKeep;
        private readonly Material[] m_materialsManOnFire;
        private readonly Material[] m_materialsFresnel;
        private GameObject m_goManOnFireParticles;
        private GameObject m_goHorseOnFireParticles;
        /// <summary>
        /// Burn ramp from 0 to 1. UpdateAnimations raises it and feeds it to _BurnAmount until it
        /// reaches 1.
        /// </summary>
        private float m_amountManOnFire;
        private ProjectileType m_projectileType;
        private ProjectileView m_projectileView;
        /// <summary>
        /// Latest sampled terrain height. m_terrainHeight eases toward it each frame.
        /// </summary>
        private float m_terrainHeight2;
        private float m_particleEmitTime;
        private readonly SkinnedMeshRenderer[] m_renderers;
        private StateType m_state;
        /// <summary>
        /// Countdown before an idle state plays its aggro variation. RandomisedAggroDelay refills
        /// it on each entry to an idle state.
        /// </summary>
        private float m_delayToNextAggro;
        private float m_delayToPanicStart;
        private float m_delayToPanicEnd;
        private bool m_isTaunted;
        private bool m_isFleeing;
        /// <summary>
        /// Last skill-or-power index seen from the model. A change triggers a single fresnel flash.
        /// </summary>
        private int m_skillOrPowerUsed;
        private SoldierPipEffect m_pipEffect;
        private int m_resurrectedCount;
        /// <summary>
        /// Set once the legacy Animation component has been started, so Play is called only once.
        /// The PostDead state clears it.
        /// </summary>
        private bool m_animationIsPlaying;
        private RangeStateType m_rangeState;
        /// <summary>
        /// Random delay of 0 to 0.5 s, reset on every range state change. It staggers soldiers so a
        /// unit does not raise or lower weapons in lockstep.
        /// </summary>
        private float m_rangeChangeStateDelay;
        /// <summary>
        /// Sprite-only play flag. The PostDead state clears it and leaving PostDead sets it again.
        /// </summary>
        public bool _isPlay = true;
        /// <summary>
        /// Per layer, the states that are fading out. UpdateAnimations lowers their weight and
        /// drops them at zero.
        /// </summary>
        private readonly List<SoldierAnimState>[] m_oldAnimationStates = { new List<SoldierAnimState>(), new List<SoldierAnimState>() };
        /// <summary>
        /// Per layer, the state currently fading in or at full weight. It is null when the layer is
        /// idle.
        /// </summary>
        private readonly SoldierAnimState[] m_newAnimationStates = new SoldierAnimState[2];
        /// <summary>
        /// Category of the current state per layer. It is passed to OnAnimationFadeout so range and
        /// locomotion callbacks go to the right state machine.
        /// </summary>
        private readonly BattleAnimCategoryType[] m_newAnimationCategories = { BattleAnimCategoryType.None, BattleAnimCategoryType.None };
        /// <summary>
        /// Optional second state per layer, mixed with the current one at the fraction held in
        /// m_blendAnimationWeights.
        /// </summary>
        private readonly SoldierAnimState[] m_blendAnimationStates = new SoldierAnimState[2];
        private readonly float[] m_blendAnimationWeights = new float[2];
        /// <summary>
        /// When false for a layer, the next PlayAnimation on that layer snaps to full weight
        /// instead of crossfading. The flag then resets to true.
        /// </summary>
        private readonly bool[] m_crossfadeNextAnimations = { true, true };
        /// <summary>
        /// A sentinel well below -99 means "never sampled". FramestepUpdateMinimum then samples at
        /// once and snaps instead of easing.
        /// </summary>
        private float m_terrainHeight = -9999f;
        /// <summary>
        /// Keyed by BattleAnimInfo.Index for mesh techs, filled lazily. For sprites it is keyed by
        /// the integer category value, filled in the constructor.
        /// </summary>
        private readonly Dictionary<int, SoldierAnimState> m_animationStates = new Dictionary<int, SoldierAnimState>();
        /// <summary>
        /// Cleared when RangeUpdate sees the soldier die. FramestepUpdate then re-runs
        /// RangeInitialise once the model is alive again.
        /// </summary>
        private bool m_rangeViewAlive = true;
        
        /// <summary>
        /// The model's current action ID is recorded before any update, so an action already
        /// running at creation is not replayed.
        /// </summary>
        public SoldierView(SoldierModel model, UnitView unit, Transform parentNode)
        {
            Model = model;
            m_unit = unit;
            m_viewIsDead = model.IsDead;
            // Dead soldiers start hidden. The last step of the constructor applies this flag.
            m_gameObjectActive = !m_viewIsDead;
            m_actionStartID = Model.CurrentState.ActionStartID;
            m_enabled = true;
            m_onFire = false;
            m_projectileType = ProjectileType.None;
            RangeSpineAngle = 0;
        

            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                {
                    var sprite = new GameObject("SoldierSprite");

                    Transform = sprite.transform;
                    // Builds one sprite state per integer category from 0 to 137. The duration is
                    // frame count times 0.1 s, which matches the 10 frames per second that
                    // SpriteUpdate steps.
                    for (int i = 0; i < 138; i++)
                    {
                        m_animationStates[i] = new SoldierAnimSpriteState(
                            m_unit.SpriteAnims[i].Length * 0.1f,
                            BattlefieldView.IsLoopingAnimation((BattleAnimCategoryType)i));
                    }
                    break;
                }
                case PlatformQualitySettings.ESoldiersTech.None:
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    // Mesh techs take a prefab instance from the army. Appending side and model ID
                    // makes each soldier's instance name unique in the hierarchy.
                    m_skinningModel = m_unit.Army.GetSoldierPrefabInstance(m_unit.Model);
                    m_skinningModel.gameObject.name += (Model.Unit.Side == SideType.Left ? " L" : " R") + " " + model.ID;
                    Animation = m_skinningModel.gameObject.GetComponent<Animation>();
                    // Animation keeps running while off screen. FramestepUpdate sets this again
                    // each step, and FrameStepPostUpdate skips its work if it ever becomes
                    // BasedOnRenderers.
                    Animation.cullingType = AnimationCullingType.AlwaysAnimate;
                    Transform = m_skinningModel.transform;
                    break;
            }
            
            Transform.parent = parentNode;
            
            // Bone lookups exist only on mesh rigs. On sprites these transforms stay null and the
            // code that reads them checks for null.
            if (Client.PlatformQualitySettings.SoldiersTech != PlatformQualitySettings.ESoldiersTech.Sprites)
            {
                if (model.Unit.HasRangeAttack)
                {
                    // The neutral hip angle depends on the range weapon. For example, a crossbow
                    // unit's spine aim is offset by +15 degrees, a longbow unit's by -60.
                    switch (Model.Unit.RangeWeapon)
                    {
                        case RangeWeaponType.LongBow:
                        case RangeWeaponType.CompositeBow:
                            m_hipsNeutralAngle = 60;
                            break;
                        case RangeWeaponType.Crossbow:
                            m_hipsNeutralAngle = -15;
                            break;
                        case RangeWeaponType.Javelin:
                            m_hipsNeutralAngle = 70;
                            break;
                        default:
                            m_hipsNeutralAngle = 0;
                            break;
                    }

                    m_hipsTransform = Transform.FindChild("Reference/Hips");
                    m_spineTransform = Transform.FindChild("Reference/Hips/Spine");
                }
                // This bone exists only on rigs with a horse. Its presence decides mounted
                // behaviour here for dust particles and in ManOnFireInit for horse flames.
                m_horseSpineTransform = Transform.FindChild("Reference/C_Hips/C_Spine/C_Spine1");
                Spine2Transform = Transform.FindChild("Reference/Hips/Spine/Spine1/Spine2");
                // Weapon and shield may be inactive children, so a search that includes inactive
                // objects is used. FrameStepPostUpdate moves them when weapons are dropped.
                m_rightHandWeaponTransform = TransformHelpers.FindIncludingInactive(Transform, "RightHandWeapon");
                m_leftHandShieldTransform = TransformHelpers.FindIncludingInactive(Transform, "LeftHandShield");
            }

            // Sets the starting range state. For a unit in range mode this goes through
            // RangeChangeState(Idle), which plays no clip.
            RangeInitialise();
            
            OtherInitialise();

            // Each renderer keeps its original material and gets two clones. A clone swaps to the
            // same-named shader with a -Burn or -Fresnel suffix, so both shader variants must
            // exist for every body shader.
            m_renderers = Transform.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            m_materialsKeep = new Material[m_renderers.Length];
            m_materialsManOnFire = new Material[m_renderers.Length];
            m_materialsFresnel = new Material[m_renderers.Length];

            for (var i = 0; i < m_renderers.Length; i++)
            {
                m_materialsKeep[i] = m_renderers[i].material;
                m_materialsManOnFire[i] = UnityEngine.Object.Instantiate(m_renderers[i].material);
                m_materialsManOnFire[i].shader = Shader.Find(m_renderers[i].material.shader.name + "-Burn");
                m_materialsManOnFire[i].SetFloat("_BurnBright", BattleSettings.ManOnFireBrightContrastTime.x);
                m_materialsManOnFire[i].SetFloat("_BurnContrast", BattleSettings.ManOnFireBrightContrastTime.y);
                m_materialsFresnel[i] = UnityEngine.Object.Instantiate(m_renderers[i].material);
                m_materialsFresnel[i].shader = Shader.Find(m_renderers[i].material.shader.name + "-Fresnel");
                m_materialsFresnel[i].SetVector("_FresnelColor", Vector3.zero);
                // Both shader clones get the army crest texture wherever the original material has
                // a shield slot.
                if (m_materialsKeep[i].HasProperty("_ShieldDiffuseTex"))
                {
                    m_materialsFresnel[i].SetTexture("_ShieldDiffuseTex", m_unit.Army.CrestTexture);
                    m_materialsManOnFire[i].SetTexture("_ShieldDiffuseTex", m_unit.Army.CrestTexture);
                }
            }

            // Templates come from a scene object named Particle. Children whose names contain walk
            // suit foot soldiers and those containing ride suit horsemen. Each match is cloned
            // under this soldier, and the field keeps the last clone.
            var particleTransform = UnityEngine.GameObject.Find("Particle");
            if (particleTransform != null)
                for (int i2 = 0; i2 < particleTransform.transform.childCount; i2++)
                {
                    var g = particleTransform.transform.GetChild(i2);
                    if (g != null)
                    {
                        if ((g.name.Contains("walk") && (m_horseSpineTransform == null)) ||
                            (g.name.Contains("ride") && (m_horseSpineTransform != null)))
                        {
                            m_movementParticleSystem = UnityEngine.Object.Instantiate(g.gameObject);
                            m_movementParticleSystem.transform.parent = Transform;
                        }
                    }
                }

            // Dead-at-creation soldiers are hidden here, after every child has been built.
            Transform.gameObject.SetActive(m_gameObjectActive);
        }

        /// <summary>
        /// Only meaningful on mesh techs; m_skinningModel is not created for sprites.
        /// </summary>
        public Transform TransformSkin
        {
            get { return m_skinningModel.transform; }
        }

        public Vector3 LocalPosition
        {
            get { return Transform.localPosition; }
        }

        public Vector3 GlobalPosition
        {
            get { return Transform.position; }
        }

        public Transform Transform { get; private set; }

        public Transform Spine2Transform { get; private set; }

        public SoldierModel Model { get; private set; }

        public float RangeSpineAngle { get; private set; }

        public Animation Animation { get; private set; }

        public bool IsOnFire
        {
            get { return m_onFire; }
        }

        /// <summary>
        /// Shows the object and lets FramestepUpdate run its full body again. For the None tech
        /// neither flag changes.
        /// </summary>
        public void Enable()
        {
            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    m_enabled = true;
                    Transform.gameObject.SetActive(true);
                    break;
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                    m_enabled = true;
                    Transform.gameObject.SetActive(true);
                    break;
                
            }
        }

        /// <summary>
        /// Stops FramestepUpdate after its particle, terrain and sprite work, and hides the object.
        /// </summary>
        public void Disable()
        {
            m_enabled = false;
            SetActive(false);
        }

        /// <summary>
        /// Does nothing when the state already matches. On mesh techs, hiding also lowers the
        /// transform by 100 units before deactivation.
        /// </summary>
        public void SetActive(bool active)
        {
            if (m_gameObjectActive != active)
            {
                switch (Client.PlatformQualitySettings.SoldiersTech)
                {
                    case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                    case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                        if (!active)
                        {
                            Transform.localPosition = new Vector3(Transform.localPosition.x,
                                                                  Transform.localPosition.y - 100,
                                                                  Transform.localPosition.z);
                        }
                        break;
                }

                m_gameObjectActive = active;
                Transform.gameObject.SetActive(m_gameObjectActive);
            }
        }

        public Material GetMaterialSource(int i)
        {
            return m_materialsKeep[i];
        }

        /// <summary>
        /// Sets the crest again on every call, so the returned fresnel material carries the army's
        /// current crest texture.
        /// </summary>
        public Material GetMaterialFresnel(int i)
        {
            if (m_materialsFresnel[i].HasProperty("_ShieldDiffuseTex"))
                m_materialsFresnel[i].SetTexture("_ShieldDiffuseTex", m_unit.Army.CrestTexture);
            return m_materialsFresnel[i];
        }

        /// <summary>
        /// Frees everything the constructor and fire effects created, including the renderer
        /// materials in m_materialsKeep. Model is null afterwards, so no update method may be
        /// called again.
        /// </summary>
        public void Destroy()
        {
            #region Destroy Projectile
            if (m_projectileView != null)
                m_projectileView.Destroy();
            #endregion

            #region Destroy Materials
            if (m_materialsManOnFire != null)
            {
                foreach (var materialsMOF in m_materialsManOnFire)
                {
                    if (materialsMOF != null)
                    {
                        UnityEngine.Object.Destroy(materialsMOF);
                    }
                }
            }
            if (m_materialsKeep != null)
            {
                foreach (var materialsKeep in m_materialsKeep)
                {
                    if (materialsKeep != null)
                    {
                        UnityEngine.Object.Destroy(materialsKeep);
                    }
                }
            }
            if (m_materialsFresnel != null)
            {
                foreach (var materialsFresnel in m_materialsFresnel)
                {
                    if (materialsFresnel != null)
                    {
                        UnityEngine.Object.Destroy(materialsFresnel);
                    }
                }
            }
            #endregion

            if (m_goManOnFireParticles != null)
                UnityEngine.Object.Destroy(m_goManOnFireParticles);
            if (m_goHorseOnFireParticles != null)
                UnityEngine.Object.Destroy(m_goHorseOnFireParticles);

            Model = null;
            m_enabled = false;

            UnityEngine.Object.Destroy(Transform.gameObject);
        }

        /// <summary>
        /// Draws the current sprite frame only while the object is active. The sprite index is the
        /// frame's base index plus a 0 to 3 facing, so each frame occupies four consecutive sprite
        /// entries.
        /// </summary>
        public void SpriteUpdate()
        {
            if (NGUIHelpers.GetActive(Transform.gameObject))
            {
                // CALC DIRECTION
                int direction = 0;
                float maxDirection = -10.0f;

                // Picks whichever of four world axes best matches the soldier's forward. For
                // example, a soldier facing mostly -Z scores highest on -Vector3.forward, giving
                // direction 1.
                Vector3[] vectors = {Vector3.right, -Vector3.forward,  -Vector3.right, Vector3.forward };
                for (int i = 0; i < 4; i++)
                {
                    var directionDot = Vector3.Dot(Transform.forward, vectors[i]);
                    if (directionDot > maxDirection)
                    {
                        maxDirection = directionDot;
                        direction = i;
                    }
                    
                }

                var cameraForward = Camera.main.transform.forward;
                var light = new Vector3(0.6f, -0.6f, 0.5f);

                var dot = Vector3.Dot(cameraForward, light);

                // When the camera view is not aligned with this fixed direction (dot below 0.5),
                // the facing index shifts by three places mod 4. For example, direction 0 becomes
                // 3.
                if (dot < 0.5f)
                {
                    direction = (direction + 3)%4;
                }
                
                BattleAnimCategoryType category = (BattleAnimCategoryType) bakePlayIndex;
                // Categories are remapped to the set that has sprites. An empty frame list falls
                // back to category 0's frames.
                category = UnitView.BattleAnimCategorySprite(category);
                int[] sprites = m_unit.SpriteAnims[(int)category];

                if (sprites.Length == 0)
                {
                    sprites = m_unit.SpriteAnims[0];
                }
                
                // Advances at most one frame per call, at 10 frames per second. Looping categories
                // wrap with modulo, and others stop on the last frame.
                if (bakeTime > 0.1f)
                {
                    bakePlayFrameIndex++;

                   
                    if (BattlefieldView.IsLoopingAnimation(category))
                    {
                        bakePlayFrameIndex = bakePlayFrameIndex % sprites.Length;
                    }
                    else if (bakePlayFrameIndex >= sprites.Length)
                    {
                        bakePlayFrameIndex = sprites.Length - 1;
                    }

                    bakeTime -= 0.1f;
                }

                bakeTime += Time.deltaTime;

                if (_bakeState != null)
                {
                    _bakeState.Time += Time.deltaTime;
                }
              
                float alpha = 1;
                // Death sprites fade out over their last five frames. With 12 frames, fading
                // starts after frame 7: frame 9 gives alpha 1 - 2/5 = 0.6 and the held last frame
                // gives 0.2. Lists of five or fewer frames fade linearly: with 4 frames, frame 2
                // gives 0.5.
                if (BattlefieldView.IsDieAnimation(category))
                {
                    if (sprites.Length > 5)
                    {
                        int childToFadeAfter = (sprites.Length - 5);
                        if (bakePlayFrameIndex > childToFadeAfter)
                        {
                            alpha = 1.0f - ((float)(bakePlayFrameIndex - childToFadeAfter) / 5.0f);
                        }
                    }
                    else
                    {
                        alpha = 1.0f - ((float)bakePlayFrameIndex / (float)sprites.Length);
                    }

                }

                // Frames at alpha 0.1 or below are not submitted at all. The sprite is lifted 0.1
                // units above the soldier's position.
                if (alpha > 0.1f)
                {
                    m_unit.AddSprite(Transform.position + Vector3.up*0.1f, sprites[bakePlayFrameIndex] + direction, alpha);
                }
            }
        }

        /// <summary>
        /// Re-samples terrain height for living soldiers on a staggered schedule that depends on
        /// speed. frames = 4 - (int)MoveSpeed, at least 1. At speed 2.7 frames is 2, so a soldier
        /// samples on steps where StepCount%2 equals ID%2. At speed 0 the period is 999999, so
        /// sampling happens only on first use or after a timeline jump.
        /// </summary>
        public void FramestepUpdateMinimum(bool timeLineJumpOccurred)
        {
            if (Model.IsAlive)
            {
                int frames = 999999;

                if (Model.CurrentState.MoveSpeed > Fixed32.Zero)
                {
                    int frames2 = (int) (float) Model.CurrentState.MoveSpeed;
                    frames = 4 - frames2;

                    if (frames < 1)
                    {
                        frames = 1;
                    }
                }

                // The never-sampled sentinel and timeline jumps force a sample outside the
                // staggered schedule.
                if (m_terrainHeight < -99 || ((m_unit.Army.Battlefield.StepCount%frames) == (Model.ID%frames)) ||
                    timeLineJumpOccurred)
                {
                    m_terrainHeight2 = m_unit.Army.GetLocalTerrainPosition(Model.Position.ToVector3()).y;
                    // The first sample is copied into the smoothed height, so the soldier does not
                    // ease up from -9999.
                    if (m_terrainHeight < -99)
                    {
                        m_terrainHeight = m_terrainHeight2;
                    }
                    
                }
            }
        }

        public void FramestepUpdate(bool timeLineJumpOccurred)
        {
            // Emits dust while the drawn position lags the simulated position by more than 0.01
            // units. The offset is measured on the ground plane with y zeroed. A puff fires once
            // the timer passes 0.2 s, or at once if the lag exceeds 0.05 units. The timer only
            // runs when the model is not in the Unit state.
            if (m_movementParticleSystem != null && Model.IsAlive)
            {
                var actualPos = Model.Position.ToVector3();
                var particleMagSqr = (actualPos - new Vector3(Transform.position.x, 0.0f, Transform.position.z)).sqrMagnitude;
                if (particleMagSqr > 0.0001f)
                {
                    if (Model.CurrentState.State != SoldierModel.StateType.Unit)
                    {
                        m_particleEmitTime += Time.deltaTime;
                    }
                    if (m_particleEmitTime > 0.2f || particleMagSqr > 0.0025000002f)
                    {
                        m_particleEmitTime = 0.0f;
                        m_movementParticleSystem.GetComponent<ParticleSystem>().Emit(1);
                    }
                }
            }
            // Terrain sampling and sprite drawing run before the enabled check, so a disabled view
            // still updates these.
            FramestepUpdateMinimum(timeLineJumpOccurred);

            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    Animation.cullingType = AnimationCullingType.AlwaysAnimate;
                    break;
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                    SpriteUpdate();
                    break;
            }
            
            if (!m_enabled)
            {
                return;
            }

            // An action fires once, on the first step its ID differs from the last one seen and
            // its start delay has run out. actionFired is only true for a non-negative action
            // index, but the ID is recorded either way.
            bool actionFired = false;
            if (m_actionStartID != Model.CurrentState.ActionStartID && Model.CurrentState.ActionStartDelay <= Fixed32.Zero)
            {
                actionFired = Model.CurrentState.ActionIndex >= 0;
                m_actionStartID = Model.CurrentState.ActionStartID;
            }

            // Animation and state machines run only while the unit is enabled. A dead view
            // (PostDead) skips crossfading and the range machine, but Update still runs so
            // resurrection can be seen.
            if (Model.Unit.CurrentState.Enabled)
            {
                if (m_state != StateType.PostDead)
                {
                    UpdateAnimations();

                    // Finish is the range machine's resting state. RangeInitialise is re-run only
                    // when the soldier is alive after RangeUpdate recorded its death.
                    if (m_rangeState == RangeStateType.Finish)
                    {
                        if (Model.IsAlive && !m_rangeViewAlive)
                        {
                            RangeInitialise();
                            m_rangeViewAlive = true;
                        }
                    }
                    else
                    {
                        RangeUpdate(actionFired);
                    }
                }
                Update(actionFired);
            }
            
            var activeGameObject = true;
            // Living soldiers follow the simulation directly. Model x and y map to world x and z,
            // and the model rotation gets a 90 degree yaw offset.
            if (Model.IsDead)
            {
                ViewStateDeath(ref activeGameObject, m_viewIsDead);
            }
            else
            {
                // Eases the drawn height toward the sampled one by min(dt*15, 1) of the gap each
                // frame. At 60 fps that is a quarter of the gap per frame; with dt of 1/15 s or
                // more it snaps.
                m_terrainHeight += (m_terrainHeight2 - m_terrainHeight)*Mathf.Min(Time.deltaTime*15.0f, 1.0f);
                Transform.localPosition = new Vector3((float)Model.Position.x, m_terrainHeight, (float)Model.Position.y);
                
                Transform.localRotation = Quaternion.Euler(0.0f, (float)Model.CurrentState.Rotation + 90.0f, 0.0f);
            }

            

            // ViewStateDeath may clear activeGameObject once sinking ends. m_viewIsDead is updated
            // last so the next call can tell a newly dead soldier from one already dead.
            if (m_gameObjectActive != activeGameObject)
            {
                SetActive(activeGameObject);
            }
            m_gameObjectActive = activeGameObject;
            m_viewIsDead = Model.IsDead;
        }

        /// <summary>
        /// Runs after animation sampling each step. Its spine rotation is multiplied onto the
        /// sampled bone rotation rather than stored.
        /// </summary>
        public void FrameStepPostUpdate(float rangeEnemyLocalAngle)
        {
            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    if (Animation.cullingType == AnimationCullingType.BasedOnRenderers)
                    {
                        return;
                    }
                    break;
            }

            //UPDATE RANGESPINEANGLE
            if (m_spineTransform != null)
            {
                if (Model.Unit.Army.IsFinished)
                {
                    RangeSpineAngle = 0;
                }
                else
                {
                    var requestedRangeSpineAngle = 0.0f;

                    // The twist is requested only while the unit is in range mode, the soldier is
                    // not changing slot and Swarm is not active. Otherwise the target is 0 and the
                    // spine turns back to neutral.
                    if (Model.Unit.InRangeMode
                        && !Model.CurrentState.InSlotChange
                        && Model.Unit.ActivePowerType != PowerType.Swarm)
                    {
                        // Sums the enemy's local angle, the hips' animated yaw minus the weapon's
                        // neutral yaw, and how far this soldier's rotation differs from the unit's
                        // forward angle.
                        float largestAngleDiffFromForward = MathHelpers.DeltaAngle((float) Model.Unit.ForwardAngle, (float) Model.CurrentState.Rotation);

                        requestedRangeSpineAngle = rangeEnemyLocalAngle + m_hipsTransform.localEulerAngles.y - m_hipsNeutralAngle + largestAngleDiffFromForward;
                    }

                    // Moves toward the request by at most rotation speed times dt each frame. When
                    // the army is finished the angle drops to 0 at once.
                    RangeSpineAngle = MathHelpers.UpdateAngle(RangeSpineAngle, requestedRangeSpineAngle, BattleSettings.SoldierRangeSpineRotationSpeed*Time.deltaTime);
                }

                if (RangeSpineAngle != 0)
                {
                    m_spineTransform.rotation *= Quaternion.Euler(RangeSpineAngle, 0, 0);
                }
            }
            
            // Dropped weapons are pushed 10 units down in world space on every call, so they stay
            // out of view under the re-sampled pose.
            if (Model.IsFleeing && Model.FleeingHasDroppedWeapons)
            {
                if (m_rightHandWeaponTransform != null)
                {
                    m_rightHandWeaponTransform.Translate(0, -10, 0, Space.World);
                }

                if (m_leftHandShieldTransform != null)
                {
                    m_leftHandShieldTransform.Translate(0, -10, 0, Space.World);
                }
            }
        }
        
        /// <summary>
        /// Turning crossfades off on both layers makes the finishing range fade-out and the
        /// MeleeStand idle snap to full weight.
        /// </summary>
        public void StartVictoryState()
        {
            m_crossfadeNextAnimations[0] = false;
            m_crossfadeNextAnimations[1] = false;
            RangeChangeState(RangeStateType.Finish);
            ChangeState(StateType.MeleeStand);
        }

        public void EnableMesh(bool enable)
        {
            foreach (var renderer in m_renderers)
            {
                renderer.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Resetting to the sentinel makes the next terrain sample snap to the new pose position
        /// instead of easing from the old height.
        /// </summary>
        public void StrikeVictoryPose(Vector2D position)
        {
            Model.StrikeVictoryPose(position);
            m_terrainHeight = -9999;
        }

        /// <summary>
        /// Uniform random speed in 1 ± the global variation. For example, a variation of 0.1 gives
        /// 0.9 to 1.1.
        /// </summary>
        private float RandomisedAnimationSpeed
        {
            get
            {
                var animVariation = (float) Model.Simulation.GlobalSettings.SoldierActionSpeedVariation;
                return 1 + Random.Range(-animVariation, animVariation);
            }
        }

        /// <summary>
        /// Rebuilds the stuck-projectile view only when the model's chest projectile type changes.
        /// The old view is destroyed first, and ProjectileType.None leaves no view.
        /// </summary>
        private void UpdateChestProjectile()
        {
            if (m_projectileType != Model.CurrentState.ProjectileInChest)
            {
                if (m_projectileView != null)
                {
                    m_projectileView.Destroy();
                    m_projectileView = null;
                }

                m_projectileType = Model.CurrentState.ProjectileInChest;

                if (m_projectileType != ProjectileType.None)
                {
                    m_projectileView = new ProjectileView(m_projectileType, Transform.parent, null);
                    m_projectileView.LinkSoldier(this, m_projectileType);
                }
            }
        }

        /// <summary>
        /// Runs once per step while the soldier is not PostDead. It ramps the burn shader, then
        /// handles each layer in turn: fades out old states, fades in the current state (and blend
        /// state), and retires the current state when a non-looping clip nears its end.
        /// </summary>
        private void UpdateAnimations()
        {
            if (m_onFire && m_amountManOnFire < 1.0f)
            {
                foreach (Material materialMOF in m_materialsManOnFire)
                {
                    materialMOF.SetFloat("_BurnAmount", Mathf.Min(1.0f, m_amountManOnFire));
                }

                // The ramp reaches 1 after ManOnFireBrightContrastTime.z seconds. The shader value
                // is clamped to 1 even if the ramp overshoots.
                m_amountManOnFire += Time.deltaTime/BattleSettings.ManOnFireBrightContrastTime.z;
            }

            UpdateChestProjectile();

            float crossFadeTime = BattleSettings.SoldierAnimationCrossfadeTime;

            // For each animation layer
            for (int layerIndex = 0; layerIndex < 2; layerIndex++)
            {
                // Fadeout & remove old animations
                List<SoldierAnimState> oldAnimations = m_oldAnimationStates[layerIndex];
                int oldAnimationI = 0;
                // Manual index walk, because RemoveAt shifts later items. The index only advances
                // when nothing was removed.
                while (oldAnimationI < oldAnimations.Count)
                {
                    SoldierAnimState oldAnimation = oldAnimations[oldAnimationI];

                    // Weight falls by dt/crossfade each step. For example, with a 0.2 s crossfade
                    // and a 0.02 s step each state loses 0.1 and is disabled after ten steps.
                    float newWeight = oldAnimation.Weight - (Time.deltaTime/crossFadeTime);
                    if (newWeight <= 0)
                    {
                        oldAnimation.Enabled = false;
                        oldAnimations.RemoveAt(oldAnimationI);
                    }
                    else
                    {
                        oldAnimation.Weight = newWeight;
                        oldAnimationI++;
                    }
                }

                SoldierAnimState newAnimation = m_newAnimationStates[layerIndex];
                if (newAnimation != null)
                {
                    // Fadein new animation state
                    SoldierAnimState blendAnimation = m_blendAnimationStates[layerIndex];
                    // Current and blend weights are raised together as one total toward 1. The
                    // blend state copies the current state's speed and normalized time so both
                    // stay in phase.
                    float totalWeight = newAnimation.Weight;
                    if (blendAnimation != null)
                    {
                        blendAnimation.Speed = newAnimation.Speed;
                        blendAnimation.NormalizedTime = newAnimation.NormalizedTime;
                        totalWeight += blendAnimation.Weight;
                    }
                    if (totalWeight < 1)
                    {
                        totalWeight = Mathf.Min(1, totalWeight + (Time.deltaTime/crossFadeTime));
                    }
                    // The total is split by the desired blend fraction. For example, a total of
                    // 0.8 and a fraction of 0.25 give blend 0.2 and current 0.6.
                    if (blendAnimation != null)
                    {
                        float desiredBlendWeight = m_blendAnimationWeights[layerIndex];
                        blendAnimation.Weight = totalWeight*desiredBlendWeight;
                        totalWeight *= 1f - desiredBlendWeight;
                    }
                    newAnimation.Weight = totalWeight;

                    // Remove animation state on finish
                    if (newAnimation.WrapMode != WrapMode.Loop &&
                        newAnimation.Time + (crossFadeTime*newAnimation.Speed) >= newAnimation.Length)
                    {
                        BattleAnimCategoryType category = m_newAnimationCategories[layerIndex];

                        m_oldAnimationStates[layerIndex].Add(m_newAnimationStates[layerIndex]);
                        m_newAnimationStates[layerIndex] = null;
                        m_newAnimationCategories[layerIndex] = BattleAnimCategoryType.None;
                        OnAnimationFadeout(category);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the current and blend states of the layer together, so a sprint blend keeps pace
        /// with the run it overlays.
        /// </summary>
        private void SetAnimationSpeed(int layerIndex, float speed)
        {
            if (m_newAnimationStates[layerIndex] != null)
                m_newAnimationStates[layerIndex].Speed = speed;
            if (m_blendAnimationStates[layerIndex] != null)
                m_blendAnimationStates[layerIndex].Speed = speed;
        }

        /// <summary>
        /// Range categories go to the range machine and all others to the locomotion machine.
        /// </summary>
        private void OnAnimationFadeout(BattleAnimCategoryType category)
        {
            if (SoldierModel.IsRangeAnimationCategory(category))
            {
                OnRangeAnimationFadeout();
            }
            else
            {
                OnAnimationFadeout();
            }
        }

        /// <summary>
        /// Swaps every renderer to its burn material and attaches flame effects to the upper spine,
        /// plus the horse spine when mounted. The effects destroy themselves after 9 to 11 whole
        /// seconds, since Random.Range with integers excludes the maximum. Repeat calls while
        /// burning do nothing.
        /// </summary>
        private void ManOnFireInit()
        {
            if (!m_onFire)
            {
                for (int i = 0; i < m_renderers.Length; i++)
                {
                    m_renderers[i].material = m_materialsManOnFire[i];
                }
                m_goManOnFireParticles = UnityEngine.Object.Instantiate(BattleSettings.ManOnFirePrefab);
                m_goManOnFireParticles.transform.parent = Spine2Transform;
                
                m_goManOnFireParticles.transform.localPosition = new Vector3(0, 0, 0);

                UnityEngine.Object.Destroy(m_goManOnFireParticles, Random.Range(9, 12));

                if (m_horseSpineTransform != null)
                {
                    m_goHorseOnFireParticles = UnityEngine.Object.Instantiate(BattleSettings.HorseOnFirePrefab);
                    m_goHorseOnFireParticles.transform.parent = m_horseSpineTransform;
                    
                    m_goHorseOnFireParticles.transform.localPosition = new Vector3(0, 0, 0);

                    UnityEngine.Object.Destroy(m_goHorseOnFireParticles, Random.Range(9, 12));
                }

                m_amountManOnFire = 0;
                m_onFire = true;
            }
        }

        /// <summary>
        /// Restores the original materials and removes the flame effects. Only runs while burning.
        /// </summary>
        private void ManOnFireDone()
        {
            if (m_onFire)
            {
                UnityEngine.Object.Destroy(m_goManOnFireParticles);
                m_goManOnFireParticles = null;
                UnityEngine.Object.Destroy(m_goHorseOnFireParticles);
                m_goHorseOnFireParticles = null;
                for (int i = 0; i < m_renderers.Length; i++)
                {
                    m_renderers[i].material = m_materialsKeep[i];
                }
                m_onFire = false;
            }
        }

        /// <summary>
        /// Chooses a random variation of the category, then plays it through the overload below.
        /// </summary>
        private void PlayAnimation(BattleAnimCategoryType category, float startTime = 0, float speed = 1, bool syncTime = false)
        {
            BattleAnimInfo animInfo = GetRandomAnimationVariation(category);
            PlayAnimation(animInfo, category, startTime, speed, syncTime);
        }

        /// <summary>
        /// Starts a clip on its layer and returns its state, or null for techs that create none.
        /// Fire materials follow the model here only for the None tech.
        /// </summary>
        private SoldierAnimState PlayAnimation(BattleAnimInfo animInfo, 
                                               BattleAnimCategoryType category, 
                                               float startTime = 0, 
                                               float speed = 1, 
                                               bool syncTime = false)
        {
            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.None:
                {
                    if (Model.CurrentState.IsOnFire)
                    {
                        ManOnFireInit();
                    }
                    else
                    {
                        ManOnFireDone();
                    }
                    break;
                }
            }
            SoldierAnimState animation = null;

            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.None:
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    // Mesh techs load the clip on first use. The legacy Animation component is
                    // started once and toggled off and on so it picks up the new clips.
                    EnsureAnimationIsLoaded(animInfo, category);

                    animation = m_animationStates[animInfo.Index];

                    if (!m_animationIsPlaying)
                    {
                        Transform.GetComponent<Animation>().Play();
                        Transform.GetComponent<Animation>().enabled = false;
                        Transform.GetComponent<Animation>().enabled = true;

                        m_animationIsPlaying = true;
                    }
                    break;
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                    // Sprites reuse the state for the category, reset to time 0 with the info's
                    // length, and restart frame counting from 0.
                    bakePlayIndex = (int)category;
                    bakePlayFrameIndex = 0;
                    bakeTime = 0;

                    animation = m_animationStates[bakePlayIndex];
                    animation.Length = (float)animInfo.Length;
                    animation.Speed = 1;
                    animation.Time = 0;
                    _bakeState = animation;
                    break;
                
            }

            // An impale death looks for a nearby ballista bolt and lets it attach to this soldier.
            if (category == BattleAnimCategoryType.DefendDieImpaleFront || category == BattleAnimCategoryType.RangeDieImpaleFront)
            {
                var projectile = m_unit.Army.Battlefield.GetProjectileNear(Transform.localPosition, ProjectileType.BallistaBolt);
                if (projectile != null)
                {
                    projectile.ImpaleSoldier(this);
                }
            }

            if (animation == null)
            {
                return null;
            }

            int layerIndex = animation.Layer;
            float newNormalizedTime = startTime;

            // Replaying the same looping clip that is already current only updates speed and
            // category, so the loop does not restart. Any other current clip moves to the fading
            // list, and its normalized time is kept for syncTime.
            if (m_newAnimationStates[layerIndex] != null)
            {
                // Already playing the same looping animation? return that.
                if (m_newAnimationStates[layerIndex] == animation && animation.WrapMode == WrapMode.Loop)
                {
                    m_newAnimationCategories[layerIndex] = category;
                    animation.Speed = speed;
                    return animation;
                }

                newNormalizedTime = m_newAnimationStates[layerIndex].NormalizedTime;
                m_oldAnimationStates[layerIndex].Add(m_newAnimationStates[layerIndex]);
            }

            // Reset weight of animation
            if (m_oldAnimationStates[layerIndex].Contains(animation))
            {
                m_oldAnimationStates[layerIndex].Remove(animation);
            }
            else
            {
                animation.Weight = 0;
            }

            // A snap skips the crossfade: the new clip is at full weight and every fading clip is
            // at 0. The flag then rearms so only this one start snaps.
            if (!m_crossfadeNextAnimations[layerIndex])
            {
                // Fadeout old animation
                animation.Weight = 1;
                foreach (SoldierAnimState oldAnimation in m_oldAnimationStates[layerIndex])
                {
                    oldAnimation.Weight = 0;
                }
                m_crossfadeNextAnimations[layerIndex] = true;
            }

            animation.Speed = speed;
            // With syncTime set, the new clip continues from the replaced clip's normalized phase.
            // Walk and jog, for example, use this to keep step timing across the swap.
            animation.NormalizedTime = syncTime ? newNormalizedTime : startTime;
            animation.Enabled = true;

            m_newAnimationStates[layerIndex] = animation;
            m_newAnimationCategories[layerIndex] = category;

            return animation;
        }

        /// <summary>
        /// Adds the clip to the Animation component under its info name the first time its index is
        /// seen, and wraps it as a state keyed by that index.
        /// </summary>
        private void EnsureAnimationIsLoaded(BattleAnimInfo animInfo, BattleAnimCategoryType category)
        {
            // Load animation if it isn't available yet
            if (!m_animationStates.ContainsKey(animInfo.Index))
            {
                AnimationClip clip = m_unit.Army.Battlefield.GetSoldierAnimationClip(animInfo, category);

                Transform.gameObject.GetComponent<Animation>().AddClip(clip, animInfo.Name);
                AnimationState animState = Transform.gameObject.GetComponent<Animation>()[animInfo.Name];
                m_animationStates[animInfo.Index] = new SoldierAnimLegacyState(animState);

                // Torso-only categories are put on legacy layer 1 and mixed only into Hips/Spine
                // and its children, so the legs keep the layer-0 locomotion.
                if (IsAdditiveAnimationClip(category))
                {
                    var referenceGameObject = Transform.FindChild("Reference").gameObject;
                    var torsoTransform = referenceGameObject.transform.FindChild("Hips/Spine");

                    animState.layer = 1;

                    animState.AddMixingTransform(torsoTransform, true);
                }
            }
        }

        private static bool IsAdditiveAnimationClip(BattleAnimCategoryType category)
        {
            switch (category)
            {
                case BattleAnimCategoryType.RangeIdleToAim:
                case BattleAnimCategoryType.RangeAim:
                case BattleAnimCategoryType.RangeAimToIdle:
                case BattleAnimCategoryType.RangeFireToAim:
                case BattleAnimCategoryType.RangeFireToIdle:
                case BattleAnimCategoryType.RangeToMeleeWeapon:
                case BattleAnimCategoryType.RangeAimToMeleeWeapon:
                case BattleAnimCategoryType.MeleeToRangeWeapon:
                case BattleAnimCategoryType.MeleeToRangeAimWeapon:
                case BattleAnimCategoryType.CavalryChargeKillCavalry:
                case BattleAnimCategoryType.ChargeKill:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the layer's current state into its fading list so UpdateAnimations fades it out.
        /// The category entry is left as is.
        /// </summary>
        private void FadeoutAnimationLayer(int layerIndex)
        {
            if (m_newAnimationStates[layerIndex] != null)
            {
                m_oldAnimationStates[layerIndex].Add(m_newAnimationStates[layerIndex]);
                m_newAnimationStates[layerIndex] = null;
            }
        }

        /// <summary>
        /// Replaces the blend state of a layer. The previous blend state is added to layer 0's
        /// fading list. With category None, GetRandomAnimationVariation returns null, so the call
        /// only removes the blend. The new state starts at weight 0 and UpdateAnimations raises it.
        /// </summary>
        private void BlendAnimation(BattleAnimCategoryType category, int layerIndex)
        {
            if (m_blendAnimationStates[layerIndex] != null)
            {
                m_oldAnimationStates[0].Add(m_blendAnimationStates[layerIndex]);
                m_blendAnimationStates[layerIndex] = null;
            }

            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.None:
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    BattleAnimInfo animInfo = GetRandomAnimationVariation(category);
                    if (animInfo != null)
                    {
                        EnsureAnimationIsLoaded(animInfo, category);
                        SoldierAnimState animation = m_animationStates[animInfo.Index];
                        animation.Speed = 1;
                        animation.Time = 0;
                        animation.Weight = 0;
                        animation.BlendMode = AnimationBlendMode.Blend;
                        animation.Enabled = true;
                        m_blendAnimationStates[layerIndex] = animation;
                    }
                    break;
            }
        }

        /// <summary>
        /// On the first dead frame the body snaps to the terrain at the model position and
        /// rotation. Bodies marked to sink are then lowered from that point, and hidden once the
        /// sink time passes.
        /// </summary>
        private void ViewStateDeath(ref bool gameObjectActive, bool viewIsDead)
        {
            if (!viewIsDead)
            {
                m_deathPosition = m_unit.Army.GetLocalTerrainPosition(Model.Position.ToVector3());
                Transform.localPosition = m_deathPosition;
                Transform.localRotation = Quaternion.Euler(0.0f, (float) Model.CurrentState.Rotation + 90, 0.0f);
            }
            if (Model.CurrentState.SinkAtDeath)
            {
                // Seconds since death come from simulation steps. For example, 30 steps at 20
                // steps per second is 1.5 s, so the body sits 1.5 times the sink speed below the
                // death point.
                float timeSinceDeath = (float)(Model.Simulation.TimestepIndex - Model.CurrentState.TimestepOfDeath)/(float)Model.Simulation.GlobalSettings.TimestepsPerSecond;
                if (timeSinceDeath < BattleSettings.SoldierDeadNonKeepSinkTime)
                {
                    Vector3 deathPosition = m_deathPosition;
                    deathPosition.y -= timeSinceDeath*BattleSettings.SoldierDeadNonKeepSinkSpeed;
                    Transform.localPosition = deathPosition;
                }
                else
                {
                    gameObjectActive = false;
                }
            }
        }

        /// <summary>
        /// Returns null for None. Otherwise it picks uniformly among the variations; the int
        /// overload of Random.Range excludes its maximum, so every index can be chosen.
        /// </summary>
        private BattleAnimInfo GetRandomAnimationVariation(BattleAnimCategoryType category)
        {
            if (category == BattleAnimCategoryType.None)
            {
                return null;
            }

            BattleAnimInfo[] variations = Model.Unit.Actions.GetVariations(category);
            int index = 0;
            if (variations.Length > 1)
            {
                index = Random.Range(0, variations.Length);
            }
            return variations[index];
        }

        private bool HasAnimationVariations(BattleAnimCategoryType category)
        {
            return (Model.Unit.Actions.GetVariations(category) != null);
        }

        /// <summary>
        /// Seconds until the next aggro idle. Stand gives 1 + Discipline × U(0,20); for example,
        /// Discipline 0.5 gives 1 to 11 s. MeleeStand is short when taunting or when the army is
        /// finished. Any other state gets 1e8 s, so its countdown never runs out.
        /// </summary>
        private float RandomisedAggroDelay(StateType state)
        {
            switch (state)
            {
                case StateType.Stand:
                    return 1.0f + (float)Model.Unit.Discipline*Random.Range(0f, 20f);
                case StateType.MeleeStand:
                    if (m_unit.Model.IsMeleeTaunting)
                    {
                        return Random.Range(0.25f, 1.25f);
                    }
                    else if (m_unit.Model.Army.IsFinished)
                    {
                        return Random.Range(0.5f, 2.5f);
                    }
                    return 1.0f + (float)Model.Unit.Discipline*Random.Range(0f, 10f);
                case StateType.MeleeFightStand:
                    return 1.0f + (float)Model.Unit.Discipline*Random.Range(0f, 5f);
            }
            return 100000000.0f;
        }

        #region States
        /// <summary>
        /// Locomotion and body states for layer 0. ChangeState plays the matching clip on entry,
        /// and Update and OnAnimationFadeout choose the transitions.
        /// </summary>
        private enum StateType
        {
            Init,
            Stand,
            StandAggro,
            Jog,
            Walk,
            ChargeRun,
            MeleeStand,
            MeleeAggro,
            MeleeRun,
            MeleeJog,
            MeleeRunToStand,
            MeleeFightStand,
            MeleeFightAggro,
            MeleeFleeRun,
            Action,
            PanicStart,
            PanicLoop,
            PanicEnd,
            PostDead
        }

        /// <summary>
        /// Soldiers dead at creation start in PostDead, so the state machine does not play idle
        /// clips for them.
        /// </summary>
        private void OtherInitialise()
        {
            m_state = Model.IsDead ? StateType.PostDead : StateType.Init;
        }

        /// <summary>
        /// Does nothing when the state does not change. Leaving ChargeRun removes the sprint blend.
        /// Entering a state plays its clip, and idle states also draw a new aggro delay. m_state is
        /// set last, so each entry case can still read the previous state for syncTime.
        /// </summary>
        private void ChangeState(StateType newState)
        {
            if (newState == m_state)
            {
                return;
            }


            switch (m_state)
            {
                case StateType.ChargeRun:
                    BlendAnimation(BattleAnimCategoryType.None, 0);
                    break;
                case StateType.PostDead:
                    if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites)
                    {
                        _isPlay = true;
                    }
                    break;
            }

            switch (newState)
            {
                case StateType.Stand:
                    PlayAnimation(BattleAnimCategoryType.LocomoIdle, Random.Range(0f, 3f), 1, false);
                    m_delayToNextAggro = RandomisedAggroDelay(newState);
                    // Panic timings are drawn on each entry to Stand: 1.5 to 2 s before panic
                    // starts, and 0.1 to 1.5 s of slack before panic ends.
                    m_delayToPanicStart = Random.Range(1.5f, 2);
                    m_delayToPanicEnd = Random.Range(0.1f, 1.5f);
                    break;
                case StateType.PanicStart:
                    PlayAnimation(BattleAnimCategoryType.LocomoPanicStart, 0, 1, false);
                    break;
                case StateType.PanicLoop:
                    PlayAnimation(BattleAnimCategoryType.LocomoPanic, 0, 1, false);                        
                    break;
                case StateType.PanicEnd:
                    PlayAnimation(BattleAnimCategoryType.LocomoPanicEnd, 0, 1, false);
                    break;
                case StateType.Walk:
                    PlayAnimation(BattleAnimCategoryType.LocomoWalk, 0, 1, (m_state == StateType.Jog));
                    break;
                case StateType.Jog:
                    PlayAnimation(BattleAnimCategoryType.LocomoSwap, 0, 1, (m_state == StateType.Walk));
                    break;
                case StateType.ChargeRun:
                    // The run takes the previous clip's phase and adds a sprint blend. Update
                    // later sets the sprint fraction from ChargeBoost each step.
                    PlayAnimation(BattleAnimCategoryType.LocomoRun, 0, 1, true);
                    BlendAnimation(BattleAnimCategoryType.LocomoSprint, 0);
                    break;
                case StateType.StandAggro:
                    PlayAnimation(BattleAnimCategoryType.LocomoAggro, 0, 1, false);
                    break;
                case StateType.MeleeStand:
                    PlayAnimation(BattleAnimCategoryType.LocomoMeleeIdle, Random.Range(0f, 3f), 1, false);
                    m_delayToNextAggro = RandomisedAggroDelay(newState);
                    break;
                case StateType.MeleeAggro:
                    PlayAnimation(BattleAnimCategoryType.LocomoMeleeAggro, 0, 1, false);
                    break;
                case StateType.MeleeJog:
                    PlayAnimation(BattleAnimCategoryType.LocomoMeleeRun, 0, 1, false);
                    break;
                case StateType.MeleeFightStand:
                    PlayAnimation(BattleAnimCategoryType.LocomoMeleeFightIdle, Random.Range(0f, 3f), 1, false);
                    m_delayToNextAggro = RandomisedAggroDelay(newState);
                    break;
                case StateType.MeleeFightAggro:
                    PlayAnimation(BattleAnimCategoryType.LocomoMeleeFightAggro, 0, 1, false);
                    break;
                case StateType.MeleeRun:
                    PlayAnimation(BattleAnimCategoryType.LocomoMeleeRun, 0, 1, (m_state == StateType.ChargeRun));
                    break;
                case StateType.MeleeFleeRun:
                    PlayAnimation(BattleAnimCategoryType.LocomoFleeRun, 0, 1, false);
                    break;
                case StateType.MeleeRunToStand:
                    PlayAnimation(BattleAnimCategoryType.LocomoMeleeRunToStand, 0, 1, false);
                    break;
                case StateType.PostDead:
                    switch (Client.PlatformQualitySettings.SoldiersTech)
                    {
                        case PlatformQualitySettings.ESoldiersTech.None:
                        case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                        case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                            // Death stops the legacy Animation component outright and clears both
                            // layers' current states. Clips that were already fading stay in their
                            // lists.
                            Transform.GetComponent<Animation>().Stop();
                            m_animationIsPlaying = false;
                            break;
                        case PlatformQualitySettings.ESoldiersTech.Sprites:
                            _isPlay = false;
                            break;
                    }                   
                    
                    m_newAnimationStates[0] = null;
                    m_newAnimationStates[1] = null;
                    break;
            }
            m_state = newState;
        }

        /// <summary>
        /// Runs the per-step logic of the locomotion machine. In order: skill and power flashes,
        /// resurrection, fired actions (which return early), pip effects, state transitions,
        /// animation speed scaling, then the switch to PostDead when the model has died.
        /// </summary>
        private void Update(bool actionFired)
        {
            PowerType powerType;
            SkillType skillType;

            // Gives the model's index only when it changed since the last call, and 0 otherwise,
            // so each new skill or power flashes once.
            int updatedSkillOrPowerType = UpdateSkillOrPowerEffect(ref m_skillOrPowerUsed,
                                                                   Model.CurrentState.SkillOrPowerUsed);
            SoldierModel.GetPowerOrSkillTypeFromIndex(updatedSkillOrPowerType, out powerType, out skillType);

            if (powerType != PowerType.None)
            {
                m_unit.Army.Battlefield.SoldierEffectManager.AddFresnel(Transform.gameObject, this, BattleSettings.GetPowerColour(powerType));
            }

            if (skillType != SkillType.None)
            {
                m_unit.Army.Battlefield.SoldierEffectManager.AddFresnel(Transform.gameObject, this, BattleSettings.GetSkillColour(skillType));
            }

            // After a resurrection, both layers snap to the next clip and the machine goes to
            // Init. The Init case below then picks Stand or MeleeStand in the same call.
            if (m_resurrectedCount != Model.CurrentState.ResurrectedCount)
            {
                m_crossfadeNextAnimations[0] = false;
                m_crossfadeNextAnimations[1] = false;
                ChangeState(StateType.Init);
                m_resurrectedCount = Model.CurrentState.ResurrectedCount;
            }

            // Range fire actions are left to RangeUpdate. Other actions play at the model's action
            // speed. Only a layer-0 clip puts the machine into Action, whose fade-out picks the
            // next idle.
            if (actionFired && Model.CurrentState.ActionCategory != BattleAnimCategoryType.RangeFireToAim)
            {
                BattleAnimInfo animInfo = m_unit.Army.Battlefield.SoldierAnimationInfos[Model.CurrentState.ActionIndex];
                BattleAnimCategoryType category = Model.CurrentState.ActionCategory;
                var animation = PlayAnimation(animInfo, category, 0, (float)Model.CurrentState.ActionSpeed);

                if (animation != null && animation.Layer == 0)
                {
                    ChangeState(StateType.Action);
                }
                return;
            }

            // A fleeing soldier shows a warcry pip and a taunted one shows an exclamation pip;
            // fleeing is checked first. Each new pip finishes the one before it. Once neither
            // applies, the recorded pip finishes.
            if (Model.IsAlive && Model.IsFleeing)
            {
                if (!m_isFleeing)
                {
                    if (m_pipEffect != null)
                    {
                        m_pipEffect.Finish(true);
                    }
                    m_pipEffect = m_unit.Army.Battlefield.SoldierEffectManager.AddWarcry(Transform.gameObject);
                    m_isFleeing = true;
                }
            }
            else if (Model.IsAlive && Model.Unit.CurrentState.IsTaunted)
            {
                if (!m_isTaunted)
                {
                    if (m_pipEffect != null)
                    {
                        m_pipEffect.Finish(true);
                    }
                    m_pipEffect = m_unit.Army.Battlefield.SoldierEffectManager.AddExclamation(Transform.gameObject);
                    m_isTaunted = true;
                }
            }
            else
            {
                if (m_isTaunted)
                {
                    m_pipEffect.Finish(true);
                    m_isTaunted = false;
                }
                else if (m_isFleeing)
                {
                    m_pipEffect.Finish(false);
                    m_isFleeing = false;
                }
            }

            switch (m_state)
            {
                case StateType.Init:
                    ChangeState(Model.Unit.InRangeMode ? StateType.Stand : StateType.MeleeStand);
                    break;
                case StateType.Stand:
                    // The flee check stands apart from the else-if chain, so the chain can still
                    // change state in the same call.
                    if (Model.IsFleeing)
                    {
                        ChangeMeleeFleeState();
                    }
                    if (Model.Unit.IsSwarmed)
                    {
                        TryStartPanic();
                    }
                    else if (Model.CurrentState.InSlotChange && Model.CurrentState.SlotChangeStartDelay <= Fixed32.Zero)
                    {
                        ChangeState(StateType.Jog);
                    }
                    else if ((Model.Unit.IsMarching || Model.Unit.IsCharging) && Model.CurrentState.StartWalkDelay <= Fixed32.Zero)
                    {
                        ChangeState(StateType.Walk);
                    }
                    else if (Model.Unit.IsTaunted)
                    {
                        ChangeState(StateType.MeleeRun);
                    }
                    else if (Model.Unit.IsMeleeWaiting)
                    {
                        ChangeState(StateType.MeleeStand);
                    }
                    else if (Model.CurrentState.State == SoldierModel.StateType.MeleeMove)
                    {
                        ChangeState(StateType.MeleeRun);
                    }
                    else if ((m_rangeState == RangeStateType.Finish || m_rangeState == RangeStateType.Idle) &&
                             HasAnimationVariations(BattleAnimCategoryType.LocomoAggro))
                    {
                        m_delayToNextAggro -= Time.deltaTime;
                        if (m_delayToNextAggro <= 0.0f)
                        {
                            ChangeState(StateType.StandAggro);
                        }
                    }
                    break;
                case StateType.StandAggro:
                    if (Model.Unit.IsSwarmed)
                    {
                        TryStartPanic();
                    }
                    else if (Model.CurrentState.InSlotChange
                             || (!Model.Unit.IsMeleeRanging && !Model.Unit.IsWaiting)
                             || (m_rangeState != RangeStateType.Idle && m_rangeState != RangeStateType.Finish))
                    {
                        ChangeState(StateType.Stand);
                    }
                    break;
                case StateType.Jog:
                    if (!Model.CurrentState.InSlotChange)
                    {
                        // After a slot change ends, an army that is waiting goes back to Stand;
                        // otherwise it goes to Walk.
                        var state = Model.Unit.Army.IsWaiting ? StateType.Stand : StateType.Walk;
                        ChangeState(state);
                    }
                    break;
                case StateType.Walk:
                    if (Model.CurrentState.InSlotChange)
                    {
                        ChangeState(StateType.Jog);
                    }
                    else if (Model.Unit.IsWaiting)
                    {
                        ChangeState(StateType.Stand);
                    }
                    else if (Model.IsAlive && !Model.Unit.IsMarching)
                    {
                        ChangeState(StateType.ChargeRun);
                    }
                    break;
                case StateType.ChargeRun:
                    // The charge run lasts while the model is charging or dying. Until then, the
                    // sprint blend follows ChargeBoost, and it is removed once the charge phase
                    // ends.
                    if (Model.CurrentState.State != SoldierModel.StateType.Charge
                        && Model.CurrentState.State != SoldierModel.StateType.Dying)
                    {
                        ChangeState(StateType.MeleeRun);
                    }
                    else if (m_blendAnimationStates[0] != null)
                    {
                        if (Model.Unit.CurrentState.ChargePhase == UnitModel.ChargePhase.End)
                        {
                            BlendAnimation(BattleAnimCategoryType.None, 0);
                        }
                        else
                        {
                            m_blendAnimationWeights[0] = (float)Model.Unit.ChargeBoost;
                        }
                    }
                    break;
                case StateType.MeleeStand:
                    // Falling back to Stand here is outside the chain below, so a later branch can
                    // still change state in the same call.
                    if (Model.CurrentState.State == SoldierModel.StateType.Unit)
                    {
                        ChangeState(StateType.Stand);
                    }
                    if (Model.IsFleeing)
                    {
                        ChangeMeleeFleeState();
                    }
                    else if (Model.CurrentState.State == SoldierModel.StateType.MeleeRange)
                    {
                        ChangeState(StateType.Stand);
                    }
                    else if (Model.CurrentState.State == SoldierModel.StateType.MeleeMove)
                    {
                        if (Model.CurrentState.TargetMoveSpeed > Fixed32.Zero)
                        {
                            ChangeState(StateType.MeleeRun);
                        }
                    }
                    else if (Model.CurrentState.State == SoldierModel.StateType.MeleeFight)
                    {
                        ChangeState(StateType.MeleeFightStand);
                    }
                    else if (Model.CurrentState.InSlotChange)
                    {
                        ChangeState(StateType.MeleeJog);
                    }
                    else if (HasAnimationVariations(BattleAnimCategoryType.LocomoMeleeAggro))
                    {
                        m_delayToNextAggro -= Time.deltaTime;
                        if (m_delayToNextAggro <= 0.0f)
                        {
                            ChangeState(StateType.MeleeAggro);
                        }
                    }
                    break;
                case StateType.MeleeAggro:
                    if (Model.CurrentState.State != SoldierModel.StateType.MeleeWait
                        || Model.CurrentState.InSlotChange)
                    {
                        ChangeState(StateType.MeleeStand);
                    }
                    break;
                case StateType.MeleeJog:
                    if (!Model.CurrentState.InSlotChange)
                    {
                        ChangeState(StateType.MeleeStand);
                    }
                    break;
                case StateType.MeleeRun:
                    if (Model.CurrentState.State != SoldierModel.StateType.MeleeMove)
                    {
                        ChangeState(StateType.MeleeStand);
                    }
                    else if (Model.CurrentState.TargetMoveSpeed <= Fixed32.Zero)
                    {
                        if (Model.CurrentState.MoveSpeed < Fixed32.One
                            && HasAnimationVariations(BattleAnimCategoryType.LocomoMeleeRunToStand))
                        {
                            ChangeState(StateType.MeleeRunToStand);
                        }
                        else if (Model.CurrentState.MoveSpeed < Fixed32.OneQuarter)
                        {
                            ChangeState(StateType.MeleeStand);
                        }
                    }
                    break;
                case StateType.MeleeFightStand:
                    if (Model.CurrentState.State != SoldierModel.StateType.MeleeFight)
                    {
                        ChangeState(StateType.MeleeStand);
                    }
                    else if (!Model.ExecutingAction && HasAnimationVariations(BattleAnimCategoryType.LocomoMeleeFightAggro))
                    {
                        m_delayToNextAggro -= Time.deltaTime;
                        if (m_delayToNextAggro <= 0.0f)
                        {
                            ChangeState(StateType.MeleeFightAggro);
                        }
                    }
                    break;
                case StateType.PostDead:
                    if (!Model.IsDead)
                    {
                        ChangeState(Model.Unit.InRangeMode ? StateType.Stand : StateType.MeleeStand);
                    }
                    break;
                case StateType.MeleeFleeRun:
                    if (!Model.IsFleeing && !Model.IsDead)
                        ChangeState(Model.Unit.InRangeMode ? StateType.Stand : StateType.MeleeStand);
                    
                    break;
                case StateType.PanicLoop:
                    if (!Model.Unit.IsSwarmed)
                    {
                        ChangeState(StateType.Stand);
                    }
                    else
                    {
                        // Panic ends early enough for the end clip to finish before the power
                        // does. For example, an end clip of 1.2 s and slack of 0.5 s start
                        // PanicEnd once under 1.7 s of power is left. Losing the swarm cuts
                        // straight to Stand.
                        var powerTimeLeft = (float) Model.Unit.CurrentState.ActivePowerTimeLeft;
                        BattleAnimInfo panicEndAnim = GetRandomAnimationVariation(BattleAnimCategoryType.LocomoPanicEnd);
                        if (powerTimeLeft < (float)panicEndAnim.Length + m_delayToPanicEnd)
                        {
                            ChangeState(StateType.PanicEnd);
                        }
                    }
                    break;
            }

            var simulationGlobal = Model.Simulation.GlobalSettings;
            // Locomotion clip speed follows move speed relative to a reference speed. For example,
            // moving at 1.5 against a march speed of 3 plays Walk at half speed.
            switch (m_state)
            {
                case StateType.Walk:
                    SetAnimationSpeed(0, (float) (Model.CurrentState.MoveSpeed/simulationGlobal.ArmyMarchSpeed));
                    break;
                case StateType.Jog:
                    SetAnimationSpeed(0, (float) (Model.CurrentState.MoveSpeed/simulationGlobal.SoldierJogSpeed));
                    break;
                case StateType.MeleeRun:
                    SetAnimationSpeed(0, (float) (Model.CurrentState.MoveSpeed/simulationGlobal.SoldierRunSpeed));
                    break;
                case StateType.MeleeFleeRun:
                    SetAnimationSpeed(0, (float)(Model.CurrentState.MoveSpeed / Model.Simulation.ChargeSettings.OptimalSpeed(Model.Unit)));
                    break;
            }

            // Checked last, so a death in this step still goes through the state logic above
            // before PostDead stops the animation.
            if (m_state != StateType.PostDead && Model.IsDead)
            {
                ChangeState(StateType.PostDead);
            }
        }

        private void ChangeMeleeFleeState()
        {
            // Only the model's Run flee state starts the flee clip; other flee states leave the
            // current state as it is.
            if (Model.CurrentState.MeleeFleeState == SoldierModel.MeleeFleeState.Run)
            {
                ChangeState(StateType.MeleeFleeRun);
            }
        }

        private static int UpdateSkillOrPowerEffect(ref int viewSkillOrPowerIndex, int modelSkillOrPowerIndex)
        {
            if (viewSkillOrPowerIndex != modelSkillOrPowerIndex)
            {
                viewSkillOrPowerIndex = modelSkillOrPowerIndex;
                return viewSkillOrPowerIndex;
            }
            return 0;
        }

        /// <summary>
        /// Panic starts only when more than five seconds of swarm power remain. Its start delay
        /// counts down only on calls made during that window.
        /// </summary>
        private void TryStartPanic()
        {
            if (Model.Unit.CurrentState.ActivePowerTimeLeft > Fixed32.Five)
            {
                m_delayToPanicStart -= Time.deltaTime;
                if (m_delayToPanicStart <= 0.0f)
                {
                    ChangeState(StateType.PanicStart);
                }
            }
        }

        /// <summary>
        /// Called when a one-shot layer-0 clip starts its fade-out. It returns one-shot states to
        /// their idle state: panic start continues into the loop, and a finished action goes to
        /// MeleeFightStand in melee or Stand otherwise.
        /// </summary>
        private void OnAnimationFadeout()
        {
            switch (m_state)
            {
                case StateType.StandAggro:
                    ChangeState(StateType.Stand);
                    break;
                case StateType.MeleeRunToStand:
                    ChangeState(StateType.MeleeStand);
                    break;
                case StateType.MeleeAggro:
                    ChangeState(StateType.MeleeStand);
                    break;
                case StateType.MeleeFightAggro:
                    ChangeState(StateType.MeleeFightStand);
                    break;
                case StateType.PanicStart:
                    ChangeState(StateType.PanicLoop);
                    break;
                case StateType.PanicEnd:
                    ChangeState(StateType.Stand);
                    break;
                case StateType.Action:
                    if (Model.IsAlive)
                    {
                        ChangeState(Model.Unit.IsInMelee ? StateType.MeleeFightStand : StateType.Stand);
                    }
                    break;
            }
        }
        #endregion States

        //--------------------------------------------RANGE ANIMATIONS--------------------------------------------
        #region Range Animations

        #region RangeStates
        private enum RangeStateType
        {
            /// <summary>
            /// Upper-body states for ranged soldiers. Finish means the range layer is not driven,
            /// either because there is no range attack or because the soldier died or won.
            /// </summary>
            Init,
            Idle,
            IdleToAim,
            Aim,
            Fire,
            AimToIdle,
            RangeToMeleeWeapon,
            Melee,
            MeleeToRangeWeapon,
            Finish,
        }

        #endregion RangeStates

        /// <summary>
        /// Counts fire states entered by this view.
        /// </summary>
        public int ProjectileCounter { get; private set; }

        /// <summary>
        /// Units without a range attack rest in Finish. In range mode the state goes from Init to
        /// Idle through RangeChangeState, which draws a delay. Otherwise Melee is set directly and
        /// the delay is left unchanged.
        /// </summary>
        private void RangeInitialise()
        {
            if (m_unit.Model.HasRangeAttack)
            {
                if (Model.Unit.InRangeMode)
                {
                    m_rangeState = RangeStateType.Init;
                    RangeChangeState(RangeStateType.Idle);
                }
                else
                {
                    m_rangeState = RangeStateType.Melee;
                }
            }
            else
            {
                m_rangeState = RangeStateType.Finish;
            }
        }

        /// <summary>
        /// Runs each step until Finish. Death moves to Finish once and records it. A fired range
        /// shot starts Fire at once. Other transitions wait for the random delay to run out while
        /// their condition holds.
        /// </summary>
        private void RangeUpdate(bool actionFired)
        {
            if (!Model.IsAlive && m_rangeViewAlive)
            {
                RangeChangeState(RangeStateType.Finish);
                m_rangeViewAlive = false;
                return;
            }

            if (actionFired && Model.CurrentState.ActionCategory == BattleAnimCategoryType.RangeFireToAim)
            {
                RangeChangeState(RangeStateType.Fire);
                return;
            }

            UnitModel.ModelState unitState = Model.Unit.CurrentState;
            switch (m_rangeState)
            {
                // Idle turns toward aiming when there is an enemy, no slot change and no Swarm.
                // Outside range mode it swaps to the melee weapon, or goes straight to Melee when
                // the unit has no separate range weapon.
                case RangeStateType.Idle:
                    if (unitState.RangeEnemy != null
                        && !unitState.InSlotChange
                        && Model.Unit.ActivePowerType != PowerType.Swarm)
                    {
                        m_rangeChangeStateDelay -= Time.deltaTime;
                        if (m_rangeChangeStateDelay <= 0.0f)
                        {
                            RangeChangeState(RangeStateType.IdleToAim);
                        }
                    }
                    else if (!Model.Unit.InRangeMode)
                    {
                        m_rangeChangeStateDelay -= Time.deltaTime;
                        if (m_rangeChangeStateDelay <= 0.0f)
                        {
                            RangeChangeState(Model.Unit.HasSeparateRangeWeapon ? RangeStateType.RangeToMeleeWeapon : RangeStateType.Melee);
                        }
                    }
                    break;
                case RangeStateType.Aim:
                    if (!Model.Unit.InRangeMode
                        || unitState.RangeEnemy == null
                        || unitState.InSlotChange
                        || Model.Unit.ActivePowerType == PowerType.Swarm)
                    {
                        m_rangeChangeStateDelay -= Time.deltaTime;
                        if (m_rangeChangeStateDelay <= 0.0f)
                        {
                            RangeChangeState(RangeStateType.AimToIdle);
                        }
                    }
                    break;
                // Melee returns to ranged use when the unit is melee-ranging or waiting, through a
                // weapon swap clip when the unit has one.
                case RangeStateType.Melee:
                    if (Model.Unit.IsMeleeRanging || Model.Unit.IsWaiting)
                    {
                        m_rangeChangeStateDelay -= Time.deltaTime;
                        if (m_rangeChangeStateDelay <= 0.0f)
                        {
                            RangeChangeState(Model.Unit.HasSeparateRangeWeapon ? RangeStateType.MeleeToRangeWeapon : RangeStateType.Idle);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Called when a range clip starts its fade-out. Transition clips move on to the state they
        /// lead into, and Fire goes back to Aim for the next shot.
        /// </summary>
        private void OnRangeAnimationFadeout()
        {
            switch (m_rangeState)
            {
                case RangeStateType.IdleToAim:
                    RangeChangeState(RangeStateType.Aim);
                    break;
                case RangeStateType.AimToIdle:
                    RangeChangeState(RangeStateType.Idle);
                    break;
                case RangeStateType.Fire:
                    RangeChangeState(RangeStateType.Aim);
                    break;
                case RangeStateType.RangeToMeleeWeapon:
                    RangeChangeState(RangeStateType.Melee);
                    break;
                case RangeStateType.MeleeToRangeWeapon:
                    RangeChangeState(RangeStateType.Idle);
                    break;
            }
        }

        /// <summary>
        /// Plays the entry clip for the new state at a randomised speed. Transition clips are
        /// skipped on sprites. Idle and Melee play nothing, and Finish fades layer 1. State and
        /// delay are always reset, even when the state does not change.
        /// </summary>
        private void RangeChangeState(RangeStateType newState)
        {
            switch (newState)
            {
                case RangeStateType.IdleToAim:
                    if (Client.PlatformQualitySettings.SoldiersTech != PlatformQualitySettings.ESoldiersTech.Sprites)
                        PlayAnimation(BattleAnimCategoryType.RangeIdleToAim, 0, RandomisedAnimationSpeed, false);
                    break;
                case RangeStateType.Aim:
                    PlayAnimation(BattleAnimCategoryType.RangeAim, 0, RandomisedAnimationSpeed, false);
                    break;
                case RangeStateType.Fire:
                    // The fire clip comes from the model's current action index and speed rather
                    // than a random variation, so the animation matches the shot the simulation
                    // fired.
                    ProjectileCounter++;
                    BattleAnimInfo animInfo = m_unit.Army.Battlefield.SoldierAnimationInfos[Model.CurrentState.ActionIndex];
                    PlayAnimation(animInfo, Model.CurrentState.ActionCategory, 0, (float) Model.CurrentState.ActionSpeed);
                    break;
                case RangeStateType.AimToIdle:
                    if (Client.PlatformQualitySettings.SoldiersTech != PlatformQualitySettings.ESoldiersTech.Sprites)
                        PlayAnimation(BattleAnimCategoryType.RangeAimToIdle, 0, RandomisedAnimationSpeed, false);
                    break;
                case RangeStateType.RangeToMeleeWeapon:
                    if (Client.PlatformQualitySettings.SoldiersTech != PlatformQualitySettings.ESoldiersTech.Sprites)
                        PlayAnimation(BattleAnimCategoryType.RangeToMeleeWeapon, 0, RandomisedAnimationSpeed, false);
                    break;
                case RangeStateType.MeleeToRangeWeapon:
                    if (Client.PlatformQualitySettings.SoldiersTech != PlatformQualitySettings.ESoldiersTech.Sprites)
                        PlayAnimation(BattleAnimCategoryType.MeleeToRangeWeapon, 0, RandomisedAnimationSpeed, false);
                    break;
                case RangeStateType.Finish:
                    FadeoutAnimationLayer(1);
                    break;
            }
            m_rangeState = newState;
            m_rangeChangeStateDelay = Random.Range(0.0f, 0.5f);
        }
        #endregion Range Animations
    }
}
