/*
 * Builds and drives the scene-side picture of one battle unit from its simulation model. The
 * constructor creates one view per soldier, a highlight projector and a banner. It also picks a
 * render path from the platform's soldier tech setting: quads for the Sprites path, or merged
 * skinned meshes for the SingleMesh and SingleMeshEffect paths. FramestepUpdate runs once per step
 * and syncs visibility, positions, charge UI, pennants, the swarm effect and the banner with the
 * model. In Sprites mode, positions queued through AddSprite since the last build are turned into
 * one camera-facing mesh at the end of that update. Destroy tears the built objects down.
 */
using System;
using System.Collections.Generic;

using KingdomsBattle;

using UnityEngine;

namespace KingdomsClient
{

	/// <summary>
	/// View of a single unit. The base constructor takes the army view, and the IsAlive, Type and
	/// ID overrides all read straight through to the wrapped UnitModel.
	/// </summary>
	public class UnitView : TroopView
	{
		/// <summary>
		/// The order of steps matters. Sprite data is loaded before the soldier views exist, while
		/// the merged meshes are built after them because merging reads each soldier's renderers.
		/// The highlight and banner come last, once CentrePosition is set.
		/// </summary>
		public UnitView(UnitModel model, ArmyView army, Transform parentNode) : base(army)
		{
            Model	= model;

			// The global simulation settings supply the unit footprint sizes that become the
			// default culling bounds of the merged mesh.
			BattleSimulationGlobalSetup simGlobal = Model.Army.Battlefield.Simulation.GlobalSettings;

			m_transform						= new GameObject("Unit " + model.Type + " " + model.UniqueID).transform;
			m_transform.parent				= parentNode;
			m_transform.localPosition		= Vector3.zero;
			m_transform.localRotation		= Quaternion.identity;
			// The field starts as the inverse of the model's enabled flag, so the first
			// FramestepUpdate always sees a mismatch. That first update then calls SetActive on
			// the unit root and snaps CentrePosition.
			m_transformEnabled				= !model.CurrentState.Enabled;
            // Default bounds footprint. X is UnitSizeX plus DefaultBoundsHeight (4), and Y is
            // UnitSizeY plus 2. With UnitSizeX 10 and UnitSizeY 6 this gives 14 by 8.
            // SetEnlargedBounds later multiplies these values by 15 and 10.
            m_defaultBoundsX                = simGlobal.UnitSizeX + UnitView.DefaultBoundsHeight;
            m_defaultBoundsY                = simGlobal.UnitSizeY + 2f;
            // Stays true until FramestepUpdate first enlarges the merged mesh bounds, which makes
            // that enlargement a one-time step outside slot changes.
            m_hasDefaultBounds              = true;

            // The Sprites path has to load its animation table and sprite rectangles here, before
            // any SoldierView is constructed.
            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                    CreateSprites();
                    break;
            }

            // One SoldierView per model soldier, in the same order as model.Soldiers and all
            // parented under this unit's root transform.
            int size = model.Soldiers.Length;
			Soldiers = new SoldierView[size];

			for(int i = 0; i < size; i++) 
			{
				Soldiers[i] = new SoldierView(model.Soldiers[i], this, m_transform);
			}

			// Merging has to wait until every SoldierView exists, because CreateUniqueMesh reads
			// the renderers out of their hierarchies.
			switch (Client.PlatformQualitySettings.SoldiersTech) 
			{
				case PlatformQualitySettings.ESoldiersTech.SingleMesh:
				case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
					CreateUniqueMesh();
                    // m_enable starts true, so this Disable call does hide the freshly built
                    // merged mesh of a unit whose model starts disabled.
                    if (!Model.CurrentState.Enabled)
                        Disable();
					break;
			}

			// Starts the smoothed centre exactly on the model's position, so FramestepUpdate does
			// not glide the unit in from the origin.
			CentrePosition = VectorHelpers.ToVector3(Model.AliveCentrePosition);

			// Banner creation reads Army.Colour and the parent node of m_transform, so it needs
			// m_transform set up first.
			CreateHighlight();
			CreateBanner();
		}

        public SoldierView[] Soldiers
        {
            get;
            private set;
        }

		public UnitModel Model
		{
			get;
			private set;
		}

		/// <summary>
		/// Accumulated from Time.deltaTime in FramestepUpdate, and only on steps that reach that
		/// point while the model is alive. Steps skipped by the half-frame rule add nothing.
		/// </summary>
		public float TimeAlive
		{
			get;
			private set;
		}

		public override bool IsAlive
		{
			get { return Model.IsAlive; }
		}

		public override UnitType Type
		{
			get { return Model.Type; }
		}

		public override int ID
		{
			get { return Model.UniqueID; }
		}

		/// <summary>
		/// Model bounds are battlefield-local fixed-point values. These getters convert them to
		/// float vectors and map them through Battlefield.GlobalPosition into scene space.
		/// </summary>
		public Vector3 BoundingBoxGlobalMin
		{
			get { return Army.Battlefield.GlobalPosition(VectorHelpers.ToVector3(Model.CurrentState.BoundingBoxMin)); }
		}

		public Vector3 BoundingBoxGlobalMax
		{
			get { return Army.Battlefield.GlobalPosition(VectorHelpers.ToVector3(Model.CurrentState.BoundingBoxMax)); }
		}

		/// <summary>
		/// Bounds of the living soldiers only. SwarmSwitch and SwarmUpdate average the min and max
		/// to find where the swarm effect should land.
		/// </summary>
		Vector3 AliveBoundingBoxGlobalMin
		{
			get { return Army.Battlefield.GlobalPosition(VectorHelpers.ToVector3(Model.CurrentState.AliveBoundingBoxMin)); }
		}

		Vector3 AliveBoundingBoxGlobalMax
		{
			get { return Army.Battlefield.GlobalPosition(VectorHelpers.ToVector3(Model.CurrentState.AliveBoundingBoxMax)); }
		}

		Vector3 FrontPositionGlobal
		{
            get { return Army.Battlefield.GlobalPosition(VectorHelpers.ToVector3(Model.CurrentState.FrontPosition)); }
		}

		/// <summary>
		/// Scene-space version of the model's alive centre, mapped through GlobalPosition the same
		/// way as the bounding box getters.
		/// </summary>
		public Vector3 AliveCentrePositionGlobal
		{
            get { return Army.Battlefield.GlobalPosition(VectorHelpers.ToVector3(Model.AliveCentrePosition)); }
		}

		/// <summary>
		/// Merges one renderer slot (index) of every soldier into a single SkinnedMeshRenderer on a
		/// new root-level GameObject. The soldiers' bone lists are concatenated, and each soldier's
		/// bone weights are shifted to point into the combined list. Each soldier hierarchy must
		/// hold more than index skinned renderers, or the lookup throws. An empty Soldiers array
		/// throws at meshList[0].
		/// </summary>
		GameObject CreateUniqueMesh(int index)
		{
			List<SkinnedMeshRenderer> meshList			= new List<SkinnedMeshRenderer>();
			List<Transform> boneList					= new List<Transform>();
			List<BoneWeight> boneWeightList				= new List<BoneWeight>();
			List<CombineInstance> combineInstanceList	= new List<CombineInstance>();

			foreach(SoldierView soldierView in Soldiers)
			{
				// An inactive soldier is first moved 10 units down in its parent's space. Because
				// the merge bakes each renderer's current world matrix, that soldier's geometry
				// lands 10 units lower in the combined mesh.
				if (!soldierView.Transform.gameObject.activeSelf)
					soldierView.Transform.localPosition = Vector3.up * -10f;

				bool active = soldierView.Transform.gameObject.activeSelf;

				// GetComponentsInChildren skips inactive objects by default, so an inactive
				// soldier is switched on just long enough to fetch its renderers and then switched
				// back off.
				if (!active)
					soldierView.Transform.gameObject.SetActive(true);

				SkinnedMeshRenderer[] renderers = soldierView.Transform.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
				meshList.Add(renderers[index]);

				if (!active)
					soldierView.Transform.gameObject.SetActive(false);
			}

			// Only the first soldier's material is kept. Merging with mergeSubMeshes true yields a
			// single submesh, so every soldier is drawn with this one material.
			Material material	= meshList[0].sharedMaterial;
			// Despite its name, this counter accumulates bone counts, not vertex counts. With 20
			// bones per soldier, the second soldier's weights are shifted by 20 and the third
			// soldier's by 40.
			int vertexOffset	= 0;

			foreach(SkinnedMeshRenderer renderer in meshList)
			{
				BoneWeight[] weights	= renderer.sharedMesh.boneWeights;

				foreach(BoneWeight w in weights)
				{
					BoneWeight newW			= w;
					newW.boneIndex0			= newW.boneIndex0;
					newW.boneIndex1			= newW.boneIndex1;
					newW.boneIndex2			= newW.boneIndex2;
					newW.boneIndex3			= newW.boneIndex3;
					// Shifting all four bone slots by the bones already added makes each weight
					// point at this soldier's own bones inside the concatenated boneList.
					newW.boneIndex0			+= vertexOffset;
					newW.boneIndex1			+= vertexOffset;
					newW.boneIndex2			+= vertexOffset;
					newW.boneIndex3			+= vertexOffset;

					boneWeightList.Add(newW);
				}

				vertexOffset += renderer.bones.Length;

				foreach(Transform bone in renderer.bones)
					boneList.Add(bone);

				CombineInstance combineInstance	= new CombineInstance();
				combineInstance.mesh			= renderer.sharedMesh;
				// The renderer's current localToWorldMatrix is baked into the vertices, so the
				// combined mesh captures every soldier where it stands at merge time.
				combineInstance.transform		= renderer.transform.localToWorldMatrix;

				combineInstanceList.Add(combineInstance);

				// The source renderer objects are collected here for
				// CreateUniqueMeshDisableSoldiers to destroy or hide once merging is finished.
				m_disableObjects.Add(renderer.gameObject);
			}

			GameObject goMesh								= new GameObject(m_transform.gameObject.name + "SingleMesh");
			List<Matrix4x4> bindposesList					= new List<Matrix4x4>();

			foreach(Transform bone in boneList)
			{
				// goMesh was just created at the scene root with an identity transform, so each
				// bind pose reduces to the bone's current worldToLocalMatrix. This matches the
				// world-space vertices baked above.
				bindposesList.Add(bone.worldToLocalMatrix * goMesh.transform.worldToLocalMatrix);
			}

			SkinnedMeshRenderer meshRenderer				= goMesh.AddComponent<SkinnedMeshRenderer>();
			// With updateWhenOffscreen off, the renderer is culled against the fixed localBounds
			// set on the next line. The box is centred at (0,1,0) and sized X by 4 by Y, and
			// FramestepUpdate may widen it later.
			meshRenderer.updateWhenOffscreen				= false;
			meshRenderer.localBounds						= new Bounds(new Vector3(0f, 1f, 0f), new Vector3(m_defaultBoundsX, UnitView.DefaultBoundsHeight, m_defaultBoundsY));
			meshRenderer.sharedMesh							= new Mesh();
			// Passing true, true merges everything into one submesh and applies each instance
			// matrix. The bone weights assigned afterwards must then list one entry per combined
			// vertex, in instance order.
			meshRenderer.sharedMesh.CombineMeshes(combineInstanceList.ToArray(), true, true);
			meshRenderer.sharedMaterial						= material;
			meshRenderer.bones								= boneList.ToArray();
			meshRenderer.sharedMesh.boneWeights				= boneWeightList.ToArray();
			meshRenderer.sharedMesh.bindposes				= bindposesList.ToArray();

			// Recomputes the mesh's own bounds from the merged vertices. The renderer's culling
			// box set earlier is assigned separately.
			meshRenderer.sharedMesh.RecalculateBounds();

			return goMesh;
		}

