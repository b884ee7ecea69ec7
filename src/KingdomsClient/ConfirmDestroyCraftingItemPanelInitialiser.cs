/*
 * Confirmation initialiser that also carries a crafting item. It passes itself to
 * AdvanceConfirmationPanel.Setup, so the panel reads text, callbacks and the item from one object.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class ConfirmDestroyCraftingItemPanelInitialiser : AdvanceConfirmationPanelInitialiser
    {
        public CraftingItem CraftingItem
        {
            get;
            private set;
        }

        public ConfirmDestroyCraftingItemPanelInitialiser(string title, string message, string buttonText, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel, CraftingItem craftingItem)
            : base(title, message, buttonText, onAccept, onCancel)
        {
            // The base constructor has already stored the shared text and callbacks when the item
            // is set.
            this.CraftingItem = craftingItem;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as AdvanceConfirmationPanel).Setup(this);
            return true;
        }
    }
}
