using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCropStructure : ClientStructure
    {
        const int CropDecayVisualLevelsCount = 10;
        GameObject m_goScarecrow;

        public ClientCropStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
            // Decay is bucketed into 10 levels; a decay of 0.37 gives level 3, and only a full 1.0
            // reaches level 10.
            DisplayDecayLevel = (int)(GridCell.DecayNormal * CropDecayVisualLevelsCount);
        }

        public int DisplayDecayLevel { get; set; }

        public override void CreateDisplay()
        {
            base.CreateDisplay();

            // Any earlier scarecrow is destroyed first, because every CreateDisplay rerolls it and
            // would otherwise leave duplicates.
            Object.Destroy(m_goScarecrow);
            // For example, a setting of 25 gives a 25% chance, since the roll is in 0..99.
            if (UnityEngine.Random.Range(0, 100) < ClientRealm.ClientCreaturesMiscSettings.ScarecrowPercentage)
            {
                List<GameObject> ScarecrowGOs = ClientRealm.ClientCreaturesMiscSettings.Scarecrow;

                // The Scarecrow has a random position range from -10f Or 10f Rangem after that the position
                // gets calculated with its current position (constant position + random range)
                Vector3 scarecrowPosition = ClientGridCell.Position + new Vector3(UnityEngine.Random.Range(-10f, 10f), 0f, UnityEngine.Random.Range(-10f, 10f));

                int randomScarecrowIndex = UnityEngine.Random.Range(0, ScarecrowGOs.Count);

                // instantiate the random Scarecrow with the arraypossition
                m_goScarecrow = GameObject.Instantiate(ScarecrowGOs[randomScarecrowIndex]);

                // The scarecrow is not parented to the cell, so DestroySelf must remove it
                // explicitly.
                m_goScarecrow.transform.position = scarecrowPosition;
                // Setting the random rotation, just rotating on the Y axis
                m_goScarecrow.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);
            }
        }

        public override void DestroySelf()
        {
            base.DestroySelf();

            Object.Destroy(m_goScarecrow);
        }

        protected override void UpdateProgressDisplay()
        {
            base.UpdateProgressDisplay();

            int newDisplayDecayLevel = (int)(GridCell.DecayNormal * CropDecayVisualLevelsCount);
            if (newDisplayDecayLevel != DisplayDecayLevel)
            {
                // Batches are dirtied only when the bucket changes, not on every change in decay.
                ClientGridCell.RenderingSection.SetBatchesDirty(GridCell);
                DisplayDecayLevel = newDisplayDecayLevel;
            }
        }
    }
}