		/// <summary>
		/// In SingleMesh mode the collected source objects are destroyed outright. In
		/// SingleMeshEffect mode they are only deactivated, so they remain in the scene.
		/// </summary>
		void CreateUniqueMeshDisableSoldiers()
		{
			foreach (GameObject go in m_disableObjects) 
			{
				if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMesh)
				{
					UnityEngine.Object.Destroy (go);
				}
				else
				{
					go.SetActive (false);
				}
			}
		}

		/// <summary>
		/// Each merged unit takes the next value of a static counter shared by all UnitViews.
		/// FramestepUpdate uses that value's parity to stagger half-rate updates across units.
		/// Cavalry get a second merged mesh from renderer slot 1, parented under the first, so
		/// moving or hiding the first carries it along.
		/// </summary>
		void CreateUniqueMesh()
		{
			m_unitIndex = ms_unitIndexCount;
			++ms_unitIndexCount;

			if(UnitTypeInfo.IsCavalry(Model.Type))
			{
				m_goMesh								= CreateUniqueMesh(0);
				m_goSubMesh								= CreateUniqueMesh(1);
				m_goSubMesh.transform.parent			= m_goMesh.transform;
			}
			else
			{
				m_goMesh								= CreateUniqueMesh(0);
			}

			// Soldiers are disabled only after every merge for this unit is done, because each
			// merge pass still reads their renderers.
			CreateUniqueMeshDisableSoldiers();
		}

        /// <summary>
        /// Maps the full animation category set onto the smaller set that has sprite animations.
        /// Categories with their own sprite clip map to themselves, while turns, transitions and
        /// directional variants collapse onto one representative. Any value not listed falls
        /// through to LocomoIdle.
        /// </summary>
        public static BattleAnimCategoryType BattleAnimCategorySprite(BattleAnimCategoryType type)
        {
            switch (type)
            {
                case BattleAnimCategoryType.LocomoIdle:
                    return BattleAnimCategoryType.LocomoIdle;
                case BattleAnimCategoryType.LocomoAggro:
                    return BattleAnimCategoryType.LocomoAggro;
                case BattleAnimCategoryType.LocomoSwap:
                    return BattleAnimCategoryType.LocomoSwap;
                case BattleAnimCategoryType.LocomoWalk:
                    return BattleAnimCategoryType.LocomoWalk;
                case BattleAnimCategoryType.LocomoRun:
                    return BattleAnimCategoryType.LocomoRun;
                case BattleAnimCategoryType.LocomoSprint:
                    return BattleAnimCategoryType.LocomoSprint;
                // All standing turn variants reuse the plain idle clip, for example LocomoTurn180
                // gives LocomoIdle.
                case BattleAnimCategoryType.LocomoTurnLeft90:
                    return BattleAnimCategoryType.LocomoIdle;
                case BattleAnimCategoryType.LocomoTurnRight90:
                    return BattleAnimCategoryType.LocomoIdle;
                case BattleAnimCategoryType.LocomoTurn180:
                    return BattleAnimCategoryType.LocomoIdle;
                case BattleAnimCategoryType.LocomoPanicStart:
                    return BattleAnimCategoryType.LocomoPanic;
                case BattleAnimCategoryType.LocomoPanic:
                    return BattleAnimCategoryType.LocomoPanic;
                case BattleAnimCategoryType.LocomoPanicEnd:
                    return BattleAnimCategoryType.LocomoPanic;
                case BattleAnimCategoryType.LocomoMeleeIdle:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoMeleeAggro:
                    return BattleAnimCategoryType.LocomoMeleeAggro;
                case BattleAnimCategoryType.LocomoMeleeFightIdle:
                    return BattleAnimCategoryType.LocomoMeleeFightIdle;
                case BattleAnimCategoryType.LocomoMeleeFightAggro:
                    return BattleAnimCategoryType.LocomoMeleeFightAggro;
                case BattleAnimCategoryType.LocomoMeleeRun:
                    return BattleAnimCategoryType.LocomoMeleeRun;
                // Melee run-to-stand, melee turns and every flee transition except the run itself
                // reuse LocomoMeleeIdle.
                case BattleAnimCategoryType.LocomoMeleeRunToStand:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoMeleeTurnLeft90:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoMeleeTurnRight90:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoMeleeTurn180:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoFleeDropWeapon:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoFleeTurnLeft90:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoFleeTurnRight90:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoFleeTurn180:
                    return BattleAnimCategoryType.LocomoMeleeIdle;
                case BattleAnimCategoryType.LocomoFleeRun:
                    return BattleAnimCategoryType.LocomoFleeRun;
                case BattleAnimCategoryType.DefendDieOnFire:
                    return BattleAnimCategoryType.DefendDieOnFire;
                case BattleAnimCategoryType.LocomoDieOnFireMoving:
                    return BattleAnimCategoryType.DefendDieOnFire;
                // Deaths while moving, whether from arrows or spears and in any direction, reuse
                // the front arrow death.
                case BattleAnimCategoryType.LocomoDieArrowMoving:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.LocomoDieSpearMovingFront:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.LocomoDieSpearMovingLeft:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.LocomoDieSpearMovingRight:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.LocomoDieSpearMovingRear:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.CavalryChargeKillCavalry:
                    return BattleAnimCategoryType.CavalryChargeKillCavalry;
                case BattleAnimCategoryType.ChargeKill:
                    return BattleAnimCategoryType.ChargeKill;
                case BattleAnimCategoryType.ChargeDie:
                    return BattleAnimCategoryType.ChargeDie;
                case BattleAnimCategoryType.ChargeDieStationary:
                    return BattleAnimCategoryType.ChargeDie;
                // Centre and high strikes fold onto the two mid strikes. AttackHitHighCentreLeft90
                // gives MidLeft, while HighCentre and HighCentre180 give MidRight.
                case BattleAnimCategoryType.AttackHitMidLeft:
                    return BattleAnimCategoryType.AttackHitMidLeft;
                case BattleAnimCategoryType.AttackHitMidRight:
                    return BattleAnimCategoryType.AttackHitMidRight;
                case BattleAnimCategoryType.AttackHitMidCentre:
                    return BattleAnimCategoryType.AttackHitMidLeft;
                case BattleAnimCategoryType.AttackHitHighCentreRight90:
                    return BattleAnimCategoryType.AttackHitMidRight;
                case BattleAnimCategoryType.AttackHitHighCentreLeft90:
                    return BattleAnimCategoryType.AttackHitMidLeft;
                case BattleAnimCategoryType.AttackHitHighCentre180:
                    return BattleAnimCategoryType.AttackHitMidRight;
                case BattleAnimCategoryType.AttackHitHighLeft:
                    return BattleAnimCategoryType.AttackHitMidLeft;
                case BattleAnimCategoryType.AttackHitHighRight:
                    return BattleAnimCategoryType.AttackHitMidRight;
                case BattleAnimCategoryType.AttackHitHighCentre:
                    return BattleAnimCategoryType.AttackHitMidRight;
                // Cavalry-on-infantry actions only use the Rear clips. Front hits, front kills and
                // all misses map to the Rear hit or kill on the same side.
                case BattleAnimCategoryType.CavalryAttackInfantryHitLeftFront:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
                case BattleAnimCategoryType.CavalryAttackInfantryHitRightFront:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
                case BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
                case BattleAnimCategoryType.CavalryAttackInfantryHitRightRear:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
                case BattleAnimCategoryType.CavalryAttackInfantryKillLeftFront:
                    return BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear;
                case BattleAnimCategoryType.CavalryAttackInfantryKillRightFront:
                    return BattleAnimCategoryType.CavalryAttackInfantryKillRightRear;
                case BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear:
                    return BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear;
                case BattleAnimCategoryType.CavalryAttackInfantryKillRightRear:
                    return BattleAnimCategoryType.CavalryAttackInfantryKillRightRear;
                case BattleAnimCategoryType.CavalryAttackInfantryMissLeftFront:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
                case BattleAnimCategoryType.CavalryAttackInfantryMissRightFront:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
                case BattleAnimCategoryType.CavalryAttackInfantryMissLeftRear:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
                case BattleAnimCategoryType.CavalryAttackInfantryMissRightRear:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
                // Cavalry-on-cavalry attacks have no clips of their own and borrow the infantry
                // Rear hit or kill on the matching side.
                case BattleAnimCategoryType.CavalryAttackCavalryHitMidLeft:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
                case BattleAnimCategoryType.CavalryAttackCavalryHitMidRight:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
                case BattleAnimCategoryType.CavalryAttackCavalryHitHighLeft:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
                case BattleAnimCategoryType.CavalryAttackCavalryHitHighRight:
                    return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
                case BattleAnimCategoryType.CavalryAttackCavalryKillLeft:
                    return BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear;
                case BattleAnimCategoryType.CavalryAttackCavalryKillRight:
                    return BattleAnimCategoryType.CavalryAttackInfantryKillRightRear;
                case BattleAnimCategoryType.AttackMiss:
                    return BattleAnimCategoryType.AttackMiss;
                // Every infantry kill variant folds onto AttackKillMid, and the Mid cavalry hit
                // and kill fold onto their High versions.
                case BattleAnimCategoryType.AttackKillMid:
                    return BattleAnimCategoryType.AttackKillMid;
                case BattleAnimCategoryType.AttackKillHighLeft:
                    return BattleAnimCategoryType.AttackKillMid;
                case BattleAnimCategoryType.AttackKillHighRight:
                    return BattleAnimCategoryType.AttackKillMid;
                case BattleAnimCategoryType.AttackKillHighCentre:
                    return BattleAnimCategoryType.AttackKillMid;
                case BattleAnimCategoryType.AttackCavalryHitMid:
                    return BattleAnimCategoryType.AttackCavalryHitHigh;
                case BattleAnimCategoryType.AttackCavalryHitHigh:
                    return BattleAnimCategoryType.AttackCavalryHitHigh;
                case BattleAnimCategoryType.AttackCavalryKillMid:
                    return BattleAnimCategoryType.AttackCavalryKillHigh;
                case BattleAnimCategoryType.AttackCavalryKillHigh:
                    return BattleAnimCategoryType.AttackCavalryKillHigh;
                // Block variants keep their side. Centre and left high blocks map to MidLeft,
                // while right, 180 and high centre blocks map to MidRight.
                case BattleAnimCategoryType.DefendBlockMidLeft:
                    return BattleAnimCategoryType.DefendBlockMidLeft;
                case BattleAnimCategoryType.DefendBlockMidRight:
                    return BattleAnimCategoryType.DefendBlockMidRight;
                case BattleAnimCategoryType.DefendBlockMidCentre:
                    return BattleAnimCategoryType.DefendBlockMidLeft;
                case BattleAnimCategoryType.DefendBlockHighCentreLeft90:
                    return BattleAnimCategoryType.DefendBlockMidLeft;
                case BattleAnimCategoryType.DefendBlockHighCentreRight90:
                    return BattleAnimCategoryType.DefendBlockMidRight;
                case BattleAnimCategoryType.DefendBlockHighCentre180:
                    return BattleAnimCategoryType.DefendBlockMidRight;
                case BattleAnimCategoryType.DefendBlockHighLeft:
                    return BattleAnimCategoryType.DefendBlockMidLeft;
                case BattleAnimCategoryType.DefendBlockHighRight:
                    return BattleAnimCategoryType.DefendBlockMidRight;
                case BattleAnimCategoryType.DefendBlockHighCentre:
                    return BattleAnimCategoryType.DefendBlockMidRight;
                case BattleAnimCategoryType.DefendDodge:
                    return BattleAnimCategoryType.DefendDodge;
                case BattleAnimCategoryType.DefendDieMid:
                    return BattleAnimCategoryType.DefendDieMid;
                case BattleAnimCategoryType.DefendDieHighLeft:
                    return BattleAnimCategoryType.DefendDieMid;
                case BattleAnimCategoryType.DefendDieHighRight:
                    return BattleAnimCategoryType.DefendDieMid;
                case BattleAnimCategoryType.DefendDieHighCentre:
                    return BattleAnimCategoryType.DefendDieMid;
                // Infantry deaths reduce to three clips: arrow and spear deaths in any direction
                // use DefendDieArrowFront, and impacts use DefendDieImpactFront.
                case BattleAnimCategoryType.DefendDieArrowFront:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieArrowBack:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieArrowLeft:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieArrowRight:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieSpearFront:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieSpearBack:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieSpearLeft:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieSpearRight:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.DefendDieImpactFront:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.DefendDieImpactBack:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.DefendDieImpactLeft:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.DefendDieImpactRight:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.DefendDieImpaleFront:
                    return BattleAnimCategoryType.DefendDieImpaleFront;
                // Every cavalry block, whether against infantry or cavalry, on either side and at
                // any height, maps to the single CavalryDefendInfantryBlockHighLeft clip.
                case BattleAnimCategoryType.CavalryDefendInfantryBlockMidLeft:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendInfantryBlockMidRight:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendInfantryBlockHighRight:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendInfantryDieLeft:
                    return BattleAnimCategoryType.CavalryDefendInfantryDieLeft;
                case BattleAnimCategoryType.CavalryDefendInfantryDieRight:
                    return BattleAnimCategoryType.CavalryDefendInfantryDieRight;
                case BattleAnimCategoryType.CavalryDefendCavalryBlockMidLeft:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendCavalryBlockMidRight:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendCavalryBlockHighLeft:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendCavalryBlockHighRight:
                    return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
                case BattleAnimCategoryType.CavalryDefendCavalryDieLeft:
                    return BattleAnimCategoryType.CavalryDefendInfantryDieLeft;
                case BattleAnimCategoryType.CavalryDefendCavalryDieRight:
                    return BattleAnimCategoryType.CavalryDefendInfantryDieRight;
                // Every ranged transition and weapon swap holds the RangeAim pose.
                case BattleAnimCategoryType.RangeIdleToAim:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.RangeAim:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.RangeAimToIdle:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.RangeFireToAim:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.RangeFireToIdle:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.RangeToMeleeWeapon:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.RangeAimToMeleeWeapon:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.MeleeToRangeWeapon:
                    return BattleAnimCategoryType.RangeAim;
                case BattleAnimCategoryType.MeleeToRangeAimWeapon:
                    return BattleAnimCategoryType.RangeAim;
                // Ranged deaths reuse the infantry death clips, following the same arrow/spear,
                // impact, impale and fire grouping.
                case BattleAnimCategoryType.RangeDieArrowFront:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieArrowBack:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieArrowLeft:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieArrowRight:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieSpearFront:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieSpearBack:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieSpearLeft:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieSpearRight:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieImpactFront:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.RangeDieImpactBack:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.RangeDieImpactLeft:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.RangeDieImpactRight:
                    return BattleAnimCategoryType.DefendDieImpactFront;
                case BattleAnimCategoryType.RangeDieImpaleFront:
                    return BattleAnimCategoryType.DefendDieImpaleFront;
                case BattleAnimCategoryType.RangeDieArrowMoving:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieSpearMoving:
                    return BattleAnimCategoryType.DefendDieArrowFront;
                case BattleAnimCategoryType.RangeDieOnFire:
                    return BattleAnimCategoryType.DefendDieOnFire;
                case BattleAnimCategoryType.RangeDieOnFireMoving:
                    return BattleAnimCategoryType.DefendDieOnFire;
            }
            // Any category not listed above, including values outside the enum, returns
            // LocomoIdle.
            return BattleAnimCategoryType.LocomoIdle;
        }

        /// <summary>
        /// Loads the sprite data for this unit type from a text resource and parses it into a
        /// DataBlock. The per-category frame lists go into SpriteAnims, and the sprite rectangles
        /// go into m_sprites. A missing resource makes asset null, and reading asset.text then
        /// throws.
        /// </summary>
        void CreateSprites()
        {
            UnitType type = Model.Type;
            string typeString = type.ToString();
            TextAsset asset = Resources.Load("Battle/BA_character/sprite/" + typeString + "/" + typeString + "_Animations") as TextAsset;
            DataBlock dataBlock = new DataBlock(null, asset.text);
            m_categoryNames = new string[(int)BattleAnimCategoryType.Count];
            // Loops over every category index from 0 to Count-1, so SpriteAnims[a] always lines up
            // with category a. Each category name must exist under Animations in the data.
            for (int a = 0; a < (int)BattleAnimCategoryType.Count; ++a)
            {
                string name = ((BattleAnimCategoryType)a).ToString();
                DataBlock animationDataBlock = dataBlock["Animations"][name];
                int[] intArray = new int[animationDataBlock.Count];
                for (int i = 0; i < intArray.Length; ++i)
                {
                    // Each frame value is stored multiplied by 4, so a listed 3 becomes 12. A
                    // missing or non-integer entry falls back to 0.
                    intArray[i] = animationDataBlock[i].AsInt(0) * 4;
                }
                SpriteAnims.Add(intArray);
                m_categoryNames[a] = name;
            }

            // The Size pair scales each sprite's rectangle into size units. The results, like the
            // offsets, are multiplied by 0.035 to reach scene units.
            Vector2 spriteSizeTile = new Vector2(dataBlock["Size"][0].AsFloat(0.0f), dataBlock["Size"][1].AsFloat(0.0f));
            m_sprites = new Sprite[dataBlock["Sprites"].Count];
            for (int i = 0; i < m_sprites.Length; ++i)
            {
                Sprite sprite = new Sprite();
                DataBlock spriteData = dataBlock["Sprites"][i];
                // The X offset is negated while Y is kept. An entry offset of (5, 10) becomes
                // (-0.175, 0.35).
                sprite.Offset = new Vector3(-spriteData[0].AsFloat(0.0f), spriteData[1].AsFloat(0.0f), 0.0f) * 0.035f;
                Vector4 bounds = new Vector4(spriteData[2].AsFloat(0.0f), spriteData[3].AsFloat(0.0f), spriteData[4].AsFloat(0.0f), spriteData[5].AsFloat(0.0f));
                // Entries 2 to 5 are x, y, z, w rectangle bounds. With bounds (0.1, 0.2, 0.3, 0.5)
                // and Size (256, 256), the width is 0.2 × 256 × 0.035 = 1.792 and the height is
                // 0.3 × 256 × 0.035 = 2.688.
                sprite.Size = new Vector2((bounds.z - bounds.x) * spriteSizeTile.x, (bounds.w - bounds.y) * spriteSizeTile.y) * 0.035f;
                // UV corners run (x,y), (x,w), (z,w), (z,y). Distances below follow the same
                // corner order, so CreateSpriteMesh can pair each UV with its vertex by index.
                sprite.Coords[0] = new Vector2(bounds.x, bounds.y);
                sprite.Coords[1] = new Vector2(bounds.x, bounds.w);
                sprite.Coords[2] = new Vector2(bounds.z, bounds.w);
                sprite.Coords[3] = new Vector2(bounds.z, bounds.y);
                // Corner offsets from the sprite's anchor, made of the offset plus or minus half
                // the size on each axis. CreateSpriteMesh scales these along the camera's right
                // and up axes.
                sprite.Distances[0] = new Vector2(sprite.Offset.x - sprite.Size.x * 0.5f, sprite.Offset.y - sprite.Size.y * 0.5f);
                sprite.Distances[1] = new Vector2(sprite.Offset.x - sprite.Size.x * 0.5f, sprite.Offset.y + sprite.Size.y * 0.5f);
                sprite.Distances[2] = new Vector2(sprite.Offset.x + sprite.Size.x * 0.5f, sprite.Offset.y + sprite.Size.y * 0.5f);
                sprite.Distances[3] = new Vector2(sprite.Offset.x + sprite.Size.x * 0.5f, sprite.Offset.y - sprite.Size.y * 0.5f);
                m_sprites[i] = sprite;
            }

            // One MeshFilter/MeshRenderer object holds all of this unit's sprite quads. Reading
            // renderer.material gives this renderer its own material instance, so the shader and
            // texture set here affect only this unit.
            m_goMesh = new GameObject("UnitTest");
            m_goMesh.AddComponent<MeshFilter>();
            MeshRenderer renderer = m_goMesh.AddComponent<MeshRenderer>();
            renderer.material.shader = Shader.Find("TWD_Battle/UnlitSoldierColourCutout");
            Texture2D texture = Resources.Load("Battle/BA_character/sprite/" + typeString + "/" + typeString + "_Texture") as Texture2D;
            renderer.material.SetTexture("_MainTex", texture);
        }

        /// <summary>
        /// Releases the merged meshes, the unit root, each soldier view, the swarm objects
        /// (immediately, without letting bees finish), the banner, the highlight and any charge UI.
        /// Engine Destroy calls take effect at the end of the frame.
        /// </summary>
        public void Destroy ()
		{
			if (m_goSubMesh != null)
			{
				UnityEngine.Object.Destroy (m_goSubMesh);
				m_goSubMesh = null;
			}
		
			if (m_goMesh != null)
			{
				UnityEngine.Object.Destroy (m_goMesh);
				m_goMesh = null;
			}

			UnityEngine.Object.Destroy(m_transform.gameObject);

			// Each SoldierView gets its own Destroy call after the unit root, which parents them,
			// has been marked for destruction.
			foreach(SoldierView soldierView in Soldiers)
			    soldierView.Destroy();

			DestroySwarmObjects(false);

			UnityEngine.Object.Destroy(m_bannerTransform.gameObject);
			UnityEngine.Object.Destroy(m_highlightIcon.gameObject);

			if (m_chargingIcon != null)
			{
				UnityEngine.Object.Destroy(m_chargingIcon.gameObject);
				m_chargingIcon = null;
			}

			if (m_chargeBoostLabel != null)
			{
				UnityEngine.Object.Destroy(m_chargeBoostLabel.gameObject);
				m_chargeBoostLabel = null;
			}

			if (m_chargeBoostSprite != null)
			{
				UnityEngine.Object.Destroy(m_chargeBoostSprite.gameObject);
				m_chargeBoostSprite = null;
			}
		}

		/// <summary>
		/// m_enable guards the method, so repeated calls do nothing. With a merged mesh, hiding it
		/// also hides the cavalry sub-mesh parented beneath it. Without one, each soldier is
		/// disabled individually.
		/// </summary>
		public void Disable()
		{
			if (m_enable)
			{
				m_enable	= false;
				
				if (m_goMesh != null)
				{
					m_goMesh.SetActive(false);
				}
				else
				{
					foreach (SoldierView soldierView in Soldiers)
						soldierView.Disable();
				}
				return;
			}
		}
		
		/// <summary>
		/// The mirror of Disable. FramestepUpdate calls it each step while the model is enabled and
		/// the camera manager is not finished, and the m_enable guard makes repeated calls no-ops.
		/// </summary>
		void Enable()
		{
			if (!m_enable)
			{
				m_enable	= true;
				
				if (m_goMesh != null)
				{
					m_goMesh.SetActive(true);
				}
				else
                {
					foreach (SoldierView soldierView in Soldiers)
						soldierView.Enable();
				}
				return;
			}
		}

		/// <summary>
		/// Merged-mesh modes only, where the constructor has created m_goMesh. With rotate true,
		/// pos is taken as battlefield-local and mapped through GlobalPosition; with false it is
		/// used as given. Setting m_isCameraPos also stops FramestepUpdate from moving the mesh and
		/// from applying half-frame skipping.
		/// </summary>
		public void CameraActualizePos(Vector3 pos, bool rotate = true)
		{
			switch (Client.PlatformQualitySettings.SoldiersTech)
			{
				case PlatformQualitySettings.ESoldiersTech.SingleMesh:
				case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
					m_isCameraPos = true;
					m_goMesh.transform.position = (rotate? Army.Battlefield.GlobalPosition(pos) : pos);
					m_goMesh.transform.localPosition = m_goMesh.transform.position;
					break;
			}
		}

        /// <summary>
        /// Turns the sprite entries queued since the last build into one mesh of camera-facing
        /// quads. Each quad has four vertices at pos plus Distances.x along the camera's right axis
        /// and Distances.y along its up axis. Camera.main must exist.
        /// </summary>
        void CreateSpriteMesh()
        {
            Vector3[] vertices = new Vector3[m_spriteIndexIndex * 4];
            Vector2[] uvs = new Vector2[m_spriteIndexIndex * 4];
            Color[] colours = new Color[m_spriteIndexIndex * 4];
            int[] indices = new int[m_spriteIndexIndex * 6];

            Transform cameraTransform = Camera.main.transform;
            Vector3 cameraUp = cameraTransform.up;
            Vector3 cameraRight = cameraTransform.right;

            for (int loop = 0; loop < m_spriteIndexIndex; ++loop)
            {
                SpriteIndex spriteIndex = m_spriteIndex[loop];
                Sprite sprite = m_sprites[spriteIndex.Index];
                Vector3 pos = spriteIndex.Pos;

                // Quad k uses vertices 4k to 4k+3 and indices 6k to 6k+5. For k = 2 that is
                // vertices 8 to 11 and triangles (8,9,10) and (8,10,11).
                int i = loop * 4;
                int iIndices = loop * 6;

                indices[iIndices] = i;
                indices[iIndices + 1] = i + 1;
                indices[iIndices + 2] = i + 2;
                indices[iIndices + 3] = i;
                indices[iIndices + 4] = (i + 2);
                indices[iIndices + 5] = (i + 3);

                vertices[i] = pos + sprite.Distances[0].x * cameraRight + sprite.Distances[0].y * cameraUp;
                vertices[i + 1] = pos + sprite.Distances[1].x * cameraRight + sprite.Distances[1].y * cameraUp;
                vertices[i + 2] = pos + sprite.Distances[2].x * cameraRight + sprite.Distances[2].y * cameraUp;
                vertices[i + 3] = pos + sprite.Distances[3].x * cameraRight + sprite.Distances[3].y * cameraUp;

                uvs[i] = sprite.Coords[0];
                uvs[i + 1] = sprite.Coords[1];
                uvs[i + 2] = sprite.Coords[2];
                uvs[i + 3] = sprite.Coords[3];

                Color colour = Army.Colour;
                // The army colour is applied to every vertex, with alpha carrying the entry's Dead
                // value to the shader.
                colour.a = spriteIndex.Dead;
                colours[i] = colour;
                colours[i + 1] = colour;
                colours[i + 2] = colour;
                colours[i + 3] = colour;
            }

            // Resetting the counter empties the queue for the next frame. If nothing was queued,
            // the arrays are empty and the mesh is simply cleared.
            m_spriteIndexIndex = 0;

            Mesh mesh = m_goMesh.GetComponent<MeshFilter>().mesh;
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.normals = new Vector3[vertices.Length];
            mesh.uv = uvs;
            mesh.colors = colours;
            mesh.triangles = indices;
            // Bounds are a fixed cube with sides of 100 centred on the origin, and normals are all
            // zero vectors. The camera's forward vector is passed to the shader as _Offset.
            mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 100);
            MeshRenderer renderer = m_goMesh.GetComponent<MeshRenderer>();
            renderer.material.SetVector("_Offset", (Vector4)Camera.main.transform.forward);
        }

        /// <summary>
        /// Appends one sprite to a fixed 512-slot buffer with no bounds check, so a 513th entry
        /// before the next CreateSpriteMesh throws. index selects an entry of m_sprites.
        /// </summary>
        public void AddSprite(Vector3 pos, int index, float dead)
        {
            m_spriteIndex[m_spriteIndexIndex].Pos = pos;
            m_spriteIndex[m_spriteIndexIndex].Index = index;
            m_spriteIndex[m_spriteIndexIndex].Dead = dead;
            ++m_spriteIndexIndex;
        }

        /// <summary>
        /// Per-step driver. A skipped half-rate step returns early; otherwise soldiers, charge UI,
        /// pennants, swarm, highlight, unit root and banner are synced in that order, and sprite
        /// mode then rebuilds its quad mesh.
        /// </summary>
        public void FramestepUpdate(bool timeLineJumpOccurred)
        {
			// True only in the Wait state when the alive centre moved more than √5 since the
			// previous call. A move of (2,1) gives 5 and does not count, while (2,2) gives 8 and
			// does. It is OR-ed with timeLineJumpOccurred for the soldiers.
			bool timelineJumpedOrMoved = Model.CurrentState.State == UnitModel.StateType.Wait && ((Model.AliveCentrePosition - m_lastCentrePosition).MagnitudeSquared > (Fixed32)5);
			m_lastCentrePosition = Model.AliveCentrePosition;

            // This branch only ever enables. A model that becomes disabled is hidden through the
            // root transform sync further down.
            if (Model.CurrentState.Enabled)
            {
                ClientBattle clientBattle = Client.Instance.ActiveComponent as ClientBattle;

                if (!clientBattle.CameraManager.IsFinish())
				    Enable();
			}

			switch (Client.PlatformQualitySettings.SoldiersTech)
			{
				case PlatformQualitySettings.ESoldiersTech.SingleMesh:
				case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
					// The merged mesh follows the model's alive centre each step unless
					// CameraActualizePos has taken it over.
					if (m_goMesh != null && m_isCameraPos == false)
					{
						m_goMesh.transform.position = Army.Battlefield.GlobalPosition(VectorHelpers.ToVector3(Model.AliveCentrePosition));
						m_goMesh.transform.localPosition = m_goMesh.transform.position;

						// adjust bounds for charge/ppp idle
						if ((m_hasDefaultBounds && Model.CurrentState.State > UnitModel.StateType.March) || Model.CurrentState.InSlotChange)
						{
							// Done once when the unit first moves past March in the state enum.
							// During a slot change the same enlarged values are set again on every
							// step. With X = 14 the culling width becomes 210.
							SetEnlargedBounds(m_goMesh);
							SetEnlargedBounds(m_goSubMesh);
							m_hasDefaultBounds = false;
						}

						if (Client.PlatformQualitySettings.BattleAnimationHalfFrames)
						{
							// A modulus of 2 means a unit gets a full update only on steps whose
							// parity matches its m_unitIndex. For example, index 3 on step 10
							// gives 1 versus 0, so it takes the minimal path.
							int suppressModulus	= 2;

							// Keep the full update rate while the unit is doing anything important.
							if (Model.CurrentState.InSlotChange || Model.CurrentState.State == UnitModel.StateType.Charge || Model.CurrentState.ActivePowerType == PowerType.TakeAim || (Model.Army.ScoutPowerActive && Model.Army.CurrentState.ScoutPowerTargetUnit == Model.CurrentState.RangeEnemy))
								suppressModulus	= 1;

							// With a modulus of 1 both sides are always 0, so the skip never
							// happens.
							if (m_unitIndex % suppressModulus != Army.Battlefield.StepCount % suppressModulus)
							{
								foreach(SoldierView soldierView in Soldiers)
                                {
									// On a skipped step, soldiers get only FramestepUpdateMinimum
									// with renderer-based animation culling. The return also skips
									// everything below for that step: TimeAlive, smoothing, charge
									// UI, pennants, swarm, highlight and banner.
									soldierView.Animation.cullingType	= AnimationCullingType.BasedOnRenderers;
                                	soldierView.FramestepUpdateMinimum(timeLineJumpOccurred || timelineJumpedOrMoved);
                                }

								return;
							}
						}
					}
					break;
			}

            if (Model.IsAlive)
            {
                TimeAlive += Time.deltaTime;
                // Exponential smoothing toward the model centre. At 60 fps (dt ≈ 0.0167) the view
                // covers about 8.3% of the remaining gap per frame, and at dt ≥ 0.2 it snaps.
                CentrePosition += (VectorHelpers.ToVector3(Model.AliveCentrePosition) - CentrePosition) * Mathf.Min(1f, 5f * Time.deltaTime);
            }

            foreach (SoldierView soldierView in Soldiers)
            {
                soldierView.FramestepUpdate(timeLineJumpOccurred || timelineJumpedOrMoved);
            }

            // The smoothed centre projected onto the terrain is computed once here and reused by
            // the charge label, the highlight and the banner.
            Vector3 unitTerrainPosition  = Army.GetLocalTerrainPosition(CentrePosition);

            //Update ChargingIcon
            if (Army.IsPlayerArmy)
            {
                // The charging projector is created once per charge opportunity, under the shared
                // 3D UI group. Its material is instantiated so per-unit colour and size changes
                // leave the prefab's material untouched.
                if (Model.CanChargeBoost)
                {
                    if (m_chargingIcon == null)
                    {
                        m_chargingIcon = UnityEngine.Object.Instantiate<GameObject>(ClientBattle.BattleSettings.ChargingUnitIconPrefab).transform;
                        m_chargingIcon.parent = ClientBattle.UI3DGroup.transform;
                        Projector projector = m_chargingIcon.gameObject.GetComponentInChildren<Projector>();
                        projector.material = UnityEngine.Object.Instantiate(projector.material);
                        if (ClientBattle.Season == SeasonType.Winter)
                        {
                            projector.material.SetColor("_ArrowColor", ClientBattle.BattleSettings.ArrowColorWinter);
                        }
                        // The prefab's orthographic size is saved as the base that
                        // UpdateChargeBoostLabel pulses around. The timers and the cached attack
                        // value are reset here so every new icon starts from an unstarted state.
                        m_chargeIconScale = projector.orthographicSize;
                        m_chargingIcon.gameObject.SetActive(true);
                        m_chargeIconValueStartTime = 0.0f;
                        m_chargeIconValueFadeTime = 0.0f;
                        m_chargeAttackValueFadeTime = 0.0f;
                        m_chargeAttackValue = Fixed32.Zero;
                    }
                }

                // The label and backing sprite are cloned only once charging begins and the icon
                // exists. They are placed beside their prefabs under the same parent and at the
                // same scale.
                if (Model.IsCharging && m_chargeBoostLabel == null && m_chargingIcon != null)
                {
                    Transform labelPrefabTransform = Army.UnitBoostIconPrefab.transform;
                    Transform labelTransform = UnityEngine.Object.Instantiate<GameObject>(labelPrefabTransform.gameObject).transform;
                    labelTransform.parent = labelPrefabTransform.parent;
                    labelTransform.localScale = labelPrefabTransform.localScale;
                    m_chargeBoostLabel = labelTransform.GetComponent<UILabel>();
                    m_chargeBoostLabel.gameObject.SetActive(true);

                    Transform spritePrefabTransform = Army.UnitBoostSpritePrefab.transform;
                    Transform spriteTransform = UnityEngine.Object.Instantiate<GameObject>(spritePrefabTransform.gameObject).transform;
                    spriteTransform.parent = spritePrefabTransform.parent;
                    spriteTransform.localScale = spritePrefabTransform.localScale;
                    m_chargeBoostSprite = spriteTransform.GetComponent<UISprite>();
                    m_chargeBoostSprite.gameObject.SetActive(true);
                }
                else if (m_chargeBoostLabel != null)
                {
                    // Charge UI teardown happens in three cases: the unit is dead, or charging has
                    // ended and the icon fade timer has passed 1, or no boost is possible while
                    // the charge phase is Start. The fade timer grows at 0.33 per second, so the
                    // second case comes about 3 s after the fade starts. The icon is removed too,
                    // so a later boost chance rebuilds everything.
                    if (!Model.IsAlive || 
                        (!Model.IsCharging && m_chargeIconValueFadeTime > 1.0f) || 
                        (!Model.CanChargeBoost && Model.CurrentState.ChargePhase == UnitModel.ChargePhase.Start))
                    {
                        UnityEngine.GameObject.Destroy(m_chargeBoostLabel.gameObject);
                        m_chargeBoostLabel = null;
                        UnityEngine.GameObject.Destroy(m_chargeBoostSprite.gameObject);
                        m_chargeBoostSprite = null;

                        if (m_chargingIcon != null)
                        {
                            UnityEngine.GameObject.Destroy(m_chargingIcon.gameObject);
                            m_chargingIcon = null;
                        }
                    }
                }

                // The label is refreshed every full step for as long as it exists.
                if (m_chargeBoostLabel != null)
                {
                    UpdateChargeBoostLabel(unitTerrainPosition);
                }
            }

            // The banner and power visuals are rebuilt only when the used-power count, active
            // power, frightened flag or active-skill flag differ from the values cached on the
            // previous rebuild.
            if (m_usedPowerCount != Model.CurrentState.UsedPowerCount || m_activePower != Model.CurrentState.ActivePowerType || m_frightened != Model.Frightened || m_activeSkill != Model.HasActiveActiveSkill)
            {
                if (Model.Frightened)
                {
                    // While frightened, a warcry effect is attached to the power pennant once. It
                    // is destroyed as soon as the unit is no longer frightened.
                    if (m_bannerEffectWarcry == null)
                        m_bannerEffectWarcry = Army.Battlefield.SoldierEffectManager.AddWarcry2Banner(m_bannerPennant);
                }
                else if (m_bannerEffectWarcry != null)
                {
                    m_bannerEffectWarcry.Destroy(0.0f);
                    m_bannerEffectWarcry = null;
                }

                // A new power count restarts the swarm visuals even when the power type is
                // unchanged, so reusing Swarm replays the projectile.
                if (m_usedPowerCount != Model.CurrentState.UsedPowerCount || m_activePower != Model.CurrentState.ActivePowerType)
                {
                    SwarmSwitch(Model.CurrentState.ActivePowerType);
                }

                m_activePower = Model.CurrentState.ActivePowerType;
                m_frightened = Model.Frightened;
                m_activeSkill = Model.HasActiveActiveSkill;
                m_usedPowerCount = Model.CurrentState.UsedPowerCount;

                ClientBattleSetup setup = ClientBattle.BattleSettings;

                // The power pennant shows for any power except None and WarCry; the skill pennant
                // shows for an active skill or for WarCry. When both show, only the power
                // pennant's colour is set in this pass. The pole is raised if either shows.
                bool showPennantPower = m_activePower != PowerType.None && m_activePower != PowerType.WarCry;
                bool showPennantSkill = m_activeSkill || m_activePower == PowerType.WarCry;

                if (showPennantPower)
                {
                    //Update Pennant
                    Color pennantColour = m_frightened ? setup.FrightenedColour : setup.GetPowerColour(m_activePower);
                    m_bannerPennantMaterial.SetColor("_Colour", pennantColour);
                }
                else if (showPennantSkill)
                {
                    //Update Pennant
                    Color pennantColour = m_activePower == PowerType.WarCry ? setup.GetPowerColour(m_activePower) : setup.GetSkillColour(Model.ActiveSkillType);
                    m_bannerSkillPennantMaterial.SetColor("_Colour", pennantColour);
                }

                SetBannerPolePosition(showPennantPower || showPennantSkill);
                m_bannerPennant.SetActive(showPennantPower);
                m_bannerSkillPennant.SetActive(showPennantSkill);
            }

            // Runs every full step, but only acts while the cached active power is Swarm.
            SwarmUpdate();

            // Update Icon position
            if (m_chargingIcon != null && m_chargeIconValueFadeTime == 0.0f)
            {
                // This branch runs only while the icon fade time is exactly 0, so the factor (1 -
                // fade) is 1. The icon therefore jumps straight to the front position on the
                // terrain plus ProjectorOffset, and once fading starts it stays where it was.
                Vector3 position = VectorHelpers.ToVector3(Model.CurrentState.FrontPosition);
                position = Army.GetLocalTerrainPosition(position);
                Vector3 destination = position + ClientBattle.ProjectorOffset;
                m_chargeIconVel = destination - m_chargingIcon.localPosition;
                m_chargingIcon.localPosition += m_chargeIconVel * (1.0f - m_chargeIconValueFadeTime);
            }

            //Update Highlight
            if (m_highlightEnabled != Highlight)
            {
                // The icon is activated or deactivated only when Highlight differs from the cached
                // state, avoiding a SetActive call every step.
                m_highlightEnabled = Highlight;
                m_highlightIcon.gameObject.SetActive(m_highlightEnabled);
            }

            //Update Highlight Player Spotlight
            if (m_highlightEnabled)
            {
                // While highlighted, the projector tracks the terrain-projected centre plus
                // ProjectorOffset.
                m_highlightIcon.localPosition = unitTerrainPosition + ClientBattle.ProjectorOffset;
            }

            //Update Transform
            if (m_transformEnabled != Model.CurrentState.Enabled)
            {
                // When the root is re-enabled, CentrePosition is snapped to the model so smoothing
                // does not start from where the unit was last seen.
                m_transformEnabled = Model.CurrentState.Enabled;
                m_transform.gameObject.SetActive(m_transformEnabled);

                if (m_transformEnabled)
                {
                    CentrePosition = VectorHelpers.ToVector3(Model.AliveCentrePosition);
                }
            }

            //Update Banners
            bool showBanner = ShowBanner;
            // The banner is parented beside the unit root rather than under it, so its visibility
            // is set here independently of m_transform.
            m_bannerTransform.gameObject.SetActive(showBanner);
            if (m_bannerEffectWarcry != null)
            {
                m_bannerEffectWarcry.SetActive(showBanner);
                ClientBattle clientBattle = Client.Instance.ActiveComponent as ClientBattle;
                // The warcry effect follows the banner's visibility and takes its alpha from the
                // camera manager every step.
                m_bannerEffectWarcry.SetAlpha(clientBattle.CameraManager.AlphaFlag);
            }

            //Move Banner
            Vector3 bannerPos = unitTerrainPosition;
            // The banner is pushed along the army's forward X by half the alive box width minus 1.
            // A width of 10 with ForwardX 1 gives +4.
            bannerPos.x += (float)(Model.Army.ForwardX * ((Model.CurrentState.AliveBoundingBoxMax.x - Model.CurrentState.AliveBoundingBoxMin.x) / Fixed32.Two - Fixed32.One));

            // Keeps the banner clear of the current enemy. Both points are shifted sideways by 1.2
            // along the banner's right axis (mirrored for the right side) and measured on the XZ
            // plane. If they are closer than 3.2, the banner moves 40% of the shortfall away; a
            // distance of 2 moves it 0.48.
            if (Model.CurrentState.Enemy != null)
            {
                // Offset banner to not hit enemy
                UnitModel enemyModel = Model.CurrentState.Enemy;
                Vector3 dirToRight = Model.Side == SideType.Left ? (m_bannerTransform.right * 1.2f) : ((-m_bannerTransform.right) * 1.2f);
                Vector3 myPos = bannerPos - dirToRight;
                Vector3 enemyPos = VectorHelpers.ToVector3(enemyModel.AliveCentrePosition);
                enemyPos.x += (float)(enemyModel.Army.ForwardX * ((enemyModel.CurrentState.AliveBoundingBoxMax.x - enemyModel.CurrentState.AliveBoundingBoxMin.x) / Fixed32.Two - Fixed32.One));
                enemyPos += dirToRight;

                Vector3 vec = enemyPos - myPos;
                vec.y = 0.0f;
                float distance = vec.magnitude;

                if (distance < 3.2f)
                {
                    Vector3 vecN = vec / distance;
                    bannerPos -= (vecN * (3.2f - distance)) * 0.4f;
                }
            }

			// A visible banner eases toward its target at a rate of 7.5 per second. A hidden one
			// snaps there, so it reappears in place.
			if (showBanner)
            	m_bannerTransform.localPosition += (bannerPos - m_bannerTransform.localPosition) * Mathf.Min(1.0f, Time.deltaTime * 7.5f);
			else
				m_bannerTransform.localPosition = bannerPos;

            //Update Banner Flag
            GameObject flagObject = m_bannerTransform.FindChild("BA_banner_flag").gameObject;
            // The flag child is looked up by name every step. Tear intensity is 1 minus the alive
            // fraction (floored at BannerTornMinimum) minus 0.05: an alive fraction of 0.6 gives
            // 0.35, and full strength gives -0.05.
            Material flagMat = flagObject.GetComponent<Renderer>().material;
            float aliveFraction = Mathf.Max(ClientBattle.BattleSettings.BannerTornMinimum, (float)Model.AliveFraction);
            flagMat.SetFloat("_TornIntens", 1.0f - aliveFraction - 0.05f);

            // The multiplier is -1 when exactly one of these holds: the battlefield is rotated, or
            // the army is on the right side. A rotated right-side army gets +1.
            int sideMutltiplier = Army.Battlefield.Rotated ? -1 : 1;
            sideMutltiplier *= Model.Army.Side == SideType.Right ? -1 : 1;

            flagMat.SetVector("_TornInvert", sideMutltiplier * new Vector4(1, 0.7f, 0, 0));
            // The accumulated time is wrapped into [0, 2π) before being passed to the flag shader.
            m_time += Time.deltaTime;
            flagMat.SetFloat("_mTime", Mathf.Repeat(m_time, 2 * Mathf.PI));

            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                    // Sprite mode builds its quad mesh last, from everything AddSprite queued
                    // since the previous build, and empties the queue.
                    CreateSpriteMesh();
                    break;
            }
        }

		/// <summary>
		/// The model enters victory first. Then each soldier who is alive and not fleeing plays its
		/// victory state, and every other soldier is disabled.
		/// </summary>
		public void StartVictoryState()
		{
			Model.StartVictoryState();

			foreach (SoldierView soldier in Soldiers)
			{
				if (soldier.Model.IsAlive && !soldier.Model.IsFleeing)
				{
					soldier.StartVictoryState();
				}
				else
				{
					soldier.Disable();
				}
			}
		}

		/// <summary>
		/// Drives the charge projector and floating label. The charge value is latched once when it
		/// first changes or the charge ends, and two timers are started that fade the icon and
		/// animate the label. Requires the icon, label and sprite to exist, as FramestepUpdate
		/// ensures.
		/// </summary>
		void UpdateChargeBoostLabel(Vector3 unitTerrainPosition)
		{
            // The timers treat 0 as not started and any positive value as running, so this tiny
            // value just marks the attack fade as begun.
            const float UnitBoostFadeInTime = 0.001f;
			Vector3 labelScale = new Vector3(0.35f,0.7f,0.35f);
			Fixed32 attackValue = Model.CurrentState.ChargeAttackValue;

			// The latch fires only while the attack fade timer is 0. After that, later changes to
			// ChargeAttackValue are ignored and the cached value stays on screen.
			if (m_chargeAttackValueFadeTime == 0.0f)
			{
                if (attackValue != m_chargeAttackValue || !Model.IsCharging || Model.CurrentState.ChargePhase == UnitModel.ChargePhase.End)
                {
                    m_chargeAttackValue = attackValue;
                    m_chargeAttackValueFadeTime = UnitBoostFadeInTime;
                    m_chargeIconValueFadeTime = 0.0001f;
                }
            }

            // A positive latched attack value wins; otherwise the model's live ChargeBoost is
            // shown.
            Fixed32 ff = m_chargeAttackValue > Fixed32.Zero ? m_chargeAttackValue : Model.ChargeBoost; 
            float f = (float)ff;

			// The colour ramp comes from the battle settings, or from black, red, yellow and green
			// when none are configured. The list is rebuilt on every call.
			List<Color> colourToAttackValue = new List<Color>();
            if (ClientBattle.BattleSettings.ChargingColor.Length > 0)
            {
                foreach (Color colour in ClientBattle.BattleSettings.ChargingColor)
                {
                    colourToAttackValue.Add(colour);
                }
            }
            else
            {
                colourToAttackValue.Add(Color.black);
                colourToAttackValue.Add(Color.red);
                colourToAttackValue.Add(Color.yellow);
                colourToAttackValue.Add(Color.green);
            }

            // Piecewise blend along the ramp. With 4 colours and f = 0.6, f × 4 = 2.4, giving 60%
            // yellow and 40% green. With f = 1 both indices clamp to 3 and the result is pure
            // green.
            int iAv = Mathf.Min(colourToAttackValue.Count - 1, Mathf.Max(0, (int)(f * colourToAttackValue.Count)));
            int iAvN = Mathf.Min(colourToAttackValue.Count - 1, iAv + 1);
            float iAvBlend = Mathf.Min(1, f * colourToAttackValue.Count - iAv);

            Color powerColour = colourToAttackValue[iAv] * (1f - iAvBlend) + colourToAttackValue[iAvN] * (iAvBlend);

            // The projector material was instantiated when the icon was created, so these values
            // change only this unit's icon.
            Projector projector = m_chargingIcon.GetComponentInChildren<Projector>();
            projector.material.SetFloat("_Amount", f);
            projector.material.SetColor("_PowerColor", powerColour);
            projector.material.SetColor("_StartColor", colourToAttackValue[0]);
            // Projector strength falls from 1 to 0 as the icon fade timer moves from 0 to 0.25,
            // which takes about 0.76 s at 0.33 per second.
            projector.material.SetFloat("_Strength", Mathf.Max(0.0f, 1.0f - 4.0f * m_chargeIconValueFadeTime));

            //Charging icon loop animation: Increase size for half of loop then back to normal size for half of loop
            if (Model.ChargeBoost > Fixed32.Zero)
            {
                // A single pulse. The start timer advances 5 per second, so the size grows by up
                // to 1.3 over the first 0.1 s and shrinks back over the next 0.1 s. Once the timer
                // passes 1 the size stays at the base.
                if (m_chargeIconValueStartTime < 0.5f)
                {
                    projector.orthographicSize = m_chargeIconScale + m_chargeIconValueStartTime * 2f * 0.65f * 2f;
                }
                else
                {
                    projector.orthographicSize = m_chargeIconScale + (1f - Mathf.Min(1f, (m_chargeIconValueStartTime - 0.5f) * 2f)) * 0.65f * 2f;
                }

                m_chargeIconValueStartTime += Time.deltaTime * 5f;
            }

			if (m_chargeIconValueFadeTime > 0.0f)
			{
                // Once started, the icon fade advances 0.33 per second. Past 1 it allows
                // FramestepUpdate to tear the UI down after charging stops.
                m_chargeIconValueFadeTime += Time.deltaTime * 0.33f;
			}

            if (m_chargeAttackValueFadeTime > 0.0f)
            {
                // The attack fade only needs to stay positive so the latch above never fires
                // again. It advances at 1 per second.
                m_chargeAttackValueFadeTime += Time.deltaTime;
            }

            // Update state text
            if (UnitModel.IsPerfectCharge(ff))
            {
                // A perfect charge is tested first, and any non-positive value reads as a failure.
                m_chargeBoostLabel.text = ClientBattle.LanguageManager.GetLocalizedString(LocalizedStringID.Charge_Perfect).ToUpper();
            }
            else if (f <= 0.0f)
            {
                m_chargeBoostLabel.text = ClientBattle.LanguageManager.GetLocalizedString(LocalizedStringID.Charge_Fail).ToUpper();
            }
            else
            {
                LocalizedStringID[] levelIds = { LocalizedStringID.Charge_Weak, LocalizedStringID.Charge_Okay, LocalizedStringID.Charge_Good, LocalizedStringID.Charge_Great };
                // The level is floor(f × 4), so f = 0.3 gives index 1 (Okay) and 0.8 gives index 3
                // (Great). f must stay below 1 here, because 1.0 would give index 4.
                LocalizedStringID levelId = levelIds[(int)(f * 4.0f)];
                m_chargeBoostLabel.text = ClientBattle.LanguageManager.GetLocalizedString(levelId).ToUpper();
            }

			// While fading, the label's alpha and scale come from the Easing helper. The scale
			// input min(1, 3 × fade) reaches 1 once fade hits one third.
			if (m_chargeIconValueFadeTime > 0.0f)
			{
                m_chargeBoostLabel.color = new Color(1.0f, 1.0f, 1.0f, Easing.Function(Easing.Equation.QuadraticIn, 1f - Mathf.Min(1f, m_chargeIconValueFadeTime * 1f), 0f, 1f, 1f) * 5);
				m_chargeBoostLabel.transform.localScale = Vector3.one * 1f * Easing.Function(Easing.Equation.ElasticOut, Mathf.Min(1.0f, m_chargeIconValueFadeTime * 3f), 0f, 1f, 1f);
			}
			else
			{
                m_chargeBoostLabel.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				// Before the fade starts the label is fully transparent, and its anchor keeps
				// tracking the unit. Once fading begins the anchor freezes, so the label stays
				// where the charge resolved.
				m_labelPos = Army.Battlefield.GlobalPosition(unitTerrainPosition);
			}

            //Move numbers
            Vector3 screenPos = NGUIHelpers.WorldToScreenPosition(m_labelPos, false);
            // Depth is cleared so the label and sprite sit flat on the UI plane at the unit's
            // projected screen point.
            screenPos.z = 0.0f;
            m_chargeBoostLabel.transform.localPosition = screenPos;
            m_chargeBoostSprite.transform.localPosition = screenPos;

            // The backing sprite follows the label's horizontal scale times 0.35 on X and Z, with
            // Y fixed at 0.7, and copies the label colour.
            m_chargeBoostSprite.transform.localScale = new Vector3(m_chargeBoostLabel.transform.localScale.x * labelScale.x, 1 * labelScale.y, m_chargeBoostLabel.transform.localScale.x * labelScale.z);
            m_chargeBoostSprite.color = m_chargeBoostLabel.color;

            // The background child is found by name each call. It takes the ramp colour, with
            // alpha matching the label.
            Transform chargeBoostBackground = m_chargeBoostSprite.gameObject.transform.FindChild("ChargeBoostBackground");
            UISprite backgroundSprite = chargeBoostBackground.gameObject.GetComponent<UISprite>();
            backgroundSprite.color = new Color(powerColour.r, powerColour.g, powerColour.b, m_chargeBoostLabel.color.a);
		}

		/// <summary>
		/// The pole sits at local y 0 when raised for a pennant and at -0.9 otherwise.
		/// </summary>
		void SetBannerPolePosition(bool raised)
		{
			Vector3 pos = m_bannerPoleTransform.localPosition;
			pos.y = raised ? 0.0f : -0.9f;
			m_bannerPoleTransform.localPosition = pos;
		}

		/// <summary>
		/// Runs only for the None and merged-mesh techs. In range mode, while the army is not
		/// finished, the aim offset is the angle to the range target minus the unit's forward
		/// angle; otherwise it is 0. For example, forward 90 and target 120 gives 30.
		/// </summary>
		public void FrameStepPostUpdate()
		{
			switch(Client.PlatformQualitySettings.SoldiersTech)
			{
				case PlatformQualitySettings.ESoldiersTech.None:
				case PlatformQualitySettings.ESoldiersTech.SingleMesh:
				case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
					float angle = 0.0f;

					if (Model.InRangeMode && !Army.Model.IsFinished)
					{
						float defaultAngle = Model.ForwardAngle;
						UnitModel enemy = Model.CurrentState.RangeEnemy;

						// With no range target the default stays at ForwardAngle, so the offset
						// passed on is 0.
						if (enemy != null)
						    defaultAngle = (float)(enemy.AliveCentrePosition - Model.AliveCentrePosition).GetAngle();

						angle = defaultAngle - Model.ForwardAngle;
					}

					// Only living soldiers of units with a range attack, and fleeing soldiers of
					// any unit, receive the post-update.
					foreach(SoldierView soldierView in Soldiers)
					{
						if ((Model.HasRangeAttack && soldierView.Model.IsAlive) || soldierView.Model.IsFleeing)
							soldierView.FrameStepPostUpdate(angle);
					}

					break;
			}
		}

		/// <summary>
		/// An inclusive axis-aligned test in battlefield-local fixed-point space against the full
		/// bounding box, not the alive one. For a box spanning x from 0 to 10 with padding 1, x
		/// from -1 to 11 passes. A unit that can charge-boost doubles the padding, widening that to
		/// -2 to 12.
		/// </summary>
		public bool Contains2DPosition(Vector2 position2D, float padding)
		{
			if (Model.CanChargeBoost)
				padding *= 2;

			Fixed32 fixedPadding		= (Fixed32)padding;
			Vector2D positionFixed		= new Vector2D((Fixed32)position2D.x, (Fixed32)position2D.y);
			return Model.CurrentState.BoundingBoxMin.x - fixedPadding <= positionFixed.x && positionFixed.x <= Model.CurrentState.BoundingBoxMax.x + fixedPadding && Model.CurrentState.BoundingBoxMin.y - fixedPadding <= positionFixed.y && positionFixed.y <= Model.CurrentState.BoundingBoxMax.y + fixedPadding;
		}

		/// <summary>
		/// Linear search by soldier ID. It returns the first match, or null when no soldier has
		/// that ID.
		/// </summary>
		public SoldierView GetSoldier(int soldierID)
		{
			foreach(SoldierView soldier in Soldiers)
			{
				if (soldier.Model.ID == soldierID)
					return soldier;
			}

			return null;
		}

		/// <summary>
		/// Tolerates null, so the absent sub-mesh of non-cavalry units is fine. The renderer's
		/// bounds keep their centre and become 15 times the default X and 10 times the default Y,
		/// with height DefaultBoundsHeight.
		/// </summary>
		void SetEnlargedBounds(GameObject meshObject)
		{
			if (meshObject != null)
			{
				SkinnedMeshRenderer meshRenderer	= meshObject.GetComponent<SkinnedMeshRenderer>();
				meshRenderer.localBounds			= new Bounds(meshRenderer.localBounds.center, new Vector3(15f * m_defaultBoundsX, UnitView.DefaultBoundsHeight, 10f * m_defaultBoundsY));
			}
		}

		/// <summary>
		/// The camera manager can veto banners outright. Otherwise a banner shows only for an
		/// enabled, living unit whose state X is at most 3, and only when the battle's global
		/// ShowBanners flag is on.
		/// </summary>
		bool ShowBanner
		{
			get
			{
                ClientBattle clientBattle	= ClientBattle.Instance;

                if (!clientBattle.CameraManager.ShowBanner)
				    return false;

				return Model.CurrentState.Enabled && Model.IsAlive && Model.CurrentState.X <= 3 && clientBattle.ShowBanners;
			}
		}

        /// <summary>
        /// The highlight projector is created hidden, under the shared 3D UI group. FramestepUpdate
        /// shows it when Highlight turns on.
        /// </summary>
        void CreateHighlight()
        {
            m_highlightIcon = UnityEngine.Object.Instantiate<GameObject>(ClientBattle.BattleSettings.TargetedUnitValidIconPrefab).transform;
            m_highlightIcon.parent = ClientBattle.UI3DGroup.transform;

            m_highlightIcon.gameObject.name = Model.UniqueID + " Highlight";
            m_highlightIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Picks the prefab and facing by on-screen side, so a rotated battlefield swaps sides and
        /// adds 180°. For example, a right-side unit on a rotated field uses BannerLeftRotation +
        /// 180. The banner is parented to the unit root's parent, not the root itself.
        /// </summary>
        void CreateBanner()
        {
            GameObject bannerPrefab = GetBannerPrefab();

            ClientBattleSetup setup = ClientBattle.BattleSettings;
            bool isLeft = Model.Side == SideType.Left && !Army.Battlefield.Rotated || Model.Side == SideType.Right && Army.Battlefield.Rotated;
            float rotation = isLeft ? setup.BannerLeftRotation : setup.BannerRightRotation;

            if (Army.Battlefield.Rotated)
            {
              rotation += 180.0f;
            }

            m_bannerTransform = UnityEngine.Object.Instantiate<GameObject>(bannerPrefab).transform;
            m_bannerTransform.parent = m_transform.parent;
            m_bannerTransform.gameObject.name = bannerPrefab.name + (Model.Side == SideType.Left ? " L" : " R");
            m_bannerTransform.localRotation = Quaternion.Euler(0, rotation, 0);
            m_bannerTransform.localScale = bannerPrefab.transform.localScale;

            // This overrides the name set two lines earlier, so the banner ends up named Banner_
            // plus the unit ID.
            m_bannerTransform.name = "Banner_" + Model.UniqueID;

            // The pole, flag and both pennants are found as named children of the prefab; a
            // missing child throws on the following member access. The flag and pennant materials
            // are instantiated per banner by the .material access.
            m_bannerPoleTransform = m_bannerTransform.FindChild("BA_banner_pole");

            GameObject flagObject = m_bannerTransform.FindChild("BA_banner_flag").gameObject;
            m_bannerFlagMaterial = flagObject.GetComponent<MeshRenderer>().material;
            SetBannerFlagColour(Army.Colour);

            m_bannerPennant = m_bannerTransform.FindChild("BA_banner_pennant").gameObject;
            m_bannerPennantMaterial = m_bannerPennant.GetComponent<MeshRenderer>().material;
            m_bannerPennant.SetActive(false);

            m_bannerSkillPennant = m_bannerTransform.FindChild("BA_banner_pennant02").gameObject;
            m_bannerSkillPennantMaterial = m_bannerSkillPennant.GetComponent<MeshRenderer>().material;
            m_bannerSkillPennant.SetActive(false);

            // Banners start with both pennants hidden and the pole lowered.
            SetBannerPolePosition(false);
        }

        void SetBannerFlagColour(Color colour)
        {
            m_bannerFlagMaterial.SetColor("_Colour", colour);
        }

        /// <summary>
        /// Chooses the banner family by the first matching test, in order: cavalry, javelin, other
        /// ranged, heavy melee, spear, then generic melee. Side is flipped on a rotated field. Army
        /// colours brighter than the luminance threshold get the dark variant, and others get the
        /// light one.
        /// </summary>
        GameObject GetBannerPrefab()
        {
            ClientBattleSetup setup = ClientBattle.BattleSettings;

            GameObject lightLeft, darkLeft, lightRight, darkRight;

            if (Model.IsCavalry)
            {
                lightLeft = setup.BannerCavalryLeftLightPrefab;
                darkLeft = setup.BannerCavalryLeftDarkPrefab;
                lightRight = setup.BannerCavalryRightLightPrefab;
                darkRight = setup.BannerCavalryRightDarkPrefab;
            }
            else if (Model.RangeWeapon == RangeWeaponType.Javelin)
            {
                lightLeft = setup.BannerJavelinLeftLightPrefab;
                darkLeft = setup.BannerJavelinLeftDarkPrefab;
                lightRight = setup.BannerJavelinRightLightPrefab;
                darkRight = setup.BannerJavelinRightDarkPrefab;
            }
            else if (Model.RangeWeapon != RangeWeaponType.None)
            {
                lightLeft = setup.BannerRangedLeftLightPrefab;
                darkLeft = setup.BannerRangedLeftDarkPrefab;
                lightRight = setup.BannerRangedRightLightPrefab;
                darkRight = setup.BannerRangedRightDarkPrefab;
            }
            else if (Model.MeleeType == MeleeType.HeavyMelee)
            {
                lightLeft = setup.BannerSwordLeftLightPrefab;
                darkLeft = setup.BannerSwordLeftDarkPrefab;
                lightRight = setup.BannerSwordRightLightPrefab;
                darkRight = setup.BannerSwordRightDarkPrefab;
            }
            else if (Model.ContactWeapon == ContactWeaponType.Spear)
            {
                lightLeft = setup.BannerPikeLeftLightPrefab;
                darkLeft = setup.BannerPikeLeftDarkPrefab;
                lightRight = setup.BannerPikeRightLightPrefab;
                darkRight = setup.BannerPikeRightDarkPrefab;
            }
            else
            {
                lightLeft = setup.BannerMeleeLeftLightPrefab;
                darkLeft = setup.BannerMeleeLeftDarkPrefab;
                lightRight = setup.BannerMeleeRightLightPrefab;
                darkRight = setup.BannerMeleeRightDarkPrefab;
            }

            bool isLeft = Model.Side == SideType.Left;

            if (Army.Battlefield.Rotated)
            {
                isLeft = !isLeft;
            }
            
            GameObject light = isLeft ? lightLeft : lightRight;
            GameObject dark = isLeft ? darkLeft : darkRight;

            return (ColourHelpers.Luminance(Army.Colour) > setup.BannerFlagLuminanceThreshold) ? dark : light;
        }
		
		/// <summary>
		/// Always clears the previous swarm objects first, letting existing bees finish. For Swarm
		/// it records the power's full duration and spawns the projectile under the unit effects
		/// root, at the alive middle's X, Y 0 and Z -30.
		/// </summary>
		void SwarmSwitch(PowerType newPower)
		{
			DestroySwarmObjects(true);

			if(newPower == PowerType.Swarm)
			{
				m_swarmTotalTime		= (float)Model.CurrentState.ActivePowerTimeLeft;
				m_goSwarmProjectile		= UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.SwarmProjectile);
				m_goSwarmProjectile.transform.parent	= Army.Battlefield.UnitFXRootNode;

				Vector3 middle	= (AliveBoundingBoxGlobalMin + AliveBoundingBoxGlobalMax) * 0.5f;
				m_goSwarmProjectile.transform.position = m_swarmStartPosition = new Vector3(middle.x, 0, 0) + new Vector3(0, 0, -30);
			}
		}

		/// <summary>
		/// With finishParticleSystems true, the bees stop looping and are destroyed after 5 s so
		/// their particles can die out. With false, as in Destroy, they go at once. The projectile
		/// and explosion are always removed immediately.
		/// </summary>
		void DestroySwarmObjects(bool finishParticleSystems)
		{
			if(m_goSwarmProjectile != null)
			{
				UnityEngine.Object.Destroy(m_goSwarmProjectile);
				m_goSwarmProjectile	= null;
			}

			if(m_goSwarmExplosion != null)
			{
				UnityEngine.Object.Destroy(m_goSwarmExplosion);
				m_goSwarmExplosion	= null;
			}

			if(m_swarmBees != null)
			{
				if(finishParticleSystems)
				{
					ParticlesAction(m_swarmBees, ParticleAction.Unloop);
					UnityEngine.Object.Destroy(m_swarmBees, 5f);
				}
				else
				{
					UnityEngine.Object.Destroy(m_swarmBees);
				}

				m_swarmBees			= null;
			}
		}

		/// <summary>
		/// Swarm timeline driven by the power's remaining time. In the first second the projectile
		/// flies an arc. It then swaps once for an explosion plus looping bees, and the bees stop
		/// looping when less than 6.5 remains.
		/// </summary>
		void SwarmUpdate()
		{
			if(m_activePower == PowerType.Swarm)
			{
                float timeLeft			= (float)Model.CurrentState.ActivePowerTimeLeft;
				float swarmExplodeTime  = 1f;

				// The flight phase lasts while less than swarmExplodeTime (1 s) of the total has
				// elapsed. Any leftover explosion or bees from an earlier cast are removed first.
				if(timeLeft > m_swarmTotalTime - swarmExplodeTime)
				{
					if(m_goSwarmExplosion != null)
					{
						UnityEngine.Object.Destroy(m_goSwarmExplosion);
						m_goSwarmExplosion	= null;
					}

					if(m_swarmBees != null)
					{
						UnityEngine.Object.Destroy(m_swarmBees);
						m_swarmBees			= null;
					}

					Vector3 middle				= (AliveBoundingBoxGlobalMin + AliveBoundingBoxGlobalMax) * 0.5f;
					Vector3 start				= m_swarmStartPosition;
					middle									= Army.GetLocalTerrainPosition(middle + Vector3.up * 5);
					float factor					= (m_swarmTotalTime - timeLeft) / swarmExplodeTime;
					// The arc term is sin(π(0.25 + 0.5 × factor)) minus sin(π/4). It is 0 at both
					// ends and about 0.293 at factor 0.5. With a 30-unit Z gap, arcHeight is 18
					// and the peak lift is about 5.27.
					float sine						= Mathf.Sin(Mathf.PI * (0.25f + 0.5f * factor)) - Mathf.Sin(Mathf.PI * 0.25f);
					float arcHeight					= 0.6f * Mathf.Abs(middle.z - start.z);
					Vector3 currentPosition		= start * (1f - factor) + middle * factor + new Vector3(0f, arcHeight * sine, 0f);

					m_goSwarmProjectile.transform.position	= currentPosition;
				}
				else if(m_swarmBees == null)
				{
					// Runs once, since m_swarmBees is set below. The projectile is left for 0.5 s,
					// and the explosion is played and handed to a 5 s timed destroy. Its field is
					// cleared at once, so it is no longer tracked here.
					UnityEngine.Object.Destroy(m_goSwarmProjectile, 0.5f);
					m_goSwarmProjectile	= null;

					Vector3 middle				= (AliveBoundingBoxGlobalMin + AliveBoundingBoxGlobalMax) * 0.5f;
					middle									= Army.GetLocalTerrainPosition(middle + Vector3.up * 5);

					m_goSwarmExplosion	= UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.SwarmExplosion);
					m_goSwarmExplosion.transform.parent	= Army.Battlefield.UnitFXRootNode;
					m_goSwarmExplosion.transform.position	= middle;

					ParticlesAction(m_goSwarmExplosion, ParticleAction.Play);
					UnityEngine.Object.Destroy(m_goSwarmExplosion, 5f);
					m_goSwarmExplosion	= null;

					SoundEngine.TriggerOneShotSound("battle_projectile_bees_impact", middle);

					m_swarmBees			= UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.SwarmLoop);
					m_swarmBees.transform.parent = Army.Battlefield.UnitFXRootNode;
					m_swarmBees.transform.position	= middle;	
					ParticlesAction(m_swarmBees, ParticleAction.PlayLoop);
				}
				else if(m_swarmBees != null && timeLeft < 6.5f)
				{
					// Called on every step below 6.5 remaining, so the looping systems stop
					// respawning and the bees fade out.
					ParticlesAction(m_swarmBees, ParticleAction.Unloop);
				}
				else if(m_goSwarmProjectile != null)
				{
					m_goSwarmProjectile.transform.position	+= Vector3.up * -3 * Time.deltaTime;
				}
			}
		}

		enum ParticleAction
		{
			Play,
			PlayLoop,
			Unloop
		}

		/// <summary>
		/// Applies the action to each direct child's ParticleSystem. Children without one are
		/// skipped, and neither the root object nor deeper descendants are touched.
		/// </summary>
		static void ParticlesAction(GameObject gameObject, ParticleAction particleAction)
		{
			foreach(Transform t in gameObject.transform)
			{
				ParticleSystem particleSystem	= t.GetComponent<ParticleSystem>();

				if(particleSystem != null)
				{
					switch(particleAction)
					{
					case ParticleAction.Play:
						particleSystem.Play();
						break;
						
					case ParticleAction.PlayLoop:
						particleSystem.loop	= true;
						particleSystem.Play();
						break;
						
					case ParticleAction.Unloop:
						particleSystem.loop	= false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Height of the merged mesh culling box. It is also added to the unit's X size for the
		/// default footprint.
		/// </summary>
		const float DefaultBoundsHeight = 4;
        public const float SpriteFrameRate = 0.1f;

        /// <summary>
        /// One frame array per animation category, indexed by the category's enum value. It is
        /// filled only by CreateSprites, so it stays empty outside sprite mode.
        /// </summary>
        public readonly List<int[]> SpriteAnims = new List<int[]>();

        /// <summary>
        /// A sprite rectangle in scene units. Coords holds four UV corners and Distances holds the
        /// matching four corner offsets from the anchor, in the same order.
        /// </summary>
        class Sprite
        {
            public Vector3 Offset;
            public Vector2 Size;
            public readonly Vector2[] Coords = new Vector2[4];
            public readonly Vector2[] Distances = new Vector2[4];
        }

        /// <summary>
        /// One queued quad: the position, the index into m_sprites, and the Dead value written to
        /// vertex alpha.
        /// </summary>
        struct SpriteIndex
        {
            public Vector3 Pos;
            public int Index;
            public float Dead;
        }

        /// <summary>
        /// Starts true so the first Disable call takes effect; Enable and Disable flip it to skip
        /// repeated work.
        /// </summary>
        private bool m_enable	= true;
        bool m_transformEnabled;
        bool m_highlightEnabled;
        /// <summary>
        /// Alive centre seen on the previous FramestepUpdate, used to detect large jumps while
        /// waiting.
        /// </summary>
        Vector2D m_lastCentrePosition;
        /// <summary>
        /// Scene position the charge label is drawn at. It tracks the unit until the label fade
        /// starts, then stays fixed.
        /// </summary>
        Vector3 m_labelPos;

        UnitView.Sprite[] m_sprites;

		/// <summary>
		/// Source renderer objects replaced by the merged mesh, gathered during merging and
		/// destroyed or hidden afterwards.
		/// </summary>
		readonly List<GameObject> m_disableObjects	= new List<GameObject>();
        readonly Transform m_transform;
        PowerType m_activePower;
		Material m_bannerPennantMaterial;
		Material m_bannerSkillPennantMaterial;
		Material m_bannerFlagMaterial;
		GameObject m_bannerPennant;
		GameObject m_bannerSkillPennant;
        Transform m_highlightIcon;
		Transform m_bannerTransform;
		Transform m_bannerPoleTransform;
		Transform m_chargingIcon;
        int m_usedPowerCount;
        bool m_activeSkill;
        bool m_frightened;
        UILabel m_chargeBoostLabel;
        UISprite m_chargeBoostSprite;
        Fixed32 m_chargeAttackValue;
        /// <summary>
        /// Latch timer for the charge attack value. Zero means not yet latched.
        /// </summary>
        float m_chargeAttackValueFadeTime;
        /// <summary>
        /// Fade timer for the charge icon and label. Zero means not started, and past 1 it allows
        /// teardown once charging stops.
        /// </summary>
        float m_chargeIconValueFadeTime;
		/// <summary>
		/// Drives the one-off size pulse of the charge projector, advancing 5 per second.
		/// </summary>
		float m_chargeIconValueStartTime;
		float m_chargeIconScale;
		Vector3 m_chargeIconVel;
        GameObject m_swarmBees;
		GameObject m_goSwarmExplosion;
		GameObject m_goSwarmProjectile;
		Vector3 m_swarmStartPosition;
		float m_swarmTotalTime;
		/// <summary>
		/// Set by CameraActualizePos. Once true, FramestepUpdate neither moves the merged mesh nor
		/// skips half-rate steps for this unit.
		/// </summary>
		bool m_isCameraPos;
        /// <summary>
        /// Parity slot from ms_unitIndexCount, assigned only for merged-mesh units and used by the
        /// half-frame skip.
        /// </summary>
        int m_unitIndex;
        GameObject m_goMesh;
        GameObject m_goSubMesh;
        SoldierPipEffect m_bannerEffectWarcry;
        /// <summary>
        /// Fixed capacity of 512 quads per build, filled by AddSprite and drained by
        /// CreateSpriteMesh.
        /// </summary>
        readonly SpriteIndex[] m_spriteIndex = new UnitView.SpriteIndex[512];
        private int m_spriteIndexIndex;

        /// <summary>
        /// Shared across all UnitViews and incremented once per merged unit, so consecutive units
        /// alternate half-rate steps.
        /// </summary>
        static int ms_unitIndexCount;
        string[] m_categoryNames;

		readonly float m_defaultBoundsX;
		readonly float m_defaultBoundsY;
		/// <summary>
		/// True until FramestepUpdate first enlarges the merged mesh bounds.
		/// </summary>
		bool m_hasDefaultBounds;
        /// <summary>
        /// Flag animation clock, wrapped into [0, 2π) when passed to the flag shader.
        /// </summary>
        float m_time;
    }
}
