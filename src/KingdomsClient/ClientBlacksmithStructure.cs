/*
 * Keeps a blacksmith cell's "CraftingReminder" icon in step with its crafting state on each frame
 * step, after the base vendor update. It reads the cell's crafting item from the realm's crafting
 * manager, and at most one branch acts per frame: it removes the icon, shows it, or leaves it
 * alone.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientBlacksmithStructure : ClientTownVendorStructure
    {
        public CraftingItemType CraftingItemType;
        public int ItemIndex;
        public int LastQualityBarFlashed = -10;

        public ClientBlacksmithStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();

            // A missing crafting manager is treated like a cell with no crafting item, which falls
            // through to removing any leftover reminder icon.
            CraftingItem craftingItem = ClientRealmState.ClientCraftingManager != null ? ClientRealmState.ClientCraftingManager.GetCraftingItem(GridCell) : null;
            if (craftingItem != null)
            {
                if (ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting(GridCell) && craftingItem.CurrentStageIndex > 0 && ClientRealmState.UIManager.CellHasActionIcon(ClientGridCell, "CraftingReminder"))
                {
                    ClientRealmState.UIManager.TryRemoveGridCellIcon(ClientGridCell, "CraftingReminder");
                }
                else if (ClientRealmState.CellHasActionIcon(ClientGridCell, "CraftingReminder") && !GridCell.Structure.CanProduce)
                {
                    ClientRealmState.UIManager.TryRemoveGridCellIcon(ClientGridCell, "CraftingReminder");
                }
                else if (!ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting(GridCell) && craftingItem.CurrentStageIndex > 0 && craftingItem.CurrentStageIndex < 5 && GridCell.Structure.CanProduce && !ClientRealmState.CellHasActionIcon(ClientGridCell, "CraftingReminder"))
                {
                    ClientRealmState.UIManager.ShowGridCellIcon(ClientGridCell, (Vector3.up * 32f), "CraftingReminder", IconType.CraftingReminder, Color.white, Vector3.one, false, 0f, false, true);
                }
            }
            else if (ClientRealmState.UIManager.CellHasActionIcon(ClientGridCell, "CraftingReminder"))
            {
                ClientRealmState.UIManager.TryRemoveGridCellIcon(ClientGridCell, "CraftingReminder");
            }
        }
    }
}
