/*
 * Abstract base for a named button action whose text is either a localized string ID or a literal
 * string, depending on which constructor built it. Subclasses use CanPerform to report whether the
 * action is available and TryPerform to carry it out.
 */
using UnityEngine;

namespace KingdomsClient
{
    public abstract class ButtonAction
    {
        protected ButtonAction(string buttonName, LocalizedStringID buttonTextID)
        {
            ButtonName = buttonName;
            ButtonTextID = buttonTextID;
        }

        /// <summary>
        /// The first constructor leaves ButtonTextString null, and this one leaves ButtonTextID at
        /// its default value.
        /// </summary>
        protected ButtonAction(string buttonName, string nonlocalizedButtonText)
        {
            ButtonName = buttonName;
            ButtonTextString = nonlocalizedButtonText;
        }

        public string ButtonTextString { get; private set; }

        public string ButtonName { get; private set; }

        public LocalizedStringID ButtonTextID { get; private set; }

        public string AdditionalInfo { get; set; }

        public virtual GridCellType CellType { get { return GridCellType.None; } }

        public abstract bool CanPerform(ClientRealmState realmState);
        public abstract bool TryPerform(SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState);
    }
}
