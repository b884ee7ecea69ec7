/*
 * Shows how much of a resource deposit is left by switching rock layers of the model on or off in
 * proportion to the cell's remaining extractable value.
 */
using System;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
    {
	public class ClientDepositStructure : ClientStructure
		{
        const int RockVisualLevelsCount = 10;

        public ClientDepositStructure(ClientRealmState realmState, ClientGridCell cell) :
            base(realmState, cell)
            {
            }

        public override void CreateDisplay()
            {
            base.CreateDisplay();
            // create content for the renderer
            if (Model != null)
                {
                // The float casts avoid integer division, so 55 of 100 gives 0.55.
                float pct = (float)GridCell.ExtractableResourceValue / (float)GridCell.MaxExtractableResourceValue;
                // The cast truncates: 0.55 times 10 is 5.5, which gives 5.
                int visibleLevelsCount = (int)(pct*(float)RockVisualLevelsCount);

                for (int i = 0; i < RockVisualLevelsCount; ++i)
                    {
                    string substring = (i + 1).ToString("00");
                    for (int childIndex = 0; childIndex < Model.transform.childCount; ++childIndex)
                        {
                        Transform child = Model.transform.GetChild(childIndex);
                        if (child.name.EndsWith(substring))
                            {
                            // Children whose names end in 01 up to visibleLevelsCount+1 stay on,
                            // so a count of 5 shows 01 to 06. Even an empty deposit keeps 01
                            // visible.
                            child.gameObject.SetActive(i <= visibleLevelsCount);
                            break;
                            }
                        }
                    }
                }
            }
        }
    }
