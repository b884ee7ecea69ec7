/*
 * Gives the client side of a hunting prey. It reads its settings from the server stream and shows
 * one track icon for each tracking attempt while the prey is undiscovered. Destroy removes those
 * icons again. Hunt value limits come from the PreyDetails record that matches the prey type.
 */
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientHuntingPrey : SharedHuntingPrey
    {
        private readonly int m_huntingSeconds;
        private readonly PreyDetails m_bearPreyDetails;
        private readonly PreyDetails m_boarPreyDetails;
        private readonly PreyDetails m_wolfPreyDetails;
        private readonly List<GridCellIcon> m_trackIcons = new List<GridCellIcon>();
        
        public ClientHuntingPrey (ClientRealmState realmState)
            : base (realmState)
        {}
        
        /// <summary>
        /// The stream holds three skipped words, then the hunting seconds and one more skipped
        /// word. After that come bear, boar and wolf details in that order, then a count followed
        /// by that many search distances.
        /// </summary>
        public ClientHuntingPrey (TextReader reader, ClientRealmState realmState)
            : base (reader, realmState)
        {
            ParsingHelpers.ReadWord (reader);
            ParsingHelpers.ReadWord (reader);
            ParsingHelpers.ReadWord (reader);
            m_huntingSeconds = int.Parse (ParsingHelpers.ReadWord (reader));
            ParsingHelpers.ReadWord (reader);
            m_bearPreyDetails = new PreyDetails (reader);
            m_boarPreyDetails = new PreyDetails (reader);
            m_wolfPreyDetails = new PreyDetails (reader);
            int count = int.Parse (ParsingHelpers.ReadWord (reader));
            m_buildingTierSearchDistances = new int[count];
            for (int i = 0; i < count; i++)
            {
                m_buildingTierSearchDistances[i] = int.Parse (ParsingHelpers.ReadWord (reader));
            }
            
            if (!IsDiscovered) { CreateIcons (); }
        }
        
        public override int MinHuntingValue { get { return PreyDetails.MinHuntValue; } }
        public override int MaxHuntingValue { get { return PreyDetails.MaxHuntValue; } }
        public override int HuntingSeconds { get { return m_huntingSeconds; } }

        /// <summary>
        /// Removes the icons through the UI manager and empties the list, so a second call does
        /// nothing.
        /// </summary>
        public void Destroy ()
        {
            foreach (GridCellIcon icon in m_trackIcons)
            {
                ClientRealmState.UIManager.TryRemoveGridCellIcon (icon.Cell, icon.ID);
            }
            m_trackIcons.Clear ();
        }
        
        /// <summary>
        /// Any type other than bears or boars uses the wolf details.
        /// </summary>
        private PreyDetails PreyDetails { get { return PreyType == HuntingPreyType.Bears ? m_bearPreyDetails : (PreyType == HuntingPreyType.Boars ? m_boarPreyDetails : m_wolfPreyDetails); } }
        private ClientRealmState ClientRealmState { get { return (ClientRealmState)RealmState; } }
        
        private void CreateIcons ()
        {
            int count = 0;
            foreach (KeyValuePair<GridCell, int> pair in m_trackingAttempts)
            {
                GridCell cell = pair.Key;
                int attempts = pair.Value;
                
                // A non-negative attempt count picks Tracking0 offset by that count, so 2 gives
                // Tracking0 + 2. A negative count shows the out-of-range icon.
                IconType iconType = attempts >= 0 ? IconType.Tracking0 + attempts : IconType.TrackingOutOfRange;
                // The running count gives each icon its own ID: TrackFail0, TrackFail1, and so on.
                GridCellIcon icon = ClientRealmState.UIManager.ShowGridCellIcon ((ClientGridCell)cell, Vector3.zero, "TrackFail" + count++, iconType, Color.white, Vector3.one, false, 0.0f, false, true);
                m_trackIcons.Add (icon);
            }
        }
    }
}
