/*
 * Shows one artillery piece. The constructor places its model on the terrain, turned by side,
 * gathers the projectile transforms and creates a hidden impact projector with its own material
 * copy. FramestepUpdate compares the active projectile count with the count from the previous
 * update to replay the fire animation, and moves the impact icon to the first live projectile's
 * target. GetProjectileTransform maps a projectile to one of the gathered transforms, and Destroy
 * frees the model, the icon and the copied material.
 */
using System;
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	public class ArtilleryView : TroopView
	{
		public ArtilleryView(ArtilleryModel model, ArmyView army, Transform parentNode) : base(army)
		{
			this.Model = model;
			GameObject original = ArmyView.LoadUnitResource(model.Type);
			this.m_transform = UnityEngine.Object.Instantiate(original).transform;
			this.m_transform.parent = parentNode;
			this.m_transform.localPosition = army.GetLocalTerrainPosition(VectorHelpers.ToVector3(model.Position));
			// Left-side pieces turn +90 degrees about Y and all others turn -90 degrees; the L or
			// R suffix in the name follows the same test.
			this.m_transform.localRotation = Quaternion.Euler(0f, (float)((army.Model.Side != SideType.Left) ? -90 : 90), 0f);
			this.m_transform.gameObject.name = original.name + ((army.Model.Side != SideType.Left) ? " R" : " L");
			this.CentrePosition = this.m_transform.localPosition;
			// A ballista gets one Projectile transform per direct child of its model. Other types
			// look for a single Projectile anywhere under the model.
			if (this.Model.Type == UnitType.Ballista)
			{
				this.m_projectilesTransform = new Transform[this.m_transform.childCount];
				for (int i = 0; i < this.m_transform.childCount; i++)
				{
					this.m_projectilesTransform[i] = TransformHelpers.FindIncludingInactive(this.m_transform.GetChild(i), "Projectile");
				}
			}
			else
			{
				this.m_projectilesTransform = new Transform[1];
				this.m_projectilesTransform[0] = TransformHelpers.FindIncludingInactive(this.m_transform, "Projectile");
			}
			this.m_impactIcon = UnityEngine.Object.Instantiate<GameObject>(ClientBattle.BattleSettings.GetTargetPositionPrefab(model.Type));
			this.m_impactIcon.transform.parent = ClientBattle.UI3DGroup.transform;
			this.m_impactIcon.SetActive(false);
			this.m_impactIconProjector = this.m_impactIcon.GetComponent<Projector>();
			// The projector material is cloned, so per-piece colour changes stay on this copy;
			// Destroy frees the copy.
			this.m_impactIconProjector.material = UnityEngine.Object.Instantiate(this.m_impactIconProjector.material);
			this.m_animationName = "fire";
			Animation component = this.m_transform.GetComponent<Animation>();
			if (component != null)
			{
				// Starting the fire clip one frame before its end shows the final pose at spawn.
				// Without an Animation on the root, every child must carry one with a clip named
				// fire.
				component[this.m_animationName].time = component[this.m_animationName].length - Time.deltaTime;
				component.Play(this.m_animationName);
			}
			else
			{
				for (int j = 0; j < this.m_transform.childCount; j++)
				{
					component = this.m_transform.GetChild(j).transform.GetComponent<Animation>();
					component[this.m_animationName].time = component[this.m_animationName].length - Time.deltaTime;
					component.Play(this.m_animationName);
				}
			}
		}

		public ArtilleryModel Model { get; private set; }

		public override UnitType Type
		{
			get
			{
				return this.Model.Type;
			}
		}

		public override int ID
		{
			get
			{
				return this.Model.ID;
			}
		}

		public void Destroy()
		{
			UnityEngine.Object.Destroy(this.m_transform.gameObject);
			UnityEngine.Object.Destroy(this.m_impactIconProjector.material);
			UnityEngine.Object.Destroy(this.m_impactIcon);
			this.m_impactIconProjector.material = null;
		}

		public void FramestepUpdate()
		{
			// The fire animation restarts only when the active projectile count grows. A drop in
			// the count only updates the stored count.
			if (this.Model.CurrentState.ActiveProjectileIDs.Count != this.m_projectileCountLast)
			{
				if (this.Model.CurrentState.ActiveProjectileIDs.Count > this.m_projectileCountLast)
				{
					if (this.m_transform.GetComponent<Animation>())
					{
						this.m_transform.GetComponent<Animation>().Play(this.m_animationName);
					}
					else
					{
						for (int i = 0; i < this.m_transform.childCount; i++)
						{
							Animation component = this.m_transform.GetChild(i).transform.GetComponent<Animation>();
							component.Play(this.m_animationName);
						}
					}
				}
				this.m_projectileCountLast = this.Model.CurrentState.ActiveProjectileIDs.Count;
			}
			if (this.Model.CurrentState.ActiveProjectileIDs.Count == 0)
			{
				this.m_impactIcon.SetActive(false);
			}
			else
			{
				// The first listed ID that the battlefield still resolves is used. A soldier
				// target gives that soldier's position, a ballista bolt without one gives the
				// artillery's target position, and any other projectile gives its ToPosition.
				bool projectileFound = false;
				foreach (int projectileID in this.Model.CurrentState.ActiveProjectileIDs)
				{
					ProjectileModel projectile = this.Model.Army.Battlefield.GetProjectile(projectileID);
					if (projectile != null)
					{
						projectileFound = true;
						Vector2D pos = (projectile.CurrentState.ToSoldier == null) ? ((projectile.CurrentState.Type == ProjectileType.BallistaBolt) ? this.Model.CurrentState.TargetPosition : projectile.CurrentState.ToPosition) : projectile.CurrentState.ToSoldier.Position;
						Vector3 loc = this.Army.GetLocalTerrainPosition(VectorHelpers.ToVector3(pos));
						bool scoutBonus = projectile.CurrentState.ScoutBonus;
						this.m_impactIcon.transform.localPosition = loc + ClientBattle.ProjectorOffset;
						// For example, a damage radius of 3 gives a size of 3.39, while any radius
						// below 1 is raised to 1, giving 1.13.
						this.m_impactIconProjector.orthographicSize = 1.13f * Mathf.Max(1f, (float)this.Model.DamageRadius(scoutBonus));
						this.m_impactIconProjector.material.color = ClientBattle.BattleSettings.ArtilleryTargetedPositionColour(scoutBonus);
						break;
					}
				}
				// The icon stays hidden when none of the listed IDs resolve to a projectile.
				this.m_impactIcon.SetActive(projectileFound);
			}
		}

		public Transform GetProjectileTransform(int projectileID)
		{
			// For a ballista, the projectile's index in the active list picks a transform modulo
			// the number of transforms; for example, the fifth active bolt with three transforms
			// uses transform 1. An ID not in the list gets an index equal to the list's count.
			if (this.Model.Type == UnitType.Ballista)
			{
				int index = 0;
				foreach (int activeProjectileID in this.Model.CurrentState.ActiveProjectileIDs)
				{
					if (activeProjectileID == projectileID)
					{
						break;
					}
					index++;
				}
				return this.m_projectilesTransform[index % this.m_projectilesTransform.Length];
			}
			return this.m_projectilesTransform[0];
		}

		private readonly string m_animationName;

		private readonly Transform m_transform;

		private readonly GameObject m_impactIcon;

		private readonly Projector m_impactIconProjector;

		private readonly Transform[] m_projectilesTransform;

		/// <summary>
		/// This is the active projectile count seen on the previous update, starting at 0.
		/// </summary>
		private int m_projectileCountLast;
	}
}
