/*
 * Client display for an enemy watchtower cell. CreateDisplay sets render queues on the tower model
 * and, with low cloud settings, rebuilds the creature sprites. FrameStepUpdate keeps the flag
 * showing, ticks those sprites and, once per game, pans the camera to a tower that has connected
 * to the castle. The nameplate icon is shown while the tower is complete, and DestroySelf removes
 * the icons and sprites.
 */
using UnityEngine;
using KingdomsRealm;
using Diag = System.Diagnostics;

namespace KingdomsClient
	{
	public class ClientEnemyTowerStructure : ClientStructure
        {
        GridCellIcon     m_regionNameplateIcon;
        ClientCreatureSprites m_clientSprites;

        public ClientEnemyTowerStructure(ClientRealmState realmState, ClientGridCell cell) :
            base(realmState, cell)
            {
            }

        public override void CreateDisplay()
			{
			base.CreateDisplay();

            TransformHelpers.Visit(Model.transform, CreateCompleteEnemyTowerDisplayVisitor);

            // With fewer than two cloud slices, the cell's creatures are rebuilt as sprites at
            // render queue 4012.
            if (Client.PlatformQualitySettings.CloudSlices < 2)
                {
                this.ClientGridCell.CreatureInit(true);

                // destroy the sprites object if it's already there because we need to rebuild it.
                if (m_clientSprites != null)
                    m_clientSprites.Destroy();

                m_clientSprites = new ClientCreatureSprites(ClientRealmState.ClientRealm.ClientSpritesPeople,
                    ClientRealm.ClientCreaturePeopleSettings.CreatureModels, 4012);
                ClientGridCell.CreatureSetClientCreatureSprites(m_clientSprites);
                }
			}

		public override void UpdateIcons()
			{
			base.UpdateIcons();

			if (GridCell.IsCompleteEnemyTower)
				{
				if (m_regionNameplateIcon == null)
					m_regionNameplateIcon = ClientRealmState.UIManager.ShowRegionIconPlate(ClientGridCell, ClientRealmState.RegionGrid.ProgressIndex);
				}
			else
				{
				if (m_regionNameplateIcon != null)
					ClientRealmState.UIManager.TryRemoveGridCellIcon(m_regionNameplateIcon);
				}
			}

		public override void FrameStepUpdate()
			{
			if (Model != null)
				{
				var flag = TransformHelpers.FindIncludingInactive(Model.transform,"RE_watchtower_flag").gameObject;
				// This only does work in a frame where the flag is inactive. Once it is
				// re-enabled, activeSelf stays true.
				if (!flag.activeSelf)
					{
					flag.SetActive(true);
					// now restart the particlesystems
					var ps = Model.GetComponentsInChildren<ParticleSystem>();
					foreach (var p in ps)
						p.enableEmission = true;
					}
				}

			// The shared Common.EnemyTowerInspected flag limits this to one inspection across all
			// towers. It also waits until no unlocked content, modal panel or advisor event is
			// pending.
			if (!Common.EnemyTowerInspected && GridCell.IsPathOrEnemyTowerConnectedToCastle
                && !ClientRealmState.HasPendingUnlockedContent 
				&& !ClientRealmState.UIManager.GamePanelManager.HasActiveModalPanel
                && !ClientRealmState.ContextualAdvisor.HasActiveEvent)
				{
				// If the pan is refused, nothing is recorded and the check repeats next frame. The
				// pan target is the cell offset by (-7, 0, 60).
				if (ClientRealmState.TryPanCamera(ClientGridCell.Position + new Vector3(-7,0,60), 2,0, OnCameraPanComplete))
					{
					ClientRealmState.IssueEnemyTowerInspectedOrder(this);
					Common.EnemyTowerInspected = true;
					}
				}

			if (m_clientSprites != null)
                m_clientSprites.Update();
			base.FrameStepUpdate();
			}

		public override void DestroySelf()
			{
			// If the cast fails, the guardTower icon removal is skipped.
			var clientRealmState = RealmState as ClientRealmState;
			if (clientRealmState != null)
				{
				clientRealmState.UIManager.TryRemoveGridCellIcon(ClientGridCell, "guardTower");
				}
			
			if (m_regionNameplateIcon != null)
				ClientRealmState.UIManager.TryRemoveGridCellIcon(m_regionNameplateIcon);

            if (m_clientSprites != null)
                m_clientSprites.Destroy();

			base.DestroySelf();
			}

        private void OnCameraPanComplete()
            {
            ClientRealmState.ForceChangeSelection(new CellSelection(ClientGridCell, ClientRealmState));

            // Ice is checked first, so a cell that is both frozen and flooded shows only the
            // frozen message.
            if (ClientGridCell.IsIce)
                {
                ClientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Message_Frozen, false, 0, true);
                }
            else if (ClientGridCell.IsFlooded)
                {
                ClientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Message_Flooded, false, 0, true);
                }
            }

		/// <summary>
		/// When using the simple 2-level clouds, we need to adjust the render queue of the tower and its flag.
		/// </summary>
		/// <param name="transform"></param>
		/// <returns></returns>
		bool CreateCompleteEnemyTowerDisplayVisitor(Transform transform)
			{
			if (transform.GetComponent<Renderer>() != null)
				{
				// These get set in the main camera.
				// HACK: if grid display stuff gets more complicated, consider adding a separate camera
				if (Client.PlatformQualitySettings.CloudSlices == 1 && transform.name == "RE_watchtower" || transform.name == "RE_watchtower_flag")
					{
					// Renderers that carry a ParticleSystem get 4012 and the others get 4011, so
					// particles draw after the tower.
					int renderQueue = 4011 + (transform.GetComponent<ParticleSystem>() != null ? 1 : 0);
					transform.GetComponent<Renderer>().material.renderQueue = renderQueue;
					}
				}
			return true;
			}
		}
	}
