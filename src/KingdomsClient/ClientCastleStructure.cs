/*
 * Drives the castle's per-frame visuals: floating worker-count changes, the fade of a curse
 * particle effect, and which gatehouse piece is shown. FrameStepUpdate compares the town castle's
 * worker and skilled-worker pools with the values cached on the previous frame, shows the
 * difference, then refreshes the caches. CreateDisplay re-applies the gatehouse choice and adds or
 * removes the "Cursed" child effect. On first use it seeds the worker caches, so no spurious
 * change appears.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCastleStructure : ClientStructure
    {
        int m_lastGatehouseHeight = -1;
        int m_lastWorkerCount = -1;
        int m_lastSkilledWorkerCount = -1;

        public ClientCastleStructure(KingdomsRealm.RealmState realmState, KingdomsRealm.GridCell cell)
            : base(realmState, cell)
        {
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();

            // Returning here skips updating the cached counts, so changes made while the camera
            // runs instructions are shown as one combined change afterwards.
            if (ClientRealmState.CameraInstructor.IsProcessingInstructions)
            {
                return;
            }

            int workerCount = AvailableWorkers - m_lastWorkerCount;
            int skilledWorkerCount = AvailableSkilledWorkers - m_lastSkilledWorkerCount;

            // A drop in workers is hidden unless the cell is being cursed, so negative numbers
            // appear only for curse losses.
            if (workerCount < 0 && !GridCell.IsBeingCursed)
            {
                workerCount = 0;
            }
            if (skilledWorkerCount < 0 && !GridCell.IsBeingCursed)
            {
                skilledWorkerCount = 0;
            }

            if (workerCount != 0)
            {
                // Negative changes use slot 1 and positive ones slot 0. A skilled change moves one
                // slot further when a worker change is also shown; for example, +2 workers and -1
                // skilled use slots 0 and 2.
                int displayPosition = workerCount < 0 ? 1 : 0;

                ClientRealmState.ShowWorkerAdjustment(ClientGridCell, false, workerCount, displayPosition);
            }

            if (skilledWorkerCount != 0)
            {
                int displayPosition = skilledWorkerCount < 0 ? 1 : 0;
                if (workerCount != 0)
                {
                    displayPosition += 1;
                }

                ClientRealmState.ShowWorkerAdjustment(ClientGridCell, true, skilledWorkerCount, displayPosition);
            }

            m_lastWorkerCount = AvailableWorkers;
            m_lastSkilledWorkerCount = AvailableSkilledWorkers;

            if (Model != null)
            {
                KingdomsRealm.CellAction cellAction = GridCell.MostRecentCurseAction;

                Transform cursedManifestationObject = TransformHelpers.FindIncludingInactive(Model.transform, "Cursed");
                if (cursedManifestationObject != null)
                {
                    // Alpha follows the curse action's remaining time capped at one, so 0.5 left
                    // gives 127, and it falls to 0 once there is no curse action.
                    byte alpha = (byte)(255f * (cellAction != null ? Mathf.Min(1f, cellAction.TimeRemaining) : 0f));
                    ParticleSystem s = cursedManifestationObject.GetComponent<ParticleSystem>();
                    if (s != null)
                    {
                        // Each live particle is read, given the new alpha and written back,
                        // keeping its other colour channels.
                        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[s.particleCount];
                        s.GetParticles(particles);
                        for (int i = 0; i < particles.Length; i++)
                        {
                            Color32 modifiedColor = particles[i].color;
                            modifiedColor.a = alpha;
                            particles[i].color = modifiedColor;
                        }
                        s.SetParticles(particles, particles.Length);
                    }
                }
            }
        }

        public override void OnPostRealmDeserialize()
        {
            SetGatehouseDisplay();
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();

            // Setting the cached height to -1 makes SetGatehouseDisplay toggle the gate pieces on
            // the new model, even if the height matches the old one.
            m_lastGatehouseHeight = -1;
            SetGatehouseDisplay();

            ShowCursedEffect();

            // Constructor can be called once during startup before deserialization of unexpected resources, don't attempt to set and check them on the first call
            if (m_lastWorkerCount < 0)
            {
                m_lastWorkerCount = AvailableWorkers;
                m_lastSkilledWorkerCount = AvailableSkilledWorkers;
            }
        }

        int AvailableWorkers { get { return TownCastle.WorkerPool; } }
        int AvailableSkilledWorkers { get { return TownCastle.SkilledWorkerPool; } }

        void SetGatehouseDisplay()
        {
            KingdomsRealm.GridCell northCell = ClientGridCell.Neighbours[HexDirection.NE];
            // The high gate is used when the NE neighbour stands above this cell; otherwise the
            // mid gate is used.
            int gatehouseHeight = northCell != null && northCell.Level > ClientGridCell.Level ? 1 : 0;
            if (gatehouseHeight != m_lastGatehouseHeight)
            {
                (Model.transform.FindChild("RE_keep_gate_high")).gameObject.SetActive(gatehouseHeight == 1);
                (Model.transform.FindChild("RE_keep_gate_mid")).gameObject.SetActive(gatehouseHeight == 0);
                m_lastGatehouseHeight = gatehouseHeight;
            }
        }

        void ShowCursedEffect()
        {
            Transform cursedEffect = TransformHelpers.FindIncludingInactive(Model.transform, "Cursed");
            if (GridCell.IsBeingCursed && cursedEffect == null)
            {
                GameObject templateObject = GameObject.Instantiate(ClientRealm.ParticleSettings.PlagueParticleEffect);
                templateObject.name = "Cursed";
                templateObject.transform.parent = Model.transform;
                templateObject.transform.position = ClientGridCell.Position;
            }
            else if (!GridCell.IsBeingCursed && cursedEffect != null)
            {
                GameObject.Destroy(cursedEffect.gameObject);
            }
        }
    }
}
