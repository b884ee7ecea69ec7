/*
 * Places a creature sprite, gives it a random look and animation, and submits it each frame to a
 * shared sprite batch. The base class picks the sprite batch for the creature set from the active
 * realm. It anchors the creature to a structure's scaffolding or model when the cell has one. It
 * also rolls colours, timing and the walk animation once. The working subclass adds a fixed local
 * offset and one random action animation, and its Update fades the sprite in or out while
 * resubmitting it.
 */
using System;
using System.Linq;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCreatureBehaviour
    {
        public ClientGridCell Cell;
        
        private CreatureModels.Model m_model;

        /// <summary>
        /// Value in [-1, 1] added to Time.time when drawing, so creatures created together are out
        /// of step in their animation.
        /// </summary>
        protected float m_randomRange;
        protected Transform m_transform;
        protected Vector3 m_positionLocal;
        protected Vector3 m_position;
        protected float m_angle;
        protected float m_alpha;
        /// <summary>
        /// Multiplier in [1, 1.5) on the fade speed used by the working Update.
        /// </summary>
        protected float m_alphaModTime;
        protected string m_character;
        protected string m_animationName;
        protected string m_walkAnimationName;
        protected Color m_color1;
        protected Color m_color2;
        protected ClientCreatureSprites m_clientSprites;

        protected ClientCreatureBehaviour() { }
        
        protected ClientCreatureBehaviour(ClientGridCell cell, CreatureModels.Model model, CreatureModels creatureModels)
        {
            ClientRealm clientRealm = Client.Instance.ActiveComponent as ClientRealm;
            // If the active component is not a ClientRealm, clientRealm is null and this line
            // throws.
            m_clientSprites = clientRealm.ClientSpritesMap[creatureModels];
            Cell = cell;
            // Scaffolding wins over the model when both exist, and the creature starts at that
            // object's position; otherwise it starts at the cell's position.
            if (Cell.Structure != null && (Cell.ClientStructure.Model || Cell.ClientStructure.Scaffolding))
            {
                GameObject go = Cell.ClientStructure.Scaffolding ??
                                Cell.ClientStructure.Model;

                m_transform = go.transform;
                InitCreatureSprite(m_transform.position, model);
            }
            else
            {
                m_transform = null;
                InitCreatureSprite(Cell.Position, model);
            }
        }
        
        protected ClientCreatureBehaviour(Transform transform, CreatureModels.Model model, CreatureModels creatureModels)
        {
            ClientRealm clientRealm = Client.Instance.ActiveComponent as ClientRealm;
            m_clientSprites = clientRealm.ClientSpritesMap[creatureModels];
            Cell = null;
            m_transform = transform;
            InitCreatureSprite(m_transform.position, model);
        }

        private void InitCreatureSprite(Vector3 position, CreatureModels.Model model)
        {
            m_position = position;
            m_model = model;
            // The two colours are independent draws from the palette, so they may match; an empty
            // palette gives white for both.
            m_color1 = m_model.Colors.Count > 0 ? m_model.Colors[UnityEngine.Random.Range(0, m_model.Colors.Count)] : UnityEngine.Color.white;
            m_color2 = m_model.Colors.Count > 0 ? m_model.Colors[UnityEngine.Random.Range(0, m_model.Colors.Count)] : UnityEngine.Color.white;
            Init(m_model.Name);
            // AniMove is 1-based: AniMove 2 with 3 animations picks Animations[1], while 0 or a
            // value past the count leaves the walk name empty.
            m_walkAnimationName = m_model.Behaviour.AniMove > 0 && m_model.Behaviour.AniMove <= m_model.Animations.Count ? m_model.Animations[m_model.Behaviour.AniMove - 1].Name : string.Empty;
        }

        /// <summary>
        /// Rebinds the creature to another cell and resolves its anchor object again, but leaves
        /// m_position, the colours and the animations as they were.
        /// </summary>
        public void Actualize(ClientGridCell cell)
        {
            Cell = cell;
            if (Cell.Structure != null && (Cell.ClientStructure.Model != null || Cell.ClientStructure.Scaffolding != null))
            {
                GameObject go = Cell.ClientStructure.Scaffolding ??
                                Cell.ClientStructure.Model;

                m_transform = go.transform;
            }
            else
            {
                m_transform = null;
            }
        }

        public void ChangeClientCreatureSprites(ClientCreatureSprites clientCreatureSprites)
        {
            m_clientSprites = clientCreatureSprites;
        }

        public virtual void Destroy()
        {
            
        }

        public virtual bool Update(float alpha)
        {
            return true;
        }

        /// <summary>
        /// Each read rolls 0-99 and walks the actions' cumulative percentage bands. With
        /// percentages 30 and 50, rolls 0-29 pick the first action, 30-79 the second, and 80-99
        /// match nothing and give an empty name. AniIndex is 1-based, and 0 gives an empty name.
        /// </summary>
        protected string AniAction
        {
            get
            {
                int percentVariable = UnityEngine.Random.Range(0, 100);
                int percentIndex = 0;
                foreach (var data in m_model.Behaviour.Actions)
                {
                    if (percentVariable >= percentIndex && percentVariable < percentIndex + data.Percentage)
                    {
                        return data.AniIndex > 0 ? m_model.Animations[data.AniIndex - 1].Name : string.Empty;
                    }
                    percentIndex += data.Percentage;
                }
                return string.Empty;
            }
        }

        private void Init(string name)
        {
            m_character = name;
            m_alphaModTime = UnityEngine.Random.Range(1.0f, 1.5f);
            m_randomRange = UnityEngine.Random.Range(-1.0f, 1.0f);
        }
    }

    public class ClientCreatureBehaviourWorking : ClientCreatureBehaviour
    {
        public ClientCreatureBehaviourWorking(CreatureModels creatureModels, ClientGridCell cell, string nameModel, Vector3 position) : base(cell, creatureModels.ModelsMap[nameModel],creatureModels)
        {
            // The offset from the cell's ground position is scaled by 0.75, and the scaled y is
            // kept. Position (10, 0, 12) in a cell at (8, y, 10) gives (1.5, 0, 1.5), which is
            // added to m_position when drawing.
            m_positionLocal = (position - new Vector3(Cell.Position.x, 0.0f, Cell.Position.z)) * 0.75f;
            // The action is rolled once here, so this creature keeps the chosen action animation.
            m_animationName = AniAction;
            m_angle = UnityEngine.Random.Range(-180.0f,180.0f);
        }
        public override bool Update(float alpha)
        {
            // Drawing stops only once both the target and the current alpha are at or below 0.01,
            // so a fade-out keeps drawing until it has finished.
            if (alpha > 0.01f || m_alpha > 0.01f)
            {
                // The alpha written here is the previous frame's value; the step below only shows
                // on the next frame.
                m_color1.a = m_alpha;
                m_clientSprites.Add(m_color1, m_color2, m_position + m_positionLocal, m_angle, m_character, m_animationName,
                    UnityEngine.Time.time + m_randomRange, 1, true);
                // Moves m_alpha toward the target by a fraction of the gap each frame. With target
                // 1, m_alpha 0, m_alphaModTime 1.25 and deltaTime 0.02, it rises by 0.05.
                m_alpha += (alpha - m_alpha)* 2.0f * m_alphaModTime * UnityEngine.Time.deltaTime;
            }
            return true;    
        }
    }
}
