/*
 * Confirmation initialiser that carries a unit type and rank. The whole initialiser is passed to
 * AdvanceConfirmationPanel.Setup.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class ConfirmDisbandUnitPanelInitialiser : AdvanceConfirmationPanelInitialiser
    {
        public UnitType UnitType
        {
            get;
            private set;
        }
        public int UnitRank
        {
            get;
            private set;
        }

        /// <summary>
        /// In this constructor the unit data comes before the callbacks, while the crafting-item
        /// variant takes its item last, so check the argument order when calling it.
        /// </summary>
        public ConfirmDisbandUnitPanelInitialiser(string title, string message, string buttonText, UnitType unitType, int unitRank, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel)
            : base(title, message, buttonText, onAccept, onCancel)
        {
            UnitType = unitType;
            UnitRank = unitRank;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as AdvanceConfirmationPanel).Setup(this);
            return true;
        }
    }
}
