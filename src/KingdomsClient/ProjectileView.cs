namespace KingdomsClient
{
    using KingdomsBattle;
    using UnityEngine;

    /// <summary>
    /// The model of one projectile: in flight along an arc from its launch point to its target,
    /// then stuck in the ground for a while, or stuck in a soldier (a chest arrow, an impaling
    /// bolt) for as long as the soldier shows it.
    /// </summary>
    public class ProjectileView
    {
        /// <summary>
        /// Heights above the ground at which projectiles leave the shooter and reach a soldier.
        /// </summary>
        private const float LaunchHeight = 1.5f;
        private const float TargetHeight = 1.0f;

        private readonly ProjectileType m_type;
        private readonly BattlefieldView m_battlefield;
        private readonly Vector3 m_scale;
        private float m_landedTime;

        public ProjectileView(ProjectileType type, Transform parentNode, BattlefieldView battlefield)
        {
            m_type = type;
            m_battlefield = battlefield;

            GameObject prefab = ClientBattle.BattleSettings.GetProjectilePrefab(type);
            Transform = Object.Instantiate(prefab).transform;
            Transform.parent = parentNode;
            m_scale = prefab.transform.localScale;
            Transform.localScale = m_scale;
        }

        public Transform Transform { get; private set; }

        /// <summary>
        /// Places the projectile on its arc for the model's progress; position is the local
        /// battlefield position it takes.
        /// </summary>
        public void FramestepUpdate(ProjectileModel model, float zoom, out Vector3 position)
        {
            ProjectileModel.ModelState state = model.CurrentState;
            float progress = Mathf.Clamp01((float)model.Progress((Fixed32)ClientBattle.BattleSettings.GetProjectileStartDelay(m_type)));

            Vector3 from = m_battlefield.GetTerrainPosition(state.FromPosition, true) + Vector3.up * LaunchHeight;
            // A projectile aimed at a soldier follows him; one aimed at the ground lands on it.
            Vector3 to = (state.ToSoldier != null)
                ? m_battlefield.GetTerrainPosition(state.ToSoldier.Position, true) + Vector3.up * TargetHeight
                : m_battlefield.GetTerrainPosition(state.ToPosition, true);

            // A parabola over the straight line: its top is the arc height times the distance,
            // reached half way.
            float arc = ClientBattle.BattleSettings.GetProjectileArcHeight(m_type) * Vector3.Distance(from, to);
            position = Vector3.Lerp(from, to, progress) + Vector3.up * (4.0f * arc * progress * (1.0f - progress));
            Vector3 direction = (to - from) + Vector3.up * (4.0f * arc * (1.0f - 2.0f * progress));

            Transform.localPosition = position;
            if (direction.sqrMagnitude > 0.0f)
            {
                Transform.localRotation = Quaternion.LookRotation(direction);
            }
            // Seen from afar projectiles are drawn larger so they stay visible.
            Transform.localScale = m_scale * Mathf.Lerp(ClientBattle.BattleSettings.ProjectileFarScale, 1.0f, zoom);
        }

        /// <summary>
        /// Called once the flight is over; true when the projectile has stayed stuck long enough
        /// and the view can be destroyed.
        /// </summary>
        public bool FramestepUpdateEnd(ProjectileModel model, float zoom)
        {
            m_landedTime += Time.deltaTime;
            return m_landedTime >= ClientBattle.BattleSettings.ProjectileStuckTime;
        }

        /// <summary>
        /// Sticks the projectile in a soldier's chest, where it moves with him.
        /// </summary>
        public void LinkSoldier(SoldierView soldier, ProjectileType type)
        {
            Transform chest = soldier.Spine2Transform ?? soldier.Transform;
            Transform.parent = chest;
            Transform.localPosition = Vector3.zero;
            Transform.localRotation = Quaternion.identity;
            Transform.localScale = m_scale;
        }

        /// <summary>
        /// The bolt that killed a soldier goes down with him: it keeps its place on the body.
        /// </summary>
        public void ImpaleSoldier(SoldierView soldier)
        {
            Vector3 position = Transform.position;
            Quaternion rotation = Transform.rotation;
            Transform.parent = soldier.Transform;
            Transform.position = position;
            Transform.rotation = rotation;
        }

        public void Destroy()
        {
            if (Transform != null)
            {
                Object.Destroy(Transform.gameObject);
                Transform = null;
            }
        }
    }
}
