/*
 * Animates a small herd of deer models scattered around a grid cell's centre. CreateDisplay
 * rebuilds the herd only when the realm's season differs from the one last built. For each deer it
 * picks the prefab, starting spot, heading and idle clip. FrameStepUpdate then runs
 * UpdateLocalPosition for every deer each frame. That method counts down each deer's idle and
 * walking timers, sometimes picks a new spot and heading, turns the model and walks it there, or
 * else falls back to a random looping idle clip through StartGrazing. Placement is spread by
 * index, so each deer keeps to its own sector of the cell.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
    public class ClientNaturalFoodStructure : ClientStructure
    {
        /// <summary>
        /// Number of deer built per cell; it also divides the circle into equal sectors in
        /// GetTargetPosition.
        /// </summary>
        private readonly int m_groupSize;
        /// <summary>
        /// Count is not a real state; it is the exclusive upper bound when StartGrazing draws a
        /// random idle state.
        /// </summary>
        private enum IdleStateType { Bleat, Breathe, Eating, Count }
        private class Deer
        {
            public int Index;
            public IdleStateType IdleState;
            /// <summary>
            /// Clip lengths in seconds, read from the prefab, used to turn a loop count into an
            /// idle duration.
            /// </summary>
            public readonly Dictionary<IdleStateType, float> AnimationLengths = new Dictionary<IdleStateType, float>();
            public bool IsMoving;
            public ModelControl Model;
            public Vector3 TargetPosition;
            public Quaternion TargetRotation;
            /// <summary>
            /// Model position as of the previous update, used to measure how far the deer moved in
            /// one frame.
            /// </summary>
            public Vector3 Position;
            /// <summary>
            /// Seconds left on the current idle clip; it counts down in UpdateLocalPosition and may
            /// go negative.
            /// </summary>
            public float TargetIdleInterval;
            /// <summary>
            /// Seconds before a new walk-or-idle choice is allowed; it also counts down on every
            /// update.
            /// </summary>
            public float TargetMovingInterval;
        }
        private readonly List<Deer> m_deer = new List<Deer>();

        public ClientNaturalFoodStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
        {
            m_groupSize = 6;

        }

        private SeasonType m_season = SeasonType.None;

        public override void CreateDisplay()
        {
            // m_season starts as None, so the first call builds the herd unless the realm also
            // reports None; later calls rebuild only after a season change.
            if (ClientRealmState.Season == m_season)
                return;

            foreach (Deer deer in m_deer)
            {
                deer.Model.Destroy();
            }
            m_deer.Clear();

            for (int i = 0; i < m_groupSize; i++)
            {
                // Reseeding with the cell seed plus the index makes this iteration's
                // UnityEngine.Random draws, such as the prefab choice, repeat for the same cell
                // and deer.
                Random.seed = GridCell.RandomSeed + i;
                int index = Random.Range(0, ClientRealm.ClientNaturalFoodSettings.DeerModels.Length);
                GameObject model = ClientRealm.ClientNaturalFoodSettings.DeerModels[index];
                var deer = new Deer
                {
                    Index = i,
                    Model = new ModelControl(model.name),
                    TargetPosition = GetTargetPosition(i, ClientGridCell),
                    TargetRotation = GetTargetRotation(),
                    TargetIdleInterval = 0
                };

                deer.Model.SetParent(ClientGridCell.GroupNode);
                deer.Model.Position = deer.TargetPosition;
                deer.Model.Rotation = deer.TargetRotation;
                deer.AnimationLengths.Clear();
                // Each deer prefab must provide Animation clips named Moo, breathe and
                // eating_grass, because the lengths are read straight from them.
                deer.AnimationLengths.Add(IdleStateType.Bleat, model.transform.GetComponent<Animation>()["Moo"].length);
                deer.AnimationLengths.Add(IdleStateType.Breathe, model.transform.GetComponent<Animation>()["breathe"].length);
                deer.AnimationLengths.Add(IdleStateType.Eating, model.transform.GetComponent<Animation>()["eating_grass"].length);
                // Starting every clip at a random point keeps the herd from animating in step.
                deer.Model.AnimationSetTime("Moo", deer.Model.AnimationGetLength("Moo") * Random.Range(0f, 1f));
                deer.Model.AnimationSetTime("breathe", deer.Model.AnimationGetLength("breathe") * Random.Range(0f, 1f));
                deer.Model.AnimationSetTime("eating_grass", deer.Model.AnimationGetLength("eating_grass") * Random.Range(0f, 1f));
                StartGrazing(deer);

                // One update pass right away sets up the timers and rotation before the first
                // frame step.
                UpdateLocalPosition(deer);

                m_deer.Add(deer);
            }

            m_season = ClientRealmState.Season;
        }

        /// <summary>
        /// Removes the base display, then every deer model this class created.
        /// </summary>
        public override void DestroySelf()
        {
            base.DestroySelf();
            if (m_deer != null)
            {
                foreach (Deer deer in m_deer)
                {
                    deer.Model.Destroy();
                }
                m_deer.Clear();
            }
        }

        private void UpdateLocalPosition(Deer deer)
        {
            // Skipping a zero or negative frame time avoids dividing by zero in the speed
            // calculation below and keeps the timers still while paused.
            if (Time.deltaTime <= 0f)
                return;

            deer.TargetIdleInterval -= Time.deltaTime;
            deer.TargetMovingInterval -= Time.deltaTime;
            // distance and angularDistance are measured before any new target is picked below, so
            // a freshly chosen target only starts the walk on a later update.
            Vector3 targetPositionDistance = deer.TargetPosition - deer.Model.Position;

            var distance = Mathf.Abs(targetPositionDistance.magnitude);
            var targetDistance = Quaternion.Angle(deer.TargetRotation, deer.Model.Rotation);
            var angularDistance = Mathf.Abs(targetDistance);

            // Compute the magnitude
            float speed = (deer.Model.Position - deer.Position).magnitude / Time.deltaTime;
            // Stored for the next update's speed measurement.
            deer.Position = deer.Model.Position;
            // A new decision is made only once the walking timer has run out and the deer is
            // within 2 units of its target.
            if (deer.TargetMovingInterval <= 0.0f && distance < 2.0f)
            {
                // Marks the idle time as spent; the grazing branch below replaces it with a fresh
                // duration.
                deer.TargetIdleInterval = -1;

                // About a 10% chance to walk each time a decision is made.
                deer.IsMoving = Random.Range(0f, 1f) < 0.1f;
                if (deer.IsMoving)
                {
                    deer.TargetPosition = GetTargetPosition(deer.Index, ClientGridCell);
                    Vector3 targetPositionDistance2 = (deer.TargetPosition - deer.Model.Position).normalized;
                    deer.TargetRotation = Quaternion.LookRotation(targetPositionDistance2, Vector3.up);
                    // Integer Random.Range excludes the upper bound, so the walk timer is a whole
                    // number of seconds from 5 to 19.
                    deer.TargetMovingInterval = Random.Range(5, 20);
                }
                else
                {
                    StartGrazing(deer);
                }
            }

            // Once the idle clip time is spent while the model is still 15 degrees or more off its
            // target heading, a fresh idle clip and duration are drawn.
            if (deer.TargetIdleInterval <= 0.0f && angularDistance >= 15.0f)
            {
                StartGrazing(deer);
            }

            // The deer walks only when it is far from the target and already within 15 degrees of
            // facing it; otherwise it only turns at the base rate.
            if (deer.IsMoving && distance > 2.0f && angularDistance < 15.0f)
            {
                UpdatePosition(deer);
                // While walking, heading corrections use ten times the base rotation rate.
                UpdateRotation(deer, ClientRealm.ClientNaturalFoodSettings.RotationVelocity * 10.0f);

                deer.Model.AnimationCrossFade("Walk");
                // Scaling the walk clip by the measured ground speed keeps the legs matched to the
                // actual movement.
                deer.Model.AnimationSetSpeed("Walk", speed * ClientRealm.ClientNaturalFoodSettings.TranslationAnimationVelocity);
            }
            else
            {
                UpdateRotation(deer, ClientRealm.ClientNaturalFoodSettings.RotationVelocity);
            }
        }

        private void StartGrazing(Deer deer)
        {
            // Integer Random.Range excludes Count, so only Bleat, Breathe or Eating are drawn.
            deer.IdleState = (IdleStateType)(Random.Range(0, (int)IdleStateType.Count));
            switch (deer.IdleState)
            {
                case IdleStateType.Bleat:
                    deer.Model.AnimationCrossFade("Moo");
                    deer.Model.AnimationSetWrap("Moo", WrapMode.Loop);
                    deer.Model.AnimationSetSpeed("Moo", 1.0f);
                    // The loop count is drawn from 1 to the maximum inclusive; for example, a 2 s
                    // clip with a maximum of 3 idles for 2, 4 or 6 s.
                    deer.TargetIdleInterval = deer.AnimationLengths[IdleStateType.Bleat] * Random.Range(1, ClientRealm.ClientNaturalFoodSettings.MaxBleatingLoops + 1);
                    break;
                case IdleStateType.Breathe:
                    deer.Model.AnimationCrossFade("breathe");
                    deer.Model.AnimationSetWrap("breathe", WrapMode.Loop);
                    deer.Model.AnimationSetSpeed("breathe", 1.0f);
                    deer.TargetIdleInterval = deer.AnimationLengths[IdleStateType.Breathe] * Random.Range(1, ClientRealm.ClientNaturalFoodSettings.MaxBreathingLoops + 1);
                    break;
                case IdleStateType.Eating:
                    deer.Model.AnimationCrossFade("eating_grass");
                    deer.Model.AnimationSetWrap("eating_grass", WrapMode.Loop);
                    deer.Model.AnimationSetSpeed("eating_grass", 1.0f);
                    deer.TargetIdleInterval = deer.AnimationLengths[IdleStateType.Eating] * Random.Range(1, ClientRealm.ClientNaturalFoodSettings.MaxEatingLoops + 1);
                    break;
            }
        }

        private Quaternion GetTargetRotation()
        {
            // Random heading about the vertical axis, anywhere from 0 to 360 degrees.
            float heightOffset = Mathf.Lerp(0, 360, Random.Range(0.0f, 1.0f));
            return new Quaternion { eulerAngles = new Vector3(0, heightOffset, 0) };
        }

        private Vector3 GetTargetPosition(int index, ClientGridCell cell)
        {
            // The radial distance lies between 20% and 70% of the cell radius and comes from a new
            // System.Random, not from the UnityEngine.Random seed set in CreateDisplay.
            float targetDistance = Mathf.Lerp(ClientRealm.TerrainSettings.CellRadius * 0.2f, ClientRealm.TerrainSettings.CellRadius * 0.7f, (float)new System.Random().NextDouble());
            // Each index gets its own angle; with 6 deer, index 2 sits at 120 degrees.
            float heightOffset = 360.0f / m_groupSize * index;

            // Example: at 120 degrees the direction is (0.866, 0, -0.5), scaled by the chosen
            // distance, such as 4.5 for a cell radius of 10 and a draw of 0.5.
            Vector3 start = new Vector3(Mathf.Sin(Mathf.Deg2Rad * heightOffset), 0, Mathf.Cos(Mathf.Deg2Rad * heightOffset)) * targetDistance;
            int dir = Random.Range(0, 2);
            // Crossing the horizontal direction with up or down gives a sideways vector pointing
            // to one side or the other.
            Vector3 perp = Vector3.Cross(start.normalized, dir == 0 ? Vector3.up : Vector3.down);

            // The sideways jitter is at most 40% of the radial distance, which is 1.8 units in the
            // example above.
            float randomLength = targetDistance * 0.4f;
            return cell.Position + start + perp.normalized * Random.Range(0.0f, randomLength);
        }

        private void UpdateRotation(Deer deer, float velocity)
        {
            // Slerp clamps the fraction to 0..1, so each call closes that share of the remaining
            // angle and the heading approaches the target without overshooting.
            deer.Model.Rotation = Quaternion.Slerp(deer.Model.Rotation, deer.TargetRotation, velocity);
        }

        private void UpdatePosition(Deer deer)
        {
            // Each call steps towards the target by the TranslationVelocity fraction using
            // Vector3.Slerp, then passes the result by ref to RealmRendering.HeightCorrect before
            // applying it.
            Vector3 position = Vector3.Slerp(
                deer.Model.Position,
                deer.TargetPosition,
                ClientRealm.ClientNaturalFoodSettings.TranslationVelocity
                );

            RealmRendering.HeightCorrect(ref position);
            deer.Model.Position = position;
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();
            // Each deer's behaviour is updated before its model's animation advances by the same
            // frame time.
            foreach (Deer deer in m_deer)
            {
                UpdateLocalPosition(deer);
                deer.Model.Update(Time.deltaTime);
            }
        }
    }
}
