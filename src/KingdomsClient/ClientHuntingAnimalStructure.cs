/*
 * Keeps a herd of animated animals on a hunting structure's cell, sized by how much extractable
 * resource remains. CreateDisplay works out the group size, adds animals through the subclass's
 * CreateAnimal or removes them from the end, and passes the size to every animal. FrameStepUpdate
 * then steps each animal, and DestroySelf removes them all. Each HuntingAnimal owns a
 * ModelControl, starts at a seeded spot in its own angular slot around the cell centre, and
 * wanders to random points in that slot. It turns before it walks and leaves arrival behaviour to
 * the subclass's ChangeAnim.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient {
    public abstract class ClientHuntingAnimalStructure : ClientStructure {
        protected readonly List<HuntingAnimal> m_animals = new List<HuntingAnimal>();
        protected int m_groupSize;
        protected abstract int MaxGroupSize { get; }

        protected ClientHuntingAnimalStructure(ClientRealmState realmState, ClientGridCell cell) : base( realmState, cell ) {}

        protected abstract HuntingAnimal CreateAnimal();

        #region Unity

        public override void CreateDisplay() {
            var normal = Extractable.ExtractableResourceValue / (float)Extractable.MaxExtractableResourceValue;
            // Scales with the remaining resource but never drops below one animal; for example,
            // MaxGroupSize 5 with 30 of 100 left gives ceil(1.5) = 2.
            m_groupSize = Mathf.Max(1, Mathf.CeilToInt( MaxGroupSize * normal ) );
            
            // Any shortfall is added as new animals; when the herd is already large enough, extras
            // are destroyed from the end instead.
            var count = Mathf.Max( 0, m_groupSize - m_animals.Count );

            if (count == 0) {
                while (m_animals.Count > m_groupSize) {
                    var herd = m_animals[m_animals.Count - 1];
                    m_animals.RemoveAt( m_animals.Count - 1);
                    herd.Destroy();
                }
            } else {
                for (int i = 0; i < count; i++) {
                    m_animals.Add( CreateAnimal() );
                }
            }

            foreach (var herd in m_animals) {
                // Each animal uses the size to space its slot, so the animals that remain spread
                // out again after a resize.
                herd.GroupSize = m_groupSize;
            }
        }

        public override void FrameStepUpdate() {
            base.FrameStepUpdate();
            foreach (var animal in m_animals) {
                animal.FrameStepUpdate();
            }
        }
        #endregion

        public override void DestroySelf() {
            base.DestroySelf();
            foreach (var worker in m_animals) {
                worker.Destroy();
            }
            m_animals.Clear();
        }
        public abstract class HuntingAnimal {
            private Vector3 m_targetPosition;
            private Quaternion m_targetRotation;
            private Vector3 m_position;
            protected ModelControl m_modelControl;
            private float m_targetMovingInterval;
            protected float m_targetIdleInterval;
            private int m_groupSize;

            public int GroupSize {
                set { m_groupSize = value; }
            }

            private readonly ClientGridCell m_cell;
            private readonly int m_index;
            private readonly ClientHuntingAnimalStructure m_structure;

            protected HuntingAnimal(ClientGridCell cell, GameObject gameObject, ClientHuntingAnimalStructure structure, int animalIndex, int groupSize, HuntingAnimal previousState = null) {
                m_cell = cell;
                m_index = animalIndex;
                m_groupSize = groupSize;
                m_structure = structure;

                m_modelControl = new ModelControl(gameObject.name);
                
                // Seeding by cell seed plus index gives each animal a repeatable start position
                // and facing.
                Random.seed = GridCell.RandomSeed + animalIndex;
                var radius = Mathf.Lerp(ClientRealm.TerrainSettings.CellRadius * 0.2f, ClientRealm.TerrainSettings.CellRadius * 0.7f, UnityEngine.Random.Range(0f, 1f));
                // Divides the circle into equal slots; for example, group size 4 puts index 1 at
                // 90 degrees, offset along +x at a radius between 20% and 70% of the cell radius.
                var angle = 360f / m_groupSize * animalIndex;
                var offset = new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0, Mathf.Cos(Mathf.Deg2Rad * angle)) * radius;
                var position = ( (ClientGridCell)GridCell).Position + offset;
                RealmRendering.HeightCorrect(ref position);
                m_modelControl.Position = position;
                var rotation = UnityEngine.Random.Range(0, 360);
                m_modelControl.Rotation = new Quaternion { eulerAngles = new Vector3(0, rotation, 0) };
                // m_targetMovingInterval starts at zero, so the first frame update picks a fresh
                // target and heading.
                m_targetPosition = GetTargetPosition();
                m_targetRotation = GetTargetRotation();
                m_targetIdleInterval = 0f;
            }

            private KingdomsRealm.GridCell GridCell => m_structure.GridCell;

            public void Destroy() {
                m_modelControl.Destroy();
            }

            public void FrameStepUpdate() {
                // Skips paused or zero-length frames, which also keeps the speed division below
                // from dividing by zero.
                if (Time.deltaTime <= 0) return;
                
                m_targetIdleInterval -= Time.deltaTime;
                m_targetMovingInterval -= Time.deltaTime;
                var targetRotation = Quaternion.Angle(m_targetRotation, m_modelControl.Rotation);
                // Quaternion.Angle already lies between 0 and 180, so this only folds 180 to 0.
                var rotationAngle = Mathf.Abs( targetRotation ) % 180;
                // Speed measured from last frame's movement drives the walk animation rate.
                var speed = (m_modelControl.Position - m_position).magnitude / Time.deltaTime;
                m_position = m_modelControl.Position;

                //when your movement interval is over, lets move to a new position
                if (m_targetMovingInterval <= 0f) {
                    // Set below zero so that arriving at the new target triggers ChangeAnim.
                    m_targetIdleInterval = -1;
                    m_targetPosition = GetTargetPosition();
                    var dir = (m_targetPosition - m_modelControl.Position).normalized;
                    m_targetRotation = Quaternion.LookRotation(dir, Vector3.up);
                    // Integer range, so the next target comes after 5 to 19 seconds.
                    m_targetMovingInterval = UnityEngine.Random.Range(5, 20);
                }

                var remainingPath = (m_targetPosition - m_modelControl.Position);
                var distance = Mathf.Abs( remainingPath.magnitude );

                // Within two units counts as arrived.
                var good = distance <= 2f;

                
                // Movement slows while the animal still has to turn: 0 degrees gives full speed,
                // 45 gives half, and 90 or more stops it.
                var speedDegrees = 1f - Mathf.Min( 90f, rotationAngle ) / 90f; 
                // Turn-rate factor running from 0.5 up to 1 at a full half-turn.
                var rotFix = Mathf.Max( 0.5f, rotationAngle / 180f );

                UpdatePosition( ClientRealm.ClientNaturalFoodSettings.TranslationVelocity * speedDegrees );

                if ( !good ) {
                    m_modelControl.AnimationCrossFade( "Walk" );
                    m_modelControl.AnimationSetSpeed( "Walk", speed * speedDegrees * ClientRealm.ClientNaturalFoodSettings.TranslationAnimationVelocity );
                } else if (m_targetIdleInterval <= 0f || m_modelControl.AnimationIsPlaying("Walk")) {
                    ChangeAnim();
                }
                UpdateRotation( ClientRealm.ClientNaturalFoodSettings.RotationVelocity * 4f * rotFix );

                m_modelControl.Update(Time.deltaTime);
            }

            /// <summary>
            /// Override to apply logic on discovering this herd has arrived at its target.
            /// </summary>
            protected abstract void ChangeAnim();

            Vector3 GetTargetPosition() {
                // A fresh System.Random sets the radius, so it does not follow the seeded
                // UnityEngine.Random sequence.
                var radius = Mathf.Lerp(ClientRealm.TerrainSettings.CellRadius * 0.2f, ClientRealm.TerrainSettings.CellRadius * 0.7f, (float)new System.Random().NextDouble());
                var angle = 360f / m_groupSize * m_index;
                var offset = new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0, Mathf.Cos(Mathf.Deg2Rad * angle)) * radius;

                var offsetDirection = UnityEngine.Random.Range(0, 2);
                // A random side, 0 or 1, picks one of the two perpendiculars in the ground plane.
                var perpendicularOffsetDir = Vector3.Cross(offset.normalized, offsetDirection == 0 ? Vector3.up : Vector3.down); //cross product to find perpendicularOffsetDir
                var maximumPerpendicularOffset = radius * 0.4f;

                // The target lies in the animal's slot, pushed sideways by up to 40% of the
                // radius.
                return m_cell.Position + offset + perpendicularOffsetDir.normalized * UnityEngine.Random.Range(0, maximumPerpendicularOffset);
            }

            void UpdateRotation(float velocity) {
                m_modelControl.Rotation = Quaternion.Slerp(m_modelControl.Rotation, m_targetRotation, velocity);
            }

            void UpdatePosition(float velocity) {
                // Moves a fixed fraction of the way each frame, not scaled by frame time, then
                // snaps to terrain height.
                var pos = Vector3.Slerp( m_modelControl.Position, m_targetPosition, velocity );
                RealmRendering.HeightCorrect( ref pos );
                m_modelControl.Position = pos;
            }

            Quaternion GetTargetRotation() {
                // Random yaw, used only for the initial target rotation.
                var newRot = Mathf.Lerp(0, 360, UnityEngine.Random.Range(0f, 1f));
                return new Quaternion { eulerAngles = new Vector3(0, newRot, 0) };
            }
        }
    }
}
