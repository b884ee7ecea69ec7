/*
 * Client-side base for mobiles on the realm grid. A factory builds the sheep or cattle subtype,
 * states are read from a token-prefixed text stream, and a progress bar over the cell tracks the
 * cell's exclusive action. Both CreateDisplay and FrameStepUpdate refresh the bar, which exists
 * only while the mobile is being processed and is destroyed otherwise or on DestroySelf. Loading
 * states sets Dirty, and CreateDisplay clears it.
 */
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public abstract class ClientMobile : SharedMobile
    {
        protected ClientMobile(RealmState realmState, GridCell gridCell, MobileType type)
            : base(realmState, gridCell, type)
        {
        }

        /// <summary>
        /// Uses an 'as' cast, so this is null if the base realm state is not a ClientRealmState.
        /// </summary>
        public ClientRealmState ClientRealmState
        {
            get { return RealmState as ClientRealmState; }
        }

        public ClientGridCell ClientGridCell
        {
            get { return GridCell as ClientGridCell; }
        }

        public bool Dirty { get; set; }

        /// <summary>
        /// Any type other than Sheep or Cattle yields null, so callers must check the result.
        /// </summary>
        public static ClientMobile Create(ClientGridCell cell, MobileType type, ClientRealmState realmState)
        {
            ClientMobile mobile;

            switch (type)
            {
                case MobileType.Sheep:
                    mobile = new ClientSheepMobile(realmState, cell);
                    break;
                case MobileType.Cattle:
                    mobile = new ClientCattleMobile(realmState, cell);
                    break;
                default:
                    mobile = null;
                    break;
            }

            return mobile;
        }

        /// <summary>
        /// Tears down the progress bar.
        /// </summary>
        public override void DestroySelf()
        {
            RemoveProgressDisplay();
        }

        public virtual void CreateDisplay()
        {
            UpdateProgressDisplay();

            // Cleared after the display is built; InitialiseStates sets it again when states
            // finish loading.
            Dirty = false;
        }

        public virtual void FrameStepUpdate(float deltaRealtime)
        {
            UpdateProgressDisplay();
        }

        public abstract bool MovingBetweenCells
        {
            get;
        }

        public abstract Vector3 Position
        {
            get;
        }

        public abstract bool Contains(Vector3 groundPosition);

        public void UpdateProgressBarPosition()
        {
            if (m_progressDisplay != null)
            {
                Vector3 ngui = ClientGridCell.NGUIPosition(UIAnchor.Side.Center);
                // Depth is forced to zero before the anchor position is handed to the bar.
                ngui.z = 0.0f;
                m_progressDisplay.Position = ngui;
            }
        }

        protected override void InitialiseStates(RealmState realmState, GridCell cell, TextReader reader)
        {
            // Reads one token per pass until StatesEnd; an unrecognised token stops reading
            // without marking the mobile dirty.
            while (true)
            {
                ClientHexGridSerializationToken token = ParsingHelpers.ReadTokenChar<ClientHexGridSerializationToken>(reader);

                switch (token)
                {
                    case ClientHexGridSerializationToken.Common:
                        // Common state already exists and is filled in place.
                        m_commonState.Initialise(realmState, reader, null);
                        break;
                    case ClientHexGridSerializationToken.Grazer:
                        // A fresh GrazerState replaces any earlier one each time this token
                        // appears.
                        m_grazerState = new GrazerState();
                        m_grazerState.Initialise(realmState, reader, null);
                        break;
                    case ClientHexGridSerializationToken.StatesEnd:
                        Dirty = true;
                        return;
                    default:
                        return;
                }
            }
        }

        private void UpdateProgressDisplay()
        {
            if (IsBeingProcessed)
            {
                CellAction cellAction = RealmState.GetExclusiveCellAction(GridCell, CellActionType.None);
                SetProgressDisplay(cellAction);
            }
            else
            {
                RemoveProgressDisplay();
            }
        }

        private void RemoveProgressDisplay()
        {
            if (m_progressDisplay != null)
            {
                m_progressDisplay.Destroy();
                m_progressDisplay = null;
            }
        }

        private void SetProgressDisplay(CellAction cellAction)
        {
            float progress = cellAction.Progress;
            float timeRemaining = cellAction.TimeRemaining;

            ClientRealmUISetup uISet = ClientRealm.RealmUISettings;

            if (m_progressDisplay == null)
            {
                // The bar is created lazily and reused across updates, so its label keeps the
                // action type seen at creation.
                m_progressDisplay = new GridCellProgressBar("Mobile Progress for " + cellAction.CellActionType);
            }

            m_progressDisplay.PixelWidth = uISet.UIConstructionProgressBarWidth;
            // Keeps at least 4 pixels visible: with a width of 100, progress below 0.04 is shown
            // as 0.04.
            m_progressDisplay.Value = Mathf.Max(4.0f / uISet.UIConstructionProgressBarWidth, progress);

            Color colour = uISet.UIConstructionProgressBarColourInfinite;
            // Converts seconds to hours; for example, 5400 s gives 1.5, which selects the
            // up-to-8-hours colour, and anything over 24 keeps the infinite colour.
            float time = timeRemaining / 3600f;

            if (time <= 1f)
                colour = uISet.UIConstructionProgressBarColourUpto1Hour;
            else if (time <= 8f)
                colour = uISet.UIConstructionProgressBarColourUpto8Hours;
            else if (time <= 24f)
                colour = uISet.UIConstructionProgressBarColourUpto1Day;

            m_progressDisplay.Colour = colour;

            // Repositioned on every refresh so the bar follows the cell's current screen anchor.
            UpdateProgressBarPosition();
        }

        /// <summary>
        /// Null whenever no progress bar is shown.
        /// </summary>
        private GridCellProgressBar m_progressDisplay;
    }
}
