using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Base class to handle the multi-mobile group.
    /// The Sheep and Cattle are the same concept so we will refactor it as a separate class.
    /// </summary>
    public abstract class ClientGrazerMobile : ClientMobile
    {
        /// <summary>
        /// Helper class to handle a single member of the group
        /// </summary>
        class GrazerUnit
        {
            /// <summary>
            /// Position and rotation the unit currentlyis moving back from
            /// </summary>
            private readonly Vector3 m_moveStartPos;
            private readonly Quaternion m_moveStartRot;

            /// <summary>
            /// Position and rotation the unit is currently moving towards, or located at if no movement
            /// </summary>
            private readonly Vector3 m_moveTargetPos;
            private readonly Quaternion m_moveTargetRot;

            /// <summary>
            /// The unit's actual model
            /// </summary>
            private ModelControl m_modelControl;

            /// <summary>
            /// Id presently used by the unit
            /// </summary>
            readonly int m_index;

            /// <summary>
            /// Number of units in the group
            /// </summary>
            readonly int m_groupSize;

            /// <summary>
            /// Owner mobile instance
            /// </summary>
            readonly ClientGrazerMobile m_mobile;

            /// <summary>
            /// Constructor
            /// </summary>
            public GrazerUnit(ClientGrazerMobile mobile, GameObject prefab, int index, int groupSize)
            {
                // The unit keeps its owner, index and group size so the cell-based random layout
                // can be recomputed for the same slot later.
                m_mobile = mobile;
                m_index = index;
                m_groupSize = groupSize;

                // The model is built from the prefab's name rather than the prefab object, so the
                // chosen prefab only matters through its name.
                m_modelControl = new ModelControl(prefab.name);
                m_modelControl.SetParent(mobile.ClientRealmState.ClientRealm.MobilesGroupNode);
                m_modelControl.AnimationPlay("Breathe");
                m_modelControl.AnimationSetSpeed("Breathe", 1f); // Base speed

                // Move instantly to the target; animation to the cell will happen afterwards while refreshing on a cell migration
                GetTargetPositionAndRotation(m_mobile.ClientGridCell, 0f, out m_moveTargetPos, out m_moveTargetRot);
                m_modelControl.Position = m_moveTargetPos;
                m_modelControl.Rotation = m_moveTargetRot;

                // With no previous cell the start pose stays at its default of zero, and
                // FrameStepUpdate never lerps from it because migration also requires a previous
                // cell.
                if (m_mobile.Common.PreviousCell != null)
                {
                    GetTargetPositionAndRotation((ClientGridCell) m_mobile.Common.PreviousCell, 0f, out m_moveStartPos, out m_moveStartRot);
                }
            }

            /// <summary>
            /// Get the group's bounds
            /// </summary>
            public Bounds Bounds { get { return new Bounds(); } }
            /// <summary>
            /// Destroy a single unit
            /// </summary>
            public void Destroy()
            {
                if (m_modelControl != null)
                {
                    m_modelControl.Destroy();
                    m_modelControl = null;
                }
            }
            /// <summary>
            /// Update owned model control
            /// </summary>
            public void FrameStepUpdate()
            {
                // Migration state is read from the realm every frame rather than cached, so the
                // unit follows the cell action's progress directly.
                var migratingAction = m_mobile.ClientRealmState.GetCellAction(m_mobile.GridCell, CellActionType.Migrating);
                if (migratingAction != null && m_mobile.Common.PreviousCell != null)
                {
                    // Update migration
                    float eFactor = Easing.Function(Easing.Equation.SinInOut, migratingAction.Progress, 0f, 1f, 1f);
                    AnimateMigration(eFactor);
                }
                else
                {
                    // Stop migration
                    m_modelControl.Rotation = m_moveTargetRot;
                    TryStartIdleAnimation();
                }

                // Elevate ground
                Vector3 pos = m_modelControl.Position;
                // Height correction runs after both branches so walking and idle units follow the
                // terrain.
                RealmRendering.HeightCorrect(ref pos);
                m_modelControl.Position = pos;

                m_modelControl.Update(Time.deltaTime);
            }

            /// <summary>
            /// Show migration visually
            /// </summary>
            private void AnimateMigration(float migrationProgress)
            {
                Vector3 pos = Vector3.Lerp(m_moveStartPos, m_moveTargetPos, migrationProgress);

                // Facing comes from the cell-to-cell direction, so every unit in the group faces
                // the same way while walking, whatever its own offset.
                Vector3 previousCellVectorDiff = m_mobile.ClientGridCell.Position - ((ClientGridCell)m_mobile.Common.PreviousCell).Position;
                // Atan2 is measured from the x axis and counterclockwise while Unity yaw is
                // clockwise from +z, hence the negation and the 90 degree shift; a move along +x
                // gives 0 + 90 = 90 degrees.
                Quaternion rot = new Quaternion { eulerAngles = new Vector3(0f, (-Mathf.Rad2Deg * Mathf.Atan2(previousCellVectorDiff.z, previousCellVectorDiff.x)) + 90f, 0f) };

                m_modelControl.Rotation = rot;
                m_modelControl.Position = pos;

                TryStartWalkingAnimation();
            }
            /// <summary>
            /// Start walking animation if possible
            /// </summary>
            private void TryStartWalkingAnimation()
            {
                // Returning early when Walk is already playing avoids restarting the clip every
                // frame.
                if (!m_modelControl.AnimationHas("Walk") || m_modelControl.AnimationIsPlaying("Walk"))
                {
                    return;
                }

                m_modelControl.AnimationPlay("Walk");
            }
            /// <summary>
            /// Start idle or non-targeted animation (EatingGrass, Breath, etc)
            /// </summary>
            private void TryStartIdleAnimation()
            {
                // A new idle clip is only picked once none of the idle clips is playing, so each
                // clip finishes before the next roll.
                if (m_modelControl.AnimationIsPlaying("Breathe") || m_modelControl.AnimationIsPlaying("Moo") || m_modelControl.AnimationIsPlaying("Bleat") || m_modelControl.AnimationIsPlaying("EatingGrass"))
                {
                    return;
                }

                // Range with integer bounds excludes the maximum, so this gives 0, 1 or 2 with
                // equal odds; a roll whose clip the model lacks plays nothing and is retried next
                // frame.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        if (m_modelControl.AnimationHas("Breathe"))
                        {
                            m_modelControl.AnimationPlay("Breathe");
                        }
                        break;
                    case 1:
                        // Cattle and sheep share this slot: Moo is tried first and Bleat is the
                        // fallback.
                        if (m_modelControl.AnimationHas("Moo"))
                        {
                            m_modelControl.AnimationPlay("Moo");
                        }
                        else if (m_modelControl.AnimationHas("Bleat"))
                        {
                            m_modelControl.AnimationPlay("Bleat");
                        }
                        break;
                    case 2:
                        if (m_modelControl.AnimationHas("EatingGrass"))
                        {
                            m_modelControl.AnimationPlay("EatingGrass");
                        }
                        break;
                    default:
                        break;
                }
            }

            private void GetTargetPositionAndRotation(ClientGridCell cell, float time, out Vector3 targetPosition, out Quaternion targetRotation)
            {
                // The time argument is unused here, so the layout depends only on the cell, index
                // and group size and is the same every time it is recomputed.
                float cellRadius = ClientRealm.TerrainSettings.CellRadius;

                // Random seed = cell's seed, correcting with the index to prevent similar roll overs on all seleted cells' items; then mapped backwards with cell count
                System.Random random = new System.Random(cell.RandomSeed * cell.HexGrid.Cells[m_groupSize - m_index, m_index].RandomSeed);

                Vector3 deOffset = Vector3.zero;
                // Offsets of up to 0.6 radius on each axis keep units near the centre; with a
                // radius of 10, x and z each fall in -6..6.
                deOffset.x = Mathf.Lerp(cellRadius * -0.6f, cellRadius * 0.6f, (float)random.NextDouble());
                deOffset.z = Mathf.Lerp(cellRadius * -0.6f, cellRadius * 0.6f, (float)random.NextDouble()); // 0.6f to not exceed the cell border 

                float deRotation = Mathf.Lerp(-180f, 180f, (float)random.NextDouble());

                targetPosition = cell.Position + deOffset;
                targetRotation = new Quaternion { eulerAngles = new Vector3(0f, deRotation, 0f) };
            }

            /// <summary>
            /// The returned noise value is ignored by its only caller; only
            /// generatedSeed is used, and it is used to pick the prefab.
            /// </summary>
            public static float GetPositionNoiseWithNextRandomSeed(ClientGridCell cell, int index, float time, out int generatedSeed)
            {
                if (cell == null)
                {
                    generatedSeed = 0;
                    return 0f;
                }

                // The time is folded into [0,1) with a period of 100000 seconds, so the seed and
                // the prefab choice change with time since startup.
                float seed = (time % 100000f) / 100000f;
                int gridX = cell.X + ((index + 1) * cell.HexGrid.CellCountX);   // Index is partial, translate it to a grid rang
                int gridY = cell.Y + ((index + 1) * cell.HexGrid.CellCountY);
                float noisex = ((float)gridX) * Mathf.Sin((2f * Mathf.PI) * seed);
                float noisey = ((float)gridY) * Mathf.Cos((2f * Mathf.PI) * seed);
                // The x-derived part is shifted into the high 16 bits and OR-ed with the y part.
                // Large values can overlap or overflow, which only changes which seed is produced.
                generatedSeed = (((int)(gridX * (seed + 1f))) << 0x10) | ((int)(gridY * (seed + 1f)));
                return Mathf.PerlinNoise(noisex, noisey);
            }
        } // GrazerUnit

        /// <summary>
        /// Flag to know if we need a display refresh on shearing
        /// </summary>
        private bool m_shearedDisplay;

        /// <summary>
        /// Abstract function to make the type generic.
        /// In Sheep we get the default and sheared model versions while with cattle we only have one.
        /// </summary>
        /// <param name="randomSeed">Current seed for the type</param>
        /// <returns>Model for the instance depending on type</returns>
        protected abstract GameObject GetGrazerPrefab(int randomSeed);

        /// <summary>
        /// Creatures that belong to the group
        /// </summary>
        private readonly List<GrazerUnit> m_grazers = new List<GrazerUnit>();

        /// <summary>
        /// Base constructor
        /// </summary>
        protected ClientGrazerMobile(RealmState realmState, GridCell cell, MobileType type)
            : base(realmState, cell, type)
        {
        }

        /// <summary>
        /// Fixed at the cell level as the mobile moves as a group
        /// </summary>
        public override Vector3 Position { get { return ClientGridCell.Position; } }
        /// <summary>
        /// Checks for migrations on any of the npcs in the group and keeps that state for the entire group
        /// </summary>
        public override bool MovingBetweenCells
        {
            // The whole group shares one migration flag because the migrating action is stored on
            // the cell, not on each unit.
            get { return ClientRealmState.GetCellAction(GridCell, CellActionType.Migrating) != null; }
        }
        /// <summary>
        /// Checks if any of the npcs is the target
        /// </summary>
        public override bool Contains(Vector3 groundPosition)
        {
            // An empty group, for example when the size multiplier rounds the group down to zero,
            // contains nothing.
            if (m_grazers.Count == 0)
            {
                return false;
            }
            Bounds b = m_grazers[0].Bounds;
            for (int i = 1; i < m_grazers.Count; ++i)
            {
                b.Encapsulate(m_grazers[i].Bounds);
            }

            // We are testing the group selection as a whole so we squash the boundary to look mainly at the center and the ground unit's height
            b.center = new Vector3(b.center.x, groundPosition.y, b.center.z);
            return b.Contains(groundPosition);
        }

        /// <summary>
        /// Destroy the group
        /// </summary>
        public override void DestroySelf()
        {
            base.DestroySelf();
            DestroyGrazerDisplay();
        }

        /// <summary>
        /// Frame update, single instance going through all creatures in the group
        /// </summary>
        public override void FrameStepUpdate(float deltaRealtime)
        {
            base.FrameStepUpdate(deltaRealtime);

            var cell = (ClientGridCell) GridCell;
            // Groups more than a 30 margin outside the camera limits skip per-unit updates, so
            // their animations and positions freeze until they are back in view.
            if (!cell.ClientRealmState.RealmCamera.IsInsideLimits(cell.Position, 30f))
            {
                return;
            }

            // Frame update per grazer unit
            foreach (var grazer in m_grazers)
            {
                grazer.FrameStepUpdate();
            }
        }

        /// <summary>
        /// Create all parts of the client mobile
        /// </summary>
        public override void CreateDisplay()
        {
            base.CreateDisplay();

            // The group is rebuilt only when the member count or the sheared state changes, so
            // sheared sheep swap models while other redraws keep the existing units.
            if (m_grazers.Count != GetGroupSizeMod() || HasBeenSheared != m_shearedDisplay)
            {
                DestroyGrazerDisplay();
                CreateGrazerUnit();
            }
        }

        /// <summary>
        /// Makes the group size get a sheep/cattle independent amount of members
        /// </summary>
        /// <returns>Unleashed group size</returns>
        private int GetGroupSizeMod()
        {
            // Types other than Sheep and Cattle keep the raw size. The cast truncates, so a size
            // of 3 with a multiplier of 1.5 gives 4, not 4.5.
            int groupSize = Grazer.GroupSize;
            switch (Grazer.GrazerType)
            {
                case GrazerType.Sheep:
                    groupSize = (int)(groupSize * ClientRealm.ClientCreaturesMiscSettings.GrazerSheepMod);
                    break;
                case GrazerType.Cattle:
                    groupSize = (int)(groupSize * ClientRealm.ClientCreaturesMiscSettings.GrazerCattleMod);
                    break;
            }
            return groupSize;
        }

        /// <summary>
        /// Create the group
        /// </summary>
        private void CreateGrazerUnit()
        {
            int groupSize = GetGroupSizeMod();
            for (int index = 0; index < groupSize; ++index)
            {
                int randomSeed;
                // The seed mixes in real time, so a rebuild can pick different prefabs even though
                // the positions stay the same.
                GrazerUnit.GetPositionNoiseWithNextRandomSeed(ClientGridCell, index, Time.realtimeSinceStartup, out randomSeed);

                GameObject prefab = GetGrazerPrefab(randomSeed);
                m_grazers.Add(new GrazerUnit(this, prefab, index, groupSize));
            }

            // Set state
            m_shearedDisplay = HasBeenSheared;
        }

        /// <summary>
        /// Destroy the group display
        /// </summary>
        private void DestroyGrazerDisplay()
        {
            foreach (var grazer in m_grazers)
            {
                grazer.Destroy();
            }

            // The list is cleared so the count check in CreateDisplay sees an empty group after
            // destruction.
            m_grazers.Clear();
        }
    }
}
