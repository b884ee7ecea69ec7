/*
 * Outpost leaderboard that fills itself in once outpost data arrives. Show requests the current or
 * previous outpost through UpdateVikingOutpost. Each frame, PanelFrameStepUpdate shows a spinning
 * waiting icon until VikingOutpostDetails is non-null, then calls Setup, which builds up to ten
 * rows from a hidden template. New rows mark the grid dirty so it is repositioned on the next
 * frame, and a one-second scroll-in slides the rows into place one after another. Hide destroys
 * the rows so the next Show rebuilds them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KingdomsClient
{
    public class OutpostLeaderboardPanel : GamePanel
    {
        /// <summary>
        /// At most 10 rows. At 0.1 s per row, the 1 s scroll-in covers exactly 10 rows.
        /// </summary>
        private const int MaxListItems = 10;
        private const float ScrollInTime = 1f;
        private const float TimePerItem = 0.1f;

        /// <summary>
        /// Set when rows are added, and cleared once the grid has been repositioned in
        /// PanelFrameStepUpdate.
        /// </summary>
        private bool m_playerListDirty;
        /// <summary>
        /// Seconds left in the scroll-in. It counts down from ScrollInTime to 0, after which rows
        /// stay still.
        /// </summary>
        private float m_scrollInTime;

        private readonly UIButton m_backOrExitButton;
        private readonly UIGridExtended m_playerList;
        private readonly List<GameObject> m_playerListItems = new List<GameObject>();
        private readonly GameObject m_playerListItemTemplate;
        private readonly Transform m_waitingIcon;
        private readonly UIOutpostShipmentDisplay m_shipmentDisplay;

        private readonly GameObject m_mainSection;
        private readonly GameObject m_updatingSection;

        public OutpostLeaderboardPanel(PanelManager panelManager) : base(panelManager, GamePanelType.OutpostLeaderboardPanel)
        {
            SetTitle(LocalizedStringID.Outpost_Title_Leaderboard);

            InitialiseLabel("Shipment/Title", LocalizedStringID.Outpost_Header_ShipmentRequirement);
            InitialiseLabel("ShipmentsMade/Title", LocalizedStringID.Outpost_Header_ShipmentsMade);

            InitialiseLabel("Header1", LocalizedStringID.Outpost_Header_Position);
            InitialiseLabel("Header2", LocalizedStringID.Outpost_Header_LordName);
            InitialiseLabel("Header3", LocalizedStringID.Outpost_Header_Shipments);

            m_updatingSection = TransformHelpers.FindIncludingInactive(Transform, "UpdatingSection").gameObject;
            m_waitingIcon = TransformHelpers.FindIncludingInactive(m_updatingSection.transform, "WaitingIcon");

            m_mainSection = TransformHelpers.FindIncludingInactive(Transform, "MainSection").gameObject;
            m_playerList = TransformHelpers.FindIncludingInactive(m_mainSection.transform, "Grid").GetComponent<UIGridExtended>();
            m_playerListItemTemplate = TransformHelpers.FindIncludingInactive(m_playerList.transform, "Item").gameObject;
            // The template row stays hidden; visible rows are copies of it.
            NGUITools.SetActive(m_playerListItemTemplate.gameObject, false);

            m_backOrExitButton = InitialiseButton("Exit", OnBackOrExitClicked);

            m_shipmentDisplay = new UIOutpostShipmentDisplay(TransformHelpers.FindIncludingInactive(Transform, "Shipment/Resources"));
        }

        /// <summary>
        /// Chooses previous outpost results over the current outpost, so it must be set before
        /// Show.
        /// </summary>
        public bool ShowPreviousOutpost { get; set; }
        /// <summary>
        /// Decides the exit button's sprite and whether closing reopens the VikingOutpostsPanel.
        /// </summary>
        public bool FromVikingOutpostsPanel { get; set; }

        public override void Show(bool fade = false)
        {
            base.Show(fade);

            // Passes -1 for the previous outpost and 0 for the current one.
            ClientRealmState.UpdateVikingOutpost(ShowPreviousOutpost ? -1 : 0);
        }

        public override void Hide(bool fade = false)
        {
            base.Hide(fade);

            m_shipmentDisplay.Destroy();

            foreach (var i in m_playerListItems)
                Object.Destroy(i);
            m_playerListItems.Clear();
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // Setup runs on the first frame that has details but no rows. It runs again on each
            // later frame for as long as it leaves the list empty.
            var updated = ClientRealmState.VikingOutpostDetails != null;

            m_mainSection.SetActive(updated);
            m_updatingSection.SetActive(!updated);

            if (!updated)
            {
                // The icon makes one full turn every 4 s of real time. At 5 s, 5 % 4 / 4 = 0.25,
                // which gives 90 degrees.
                m_waitingIcon.localRotation = Quaternion.Euler(new Vector3(0, 0, Time.realtimeSinceStartup % 4f / 4f * 360f));
            }
            else if (m_playerListItems.Count <= 0)
            {
                Setup();
            }

            if (m_playerListDirty)
            {
                m_playerList.Reposition();
                m_playerListDirty = false;
            }

            UpdateListItems(deltaTime);
        }

        private void UpdateListItems(float deltaTime)
        {
            if (m_playerListItems.Count <= 0) return;

            if (m_scrollInTime > 0f)
            {
                m_scrollInTime = Mathf.Max(0f, m_scrollInTime - deltaTime);
                // Rows with an index below listItemsMoved are already in place at x = 0. For
                // example, with 0.55 s left, (int)5.5 = 5, so 10 - 5 = 5 rows are done.
                var listItemsMoved = Mathf.Min(m_playerListItems.Count, MaxListItems - (int)(m_scrollInTime / TimePerItem));

                int i;
                for (i = 0; i < listItemsMoved; ++i)
                {
                    var listPos = m_playerListItems[i].transform.localPosition;
                    listPos.x = 0;
                    m_playerListItems[i].transform.localPosition = listPos;
                }

                if (i < m_playerListItems.Count)
                {
                    var itemWidth = m_playerListItems[i].GetComponent<UIWidget>().width;
                    var listPos = m_playerListItems[i].transform.localPosition;
                    // The entering row moves from its full width towards 0 as its 0.1 s slot runs
                    // out. With 0.55 s left, about 0.05 / 0.1 = 0.5, and sin(pi/4)^4 = 0.25, so it
                    // sits at a quarter of its width.
                    listPos.x = itemWidth * Mathf.Pow(Mathf.Sin(Mathf.PI / 2 * ((m_scrollInTime % TimePerItem) / TimePerItem)), 4);
                    m_playerListItems[i++].transform.localPosition = listPos;
                }

                // Rows still waiting stay one full width to the right of their place.
                for (; i < m_playerListItems.Count; ++i)
                {
                    var listPos = m_playerListItems[i].transform.localPosition;
                    listPos.x = m_playerListItems[i].GetComponent<UIWidget>().width;
                    m_playerListItems[i].transform.localPosition = listPos;
                }
            }
        }

        private void Setup()
        {
            // details is null when VikingOutpostDetails, or its previous results, are missing. In
            // that case only the button sprite and scroll timer are set.
            var details = ShowPreviousOutpost 
                ? ClientRealmState.VikingOutpostDetails?.PreviousOutpostResults
                : ClientRealmState.VikingOutpostDetails;

            if (details != null)
            {
                m_shipmentDisplay.Populate(details.ShipmentDesc);

                var playerList = details.PlayersDetails;

                if (!ShowPreviousOutpost)
                {
                    // Update the current player and re-sort the list
                    foreach (var playerDetails in playerList)
                    {
                        // The local player's entry takes the current ShipmentsMade and the list is
                        // re-sorted in descending order. For example, counts 9, 5, 3, with the
                        // player at 3 and 7 shipments made, become 9, 7, 5. This alters the list
                        // held in details, and if no name matches, the received order is kept.
                        if (playerDetails.Name == ClientRealmState.AvatarSettings.Name)
                        {
                            playerDetails.ActionCount = details.ShipmentsMade;
                            playerList.Sort((a, b) => b.ActionCount.CompareTo(a.ActionCount));
                            break;
                        }
                    }
                }

                // Only the first ten players get rows, and each position label is index + 1.
                var createCount = Mathf.Min(MaxListItems, playerList.Count);
                for (var i = 0; i < createCount; ++i)
                {
                    var newItem = CreatePlayerListItem();
                    InitialisePlayerListItem(newItem, i, playerList[i]);
                }

                // The player's own shipment count is hidden when showing previous results.
                TransformHelpers.FindIncludingInactive(Transform, "ShipmentsMade").gameObject.SetActive(!ShowPreviousOutpost);
                InitialiseLabel("ShipmentsMade/Amount", details.ShipmentsMade.ToString());
            }

            m_backOrExitButton.GetComponent<UISprite>().spriteName = FromVikingOutpostsPanel ? "RE_menu_button_back" : "RE_panel_cancel_button";

            m_scrollInTime = ScrollInTime;
        }

        private GameObject CreatePlayerListItem()
        {
            var newItem = NGUITools.AddChild(m_playerList.gameObject, m_playerListItemTemplate);
            m_playerListItems.Add(newItem);
            m_playerListDirty = true;
            return newItem;
        }

        private void InitialisePlayerListItem(GameObject item, int itemIndex, VikingOutpostPlayerDetails details)
        {
            TransformHelpers.FindIncludingInactive(item.transform, "Pos").GetComponent<UILabel>().text = (itemIndex + 1).ToString();
            TransformHelpers.FindIncludingInactive(item.transform, "Name").GetComponent<UILabel>().text = details.Name;
            TransformHelpers.FindIncludingInactive(item.transform, "BundleCount").GetComponent<UILabel>().text = details.ActionCount.ToString();
            NGUITools.SetActive(item, true);
        }

        /// <summary>
        /// Closes the leaderboard, then reopens VikingOutpostsPanel when it was opened from there.
        /// </summary>
        private void OnBackOrExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();

            if (FromVikingOutpostsPanel)
            {
                GamePanelManager.TryShowPanel(GamePanelType.VikingOutpostsPanel);
            }
        }
    }
}
