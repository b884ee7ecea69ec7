/*
 * Animates birds that circle around a cell as sprites. SetFlap in the shared base picks a climb
 * height, an orbit radius, a random start angle, a turning speed and a lifetime. The tree variant
 * spirals outward and upward once and ends when its lifetime is used up. The cell variant circles
 * with no end, its radius and height pulsing over time. Both take their heading from
 * frame-to-frame movement.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCreatureBehaviourBirdFlap : ClientCreatureBehaviour
    {
        protected float m_totalTimeState;
        protected float m_actualTimeStateNormalized;

        protected Vector3 m_targetPosition;
        protected float m_distFlap;
        protected float m_distTargetFlap;
        protected float m_angDirection;
        protected float m_angLast;

        protected ClientCreatureBehaviourBirdFlap(CreatureModels creatureModels, ClientGridCell cell, string nameModel)
            : base(cell, creatureModels.ModelsMap[nameModel], creatureModels)
        {
        }

        protected void SetFlap(float high, float distance, float time)
        {
            m_animationName = "flap";
            m_positionLocal = Vector3.zero;
            m_targetPosition = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
            // Random horizontal unit direction, falling back to +x when both random values are
            // zero, then scaled to distance, with y set to the height.
            m_targetPosition = m_targetPosition.magnitude == 0 ? Vector3.right : m_targetPosition.normalized;
            m_targetPosition.x *= distance;
            m_targetPosition.y = high;
            m_targetPosition.z *= distance;
            // The orbit radius is the full target length, height included, and never below 4; the
            // flight starts at a tenth of it.
            m_distTargetFlap = Mathf.Max(4f, m_targetPosition.magnitude);
            m_distFlap = m_distTargetFlap * 0.1f;
            m_angle = Random.Range(-180f, 180f);
            // Random sign times a speed factor from 0.5 to 1.5.
            m_angDirection = (Random.Range(0, 2) == 0 ? 1 : -1) * Random.Range(0.5f, 1.5f);
            m_actualTimeStateNormalized = 0;
            m_totalTimeState = time;
        }
    }

    public class ClientCreatureBehaviourBirdFlapTree : ClientCreatureBehaviourBirdFlap
    {
        public ClientCreatureBehaviourBirdFlapTree(CreatureModels creatureModels, ClientGridCell cell, string nameModel)
            : base(creatureModels, cell, nameModel)
        {
            SetFlap(Random.Range(ClientRealm.ClientCreaturesMiscSettings.TreeHighMinMax.x, ClientRealm.ClientCreaturesMiscSettings.TreeHighMinMax.y),
                Random.Range(ClientRealm.ClientCreaturesMiscSettings.TreeDistanceMinMax.x, ClientRealm.ClientCreaturesMiscSettings.TreeDistanceMinMax.y),
                Random.Range(ClientRealm.ClientCreaturesMiscSettings.TreeTimeMinMax.x, ClientRealm.ClientCreaturesMiscSettings.TreeTimeMinMax.y));
        }

        public override bool Update(float alpha)
        {
            m_actualTimeStateNormalized += Time.deltaTime / m_totalTimeState;
            // Once the normalized time reaches 1 the bird ends.
            if (m_actualTimeStateNormalized >= 1f)
            {
                return false;
            }
            m_color1.a = m_alpha;
            var oldPosLocal = m_positionLocal;
            var t = Easing.Function(Easing.Equation.QuadraticInOnt, m_actualTimeStateNormalized*2, 0, 1, 1);
            // As t goes from 0 to 1 the radius grows from a tenth to the full orbit and the height
            // from half to full.
            var dist = Mathf.Lerp(m_distFlap, m_distTargetFlap, t);
            m_positionLocal.x = dist*Mathf.Sin(m_angle*Mathf.Deg2Rad);
            m_positionLocal.y = m_targetPosition.y*0.5f + m_targetPosition.y*t*0.5f;
            m_positionLocal.z = dist*Mathf.Cos(m_angle*Mathf.Deg2Rad);
            // Heading faces the movement since last frame; a change under 3 degrees keeps the
            // previous heading.
            var angle = Quaternion.LookRotation((m_positionLocal - oldPosLocal).normalized).eulerAngles.y;
            if (Mathf.Abs(angle - m_angLast) < 3f)
            {
                angle = m_angLast;
            }
            // Alpha and sprite scale (1 to 1.5) both grow with t.
            m_color1.a = t*m_totalTimeState*0.8f;
            m_clientSprites.Add(m_color1, m_color2, Cell.Position + m_positionLocal, angle, m_character, 
                m_animationName, Time.time + m_randomRange, 1+t*0.5f, false);
            m_angLast = angle;
            // Turn speed scales with t, so the bird barely turns at first: 30 degrees a second,
            // times 2t, times the direction factor.
            m_angle += m_angDirection*2*t*Time.deltaTime*30;
            return true;
        }
    }

    public class ClientCreatureBehaviourBirdFlapCell : ClientCreatureBehaviourBirdFlap
    {
        public ClientCreatureBehaviourBirdFlapCell(CreatureModels creatureModels, ClientGridCell cell, string nameModel)
            : base(creatureModels, cell, nameModel)
        {
            SetFlap(Random.Range(ClientRealm.ClientCreaturesMiscSettings.BuildingHighMinMax.x, ClientRealm.ClientCreaturesMiscSettings.BuildingHighMinMax.y),
                Random.Range(ClientRealm.ClientCreaturesMiscSettings.BuildingDistanceMinMax.x, ClientRealm.ClientCreaturesMiscSettings.BuildingDistanceMinMax.y),
                Random.Range(ClientRealm.ClientCreaturesMiscSettings.BuildingTimeMinMax.x, ClientRealm.ClientCreaturesMiscSettings.BuildingTimeMinMax.y));
        }
        public override bool Update(float alpha)
        {
            // t pulses between 0.5 and 1: the absolute sine is clamped at 0.5 from below, and the
            // cell position shifts the phase per cell.
            var t = Mathf.Abs(Mathf.Sin(Cell.Position.x + Cell.Position.y + Time.time * 0.1f * m_alphaModTime * m_alphaModTime));
            t = Mathf.Max(0.5f, t);
            var oldPosLocal = m_positionLocal;
            var dist = m_distTargetFlap * t;
            m_positionLocal.x = dist*Mathf.Sin(m_angle*Mathf.Deg2Rad);
            m_positionLocal.y = m_targetPosition.y*0.5f + m_targetPosition.y*t*0.5f;
            m_positionLocal.z = dist*Mathf.Cos(m_angle*Mathf.Deg2Rad);
            var angle = Quaternion.LookRotation((m_positionLocal - oldPosLocal).normalized).eulerAngles.y;

            if (Mathf.Abs(angle - m_angLast) < 3f)
            {
                angle = m_angLast;
            }
            // Scale runs from 0.75 to 1.5 with t; this bird always returns true.
            m_clientSprites.Add(m_color1, m_color2, Cell.Position + m_positionLocal, angle, m_character, m_animationName, 
                Time.time + m_randomRange, 1.5f*t, false);
            m_angLast = angle;
            m_angle += m_angDirection*Time.deltaTime*30;
            return true;
        }
    }
}
