/*
 * Runs a friends screen that swaps between two views in the same place: a waiting view, shown
 * until friend data is available, and a main view with up to five friend rows, a detail pane and
 * action buttons. Show and the FriendsChangedEvent both run Refresh, which requests data when
 * there is none and picks the view. Each frame the panel passes its update on to the current view.
 * Friend actions become calls on ClientRealmState, and add-friend results queued by
 * SetupForFriendResponse are shown one per frame while no popup is open. The main view draws
 * crests and portraits into dynamic textures and releases them when the panel closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Owns the section objects, the name-entry popup, the confirm/cancel popup and the queue of
    /// pending add-friend results; sections reach back through FriendsPanel for shared state,
    /// popups and button setup.
    /// </summary>
    public class FriendsSetupPanel : GamePanel
    {
        /// <summary>
        /// Base for the views the panel swaps between; the panel calls Show, Hide, Update and
        /// OnFriendsPanelClosed on each one.
        /// </summary>
        private abstract class FriendsPanelSection
        {
            public abstract void Show();

            public abstract void Hide();

            protected FriendsPanelSection(FriendsSetupPanel friendsPanel, string sectionName)
            {
                FriendsPanel = friendsPanel;
                // The child is searched including inactive objects, so the section is found
                // whether or not it is active at construction.
                m_transform = TransformHelpers.FindIncludingInactive(friendsPanel.Transform, sectionName);
            }

            /// <summary>
            /// The default does nothing; MainSection overrides it to release its textures.
            /// </summary>
            public virtual void OnFriendsPanelClosed()
            {
            }

            public Transform Transform
            {
                get { return m_transform; }
            }

            public FriendsSetupPanel FriendsPanel
            {
                get;
                private set;
            }

            public LanguageManager LanguageManager
            {
                get { return FriendsPanel.LanguageManager; }
            }

            /// <summary>
            /// Called every frame, but only for the current section, from PanelFrameStepUpdate.
            /// </summary>
            public virtual void Update()
            {
            }

            protected readonly Transform m_transform;
        }

        /// <summary>
        /// Waiting view that spins an icon until friend details become available, then switches the
        /// panel to the main view.
        /// </summary>
        private class UpdatingSection : FriendsPanelSection
        {
            public UpdatingSection(FriendsSetupPanel friendsPanel) : base(friendsPanel, "UpdatingSection")
            {
                m_waitingIcon = TransformHelpers.FindIncludingInactive(Transform, "WaitingIcon");
            }

            public override void Show()
            {
                NGUITools.SetActive(m_transform.gameObject, true);
            }

            public override void Hide()
            {
                NGUITools.SetActive(m_transform.gameObject, false);
            }

            public override void Update()
            {
                // Real time is used so the spin ignores Time.timeScale; one full turn takes 4
                // seconds, e.g. at 5 s the remainder is 1, giving 360 - 90 = 270 degrees.
                m_waitingIcon.transform.localRotation = new Quaternion { eulerAngles = new Vector3(0, 0, 360 - (Time.realtimeSinceStartup % 4)/4 * 360) };

                // Polled every frame; ShowSection hides this view and shows the main one, which
                // reads the new details.
                if (FriendsPanel.ClientRealmState.FriendsDetailsAvailable)
                {
                    FriendsPanel.ShowSection(FriendsSectionType.Main);
                }
            }

            private readonly Transform m_waitingIcon;
        }

        /// <summary>
        /// Main view: a five-row friend list sorted by name, a detail pane for the selected friend,
        /// and action buttons whose states follow the selection.
        /// </summary>
        private class MainSection : FriendsPanelSection
        {
            public MainSection(FriendsSetupPanel friendsPanel) : base(friendsPanel, "MainSection")
            {
                m_itemCrestTextures = new List<DynamicTexture>();

                m_itemGrid = TransformHelpers.FindIncludingInactive(Transform, "Grid").GetComponent<UIGridExtended>();
                m_buttonGrid = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "LeftSection"), "Buttons").GetComponent<UIGridExtended>();

                m_textureManager = friendsPanel.m_clientRealm.DynamicTextureManager;

                // Rows display alphabetically by their Name label, so on-screen order differs from
                // friend index order; for that reason each row carries its friend index as its
                // object name.
                m_itemGrid.CustomSort = SortItems;
                m_itemGrid.sorted = true;

                // The textures the first crest and portrait slots hold at construction are kept as
                // placeholders for friends without crest or portrait data.
                EmptyCrestTexture = TransformHelpers.FindIncludingInactive(Transform, "CrestImage1").GetComponent<UITexture>().mainTexture;
                EmptyPortraitTexture = TransformHelpers.FindIncludingInactive(Transform, "PortraitImage1").GetComponent<UITexture>().mainTexture;
                
                var itemTemplate = TransformHelpers.FindIncludingInactive(Transform, "Item").gameObject;
                // Four copies of the row template are added under the grid; the next loop then
                // addresses grid children 0 to 4.
                for (var i = 0; i < 4; ++i)
                {
                    NGUITools.AddChild(m_itemGrid.gameObject, itemTemplate);
                }
                // Each row is named with its index into the Friends array, which OnListItemClicked
                // and Show parse back into an index; rows start inactive until InitialiseListItems
                // fills them.
                for (var i = 0; i < 5; ++i)
                {
                    var item = m_itemGrid.transform.GetChild(i).gameObject;
                    item.name = i.ToString();
                    item.GetComponent<UIButtonClick>().OnClicked = OnListItemClicked;
                    NGUITools.SetActive(item, false);
                }

                // Enabled and disabled click handlers are wired separately, and the disabled ones
                // show a message explaining why the action is unavailable.
                m_addButton = friendsPanel.InitialiseButton("AddButton", OnAddButtonClicked, OnAddButtonClickedDisabled, LocalizedStringID.Friends_Action_AddFriend);
                m_acceptButton = friendsPanel.InitialiseButton("AcceptButton", OnAcceptButtonClicked, null, LocalizedStringID.FriendRequest_Action_Accept);
                m_removeDeclineButton = friendsPanel.InitialiseButton("RemoveButton", OnRemoveDeclineButtonClicked, OnRemoveDeclineButtonClickedDisabled, LocalizedStringID.Friends_Action_RemoveFriend);
                m_blockButton = friendsPanel.InitialiseButton("BlockButton", OnBlockButtonClicked, null, LocalizedStringID.FriendRequest_Action_Block);
                m_duelButton = friendsPanel.InitialiseButton("DuelButton", OnDuelButtonClicked, OnDuelButtonClickedDisabled, LocalizedStringID.Friends_Action_ProposeDuel);
                // The lock icon sits inside the duel button and is toggled by UpdateFriendButtons.
                m_duelLockSprite = friendsPanel.GetSprite("Lock", m_duelButton.transform);
            }

            /// <summary>
            /// Deactivates this view directly and releases the detail display and all row crests.
            /// </summary>
            public override void OnFriendsPanelClosed()
            {
                m_transform.gameObject.SetActive(false);

                CleanUpTextures();
            }

            public override void Show()
            {
                NGUITools.SetActive(m_transform.gameObject, true);

                // Takes a fresh snapshot of the friend data each time the view is shown; the
                // selection, row and button logic all read this snapshot.
                m_friendsDetails = FriendsPanel.ClientRealmState.FriendsDetails;
                InitialiseListItems();
                // Selects whichever row sorts first by name, or nothing when the grid has no
                // ordered rows; e.g. friends Zed (index 0) and Amy (index 1) sort to row "1"
                // first, so ShowFriendDetails(1) runs.
                ShowFriendDetails(m_itemGrid.OrderedItems.Count > 0 ? Int32.Parse(m_itemGrid.OrderedItems[0].name) : NoSelection);
            }

            public override void Hide()
            {
                // Closing both popups also restores the tabs and panel frame that an open popup
                // hides.
                FriendsPanel.ShowModalPopup(false);
                FriendsPanel.ShowNameEntryPopup(false);

                NGUITools.SetActive(m_transform.gameObject, false);
            }

            public override void Update ()
            {
                // Pending results wait while a popup is open, so their messages do not appear
                // under it.
                if (!FriendsPanel.IsShowingPopup)
                {
                    ShowPendingFriendRequestResults();
                }

                // Null until ShowFriendDetails first runs, and again after CleanUpTextures.
                if (m_friendDisplay != null)
                {
                    m_friendDisplay.FrameStepUpdate();
                }
            }

            /// <summary>
            /// Handles at most one queued result per call and then removes it, so a backlog drains
            /// one name per frame.
            /// </summary>
            private void ShowPendingFriendRequestResults()
            {
                var friendRequestResults = FriendsPanel.m_friendRequestResults;
                if (friendRequestResults.Count > 0)
                {
                    var messageString = String.Empty;
                    // Dictionary enumeration order is not defined, so which pending name is
                    // handled first is not fixed.
                    var playerName = friendRequestResults.Keys.First();
                    var status = friendRequestResults[playerName];
                    switch (status)
                    {
                        case AddFriendStatus.FailedItsYou:
                            messageString = LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_FriendSelf);
                            break;
                        case AddFriendStatus.FailedDifferentWorld:
                            messageString = LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_WrongCluster);
                            break;
                        case AddFriendStatus.FailedNotFound:
                            messageString = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_NotFound), playerName);
                            break;
                        case AddFriendStatus.FailedInFriendsList:
                            messageString = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_AlreadyFriend), playerName);
                            break;
                        case AddFriendStatus.FailedFriendMaxedOut:
                            messageString = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_MaxFriends), playerName);
                            break;
                        case AddFriendStatus.FailedYouMaxedOut:
                            messageString = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_YouMaxFriends), playerName);
                            break;
                        case AddFriendStatus.FailedBlocked:
                            messageString = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_Blocked), playerName);
                            break;
                        case AddFriendStatus.FailedDeclined:
                            messageString = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Message_Declined), playerName);
                            break;
                    }

                    // Success statuses and the failures for maxed-out, blocked or declined friends
                    // ask for an updated friends list; other statuses only show a message.
                    switch (status)
                    {
                        case AddFriendStatus.FailedFriendMaxedOut:
                        case AddFriendStatus.FailedBlocked:
                        case AddFriendStatus.FailedDeclined:
                            FriendsPanel.ClientRealmState.IssueUpdateFriendsOrder();
                            break;
                        case AddFriendStatus.SuccessPending:
                        case AddFriendStatus.SuccessCompleted:
                            FriendsPanel.ClientRealmState.IssueUpdateFriendsOrder();
                            break;
                    }                        

                    // Statuses not handled in the first switch leave the message empty, so nothing
                    // is shown for them.
                    if (!String.IsNullOrEmpty(messageString))
                    {
                        FriendsPanel.ClientRealmState.ShowMessage(messageString, false);
                    }
                    
                    friendRequestResults.Remove(playerName);
                }
            }

            /// <summary>
            /// Uses string.CompareTo on the row labels, a culture-sensitive comparison; equal names
            /// compare as 0.
            /// </summary>
            private static int SortItems(Transform listItem1, Transform listItem2)
            {
                var friendName1 = TransformHelpers.FindIncludingInactive(listItem1, "Name").GetComponent<UILabel>().text;
                var friendName2 = TransformHelpers.FindIncludingInactive(listItem2, "Name").GetComponent<UILabel>().text;
                return friendName1.CompareTo(friendName2);
            }

            private void OnListItemClicked(GameObject button)
            {
                ShowFriendDetails(Int32.Parse(button.name));
            }

            /// <summary>
            /// Asks ClientRealmState to explain why a duel is unavailable for the current
            /// selection, which may be null.
            /// </summary>
            private void OnDuelButtonClickedDisabled(GameObject button)
            {
                FriendsPanel.ClientRealmState.ShowFriendlyDuelRequestProblemMessage(m_selectedFriend);
            }

            private void OnDuelButtonClicked(GameObject button)
            {
                // Reads m_selectedFriend without a null check; the button is enabled only when
                // GetFriendlyDuelRequestProblem returns None for the selection.
                FriendsPanel.ClientRealmState.StartMatchmaking(m_selectedFriend.ID);
            }

            private void OnAddButtonClicked(GameObject button)
            {
                FriendsPanel.ShowNameEntryPopup(true);
            }

            private void OnAddButtonClickedDisabled(GameObject button)
            {
                // The add button is disabled only when five friends are listed, so this message
                // reports that the list is full.
                FriendsPanel.ClientRealmState.ShowMessage(LocalizedStringID.Friends_Message_YouMaxFriends, false, 0f, true);
            }

            private void OnAcceptButtonClicked(GameObject button)
            {
                // Accept is visible only when the selected entry is an incoming request
                // (RequestSource), as set in UpdateFriendButtons.
                FriendsPanel.ClientRealmState.IssueConfirmFriendOrder(m_selectedFriend.ID, AddFriendStatus.SuccessCompleted);
            }

            private void OnRemoveDeclineButtonClickedDisabled(GameObject button)
            {
                // The button is disabled when nothing is selected, which is the case when the list
                // is empty.
                FriendsPanel.ClientRealmState.ShowMessage(LocalizedStringID.FriendsList_NoFriends, false, 0f, true);
            }

            /// <summary>
            /// One button serves two actions: an incoming request is declined at once, while any
            /// other entry asks for confirmation through the modal popup, whose answer reaches
            /// RemoveFriendResult.
            /// </summary>
            private void OnRemoveDeclineButtonClicked(GameObject button)
            {
                if (m_selectedFriend != null)
                {
                    if (m_selectedFriend.Status == FriendStatus.RequestSource)
                    {
                        FriendsPanel.ClientRealmState.IssueConfirmFriendOrder(m_selectedFriend.ID, AddFriendStatus.FailedDeclined);
                    }
                    else
                    {
                        var titleText = LanguageManager.GetLocalizedString(LocalizedStringID.RemoveFriend_Title);
                        var confirmText = LanguageManager.GetLocalizedString(LocalizedStringID.Friends_Action_Remove);
                        var messageText = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.RemoveFriend_Confirm), m_selectedFriend.Name);
                        FriendsPanel.ShowModalPopup(true, titleText, confirmText, messageText, RemoveFriendResult);
                    }
                }
            }

            /// <summary>
            /// Blocking always asks for confirmation first; BlockFriendResult sends the block as a
            /// FailedBlocked confirmation order.
            /// </summary>
            private void OnBlockButtonClicked(GameObject button)
            {
                if (m_selectedFriend != null)
                {
                    var titleText = LanguageManager.GetLocalizedString(LocalizedStringID.BlockFriend_Title);
                    var confirmText = LanguageManager.GetLocalizedString(LocalizedStringID.FriendRequest_Action_Block);
                    var messageText = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.BlockFriend_Confirm), m_selectedFriend.Name);
                    FriendsPanel.ShowModalPopup(true, titleText, confirmText, messageText, BlockFriendResult);
                }
            }

            /// <summary>
            /// The selection is checked again because it is read when the popup is answered, not
            /// when it opened; Cancel only closes the popup.
            /// </summary>
            private void RemoveFriendResult(ModalResponse response)
            {
                if (response == ModalResponse.Accept)
                {
                    if (m_selectedFriend != null)
                    {
                        FriendsPanel.ClientRealmState.IssueRemoveFriendOrder(m_selectedFriend.ID);
                    }
                }

                FriendsPanel.ShowModalPopup(false);
            }

            /// <summary>
            /// Same pattern as RemoveFriendResult: only Accept with a selection sends the order,
            /// and the popup closes on either answer.
            /// </summary>
            private void BlockFriendResult(ModalResponse response)
            {
                if (response == ModalResponse.Accept)
                {
                    if (m_selectedFriend != null)
                    {
                        FriendsPanel.ClientRealmState.IssueConfirmFriendOrder(m_selectedFriend.ID, AddFriendStatus.FailedBlocked);
                    }
                }

                FriendsPanel.ShowModalPopup(false);
            }

            /// <summary>
            /// Turns a friend index into the selected entry, rebuilds the rows when the selection
            /// changes, highlights the chosen row and rebuilds the detail pane and buttons.
            /// </summary>
            private void ShowFriendDetails(int friendIndex)
            {
                var friendDetails = m_friendsDetails.Friends;
                var oldSelection = m_selectedFriend;
                // NoSelection or an index past the end gives null, e.g. index 3 with two friends
                // listed.
                m_selectedFriend = friendIndex != NoSelection && friendDetails.Length > friendIndex ? friendDetails[friendIndex] : null;

                // Rows are rebuilt because the offline status colour depends on whether the row is
                // selected.
                if (m_selectedFriend != oldSelection)
                {
                    InitialiseListItems();
                }

                // Find and highlight the selected friend in the list.
                if (m_selectedFriend != null)
                {
                    // The highlight compares each child's position with the friend index, relying
                    // on child i being the row for friend i.
                    for (var i = 0; i < m_itemGrid.transform.childCount; ++i)
                    {
                        var item = m_itemGrid.transform.GetChild(i);
                        var background = TransformHelpers.FindIncludingInactive(item, "Background");
                        background.GetComponent<UIWidget>().color = friendIndex == i ? ClientRealm.RealmUISettings.MastersListItemSelected : ClientRealm.RealmUISettings.MastersListItemUnfulfilled;
                    }
                }

                // Each call builds a new display, which draws into the other of its two shared
                // texture slots.
                m_friendDisplay = new FriendDisplay(this, m_selectedFriend, FriendsPanel.m_clientRealm.DynamicTextureManager);

                UpdateFriendButtons();
            }

            /// <summary>
            /// Sets every button state from the current selection and the number of friends in the
            /// snapshot.
            /// </summary>
            private void UpdateFriendButtons()
            {
                var requestSource = m_selectedFriend != null && m_selectedFriend.Status == FriendStatus.RequestSource;
                
                // Five matches the number of list rows.
                m_addButton.isEnabled = m_friendsDetails.Friends.Length < 5;
                
                m_acceptButton.gameObject.SetActive(requestSource);

                var problem = FriendsPanel.ClientRealmState.GetFriendlyDuelRequestProblem(m_selectedFriend);
                // The lock shows only for the honour requirement; any other problem just disables
                // the button.
                NGUITools.SetActive(m_duelLockSprite.gameObject, problem == LocalizedStringID.Unlock_Requirement_Honour);
                m_duelButton.isEnabled = problem == LocalizedStringID.None;

                // The same button reads Decline for an incoming request and Remove otherwise.
                var removeStringID = requestSource ? LocalizedStringID.Friends_Action_Decline : LocalizedStringID.Friends_Action_RemoveFriend;
                m_removeDeclineButton.isEnabled = m_selectedFriend != null;
                TransformHelpers.FindIncludingInactive(m_removeDeclineButton.transform, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(removeStringID);
                m_blockButton.gameObject.SetActive(requestSource);
                // Repositioning closes the gaps left when accept and block are hidden.
                m_buttonGrid.Reposition();
            }

            /// <summary>
            /// Releases the detail display first, then every row crest and the textures made for
            /// the rows.
            /// </summary>
            private void CleanUpTextures()
            {
                if (m_friendDisplay != null)
                {
                    m_friendDisplay.Destroy();
                    m_friendDisplay = null;
                }
                
                // Clean up the non-selected textures.
                for (var i = 0; i < m_itemGrid.transform.childCount; ++i)
                {
                    var item = m_itemGrid.transform.GetChild(i);
                    var crestImage = TransformHelpers.FindIncludingInactive(item, "Crest");
                    crestImage.GetComponent<UITexture>().mainTexture = null;
                    // Rows are deactivated here and reactivated by InitialiseListItems on the next
                    // Show.
                    item.gameObject.SetActive(false);
                }

                // Destroys every texture InitialiseListItems created since the last cleanup, then
                // empties the list so nothing is destroyed twice.
                foreach(var crestTexture in m_itemCrestTextures)
                {
                    crestTexture.Destroy();
                }

                m_itemCrestTextures.Clear();
            }

            /// <summary>
            /// Fills rows 0 to 4 from the snapshot in friend order; rows past the friend count are
            /// deactivated.
            /// </summary>
            private void InitialiseListItems()
            {
                for (var i = 0; i < 5; ++i)
                {
                    var listItem = m_itemGrid.transform.GetChild(i).gameObject;
                    var enabled = i < m_friendsDetails.Friends.Length;
                    NGUITools.SetActive(listItem, enabled);
                    
                    if (enabled)
                    {
                        var friend = m_friendsDetails.Friends[i];
                        
                        var name = TransformHelpers.FindIncludingInactive(listItem.transform, "Name").GetComponent<UILabel>();
                        name.text = friend.Name;
                        
                        Color statusColor;
                        var status = TransformHelpers.FindIncludingInactive(listItem.transform, "Status").GetComponent<UILabel>();
                        // The colour comes back through the out parameter and is applied to both
                        // the name and status labels below.
                        status.text = GetFriendStatusText(friend.Status, m_selectedFriend == friend, out statusColor);

                        var crestImage = TransformHelpers.FindIncludingInactive(listItem.transform, "Crest").GetComponent<UITexture>();
                        // Without crest data the placeholder is used, and the texture is written
                        // only when it differs.
                        if (friend.CrestAttributes == null)
                        {
                            if (crestImage.mainTexture != EmptyCrestTexture)
                            {
                                crestImage.mainTexture = EmptyCrestTexture;
                            }
                        }
                        else
                        {
                            // The delegate draws into this row's Crest texture when the manager
                            // invokes it; friend and listItem are declared inside the loop, so
                            // each delegate keeps its own row. The texture is kept so
                            // CleanUpTextures can destroy it.
                            DynamicTexture bannerTexture = m_textureManager.CreateTexture(delegate { return CreateCrestImage(listItem, friend.CrestAttributes, crestImage); });
                            m_itemCrestTextures.Add(bannerTexture);
                        }

                        name.color = status.color = statusColor;
                    }
                }

                // Repositioning re-sorts the rows, because their names may have changed.
                m_itemGrid.Reposition();
            }

            /// <summary>
            /// Sizes the render texture from the row's Crest widget, draws a banner-style crest
            /// into it, assigns it to uiTexture and returns it to the texture manager.
            /// </summary>
            private RenderTexture CreateCrestImage(GameObject listItem, int[] crestAttributes, UITexture uiTexture)
            {
                var crestImage = TransformHelpers.FindIncludingInactive(listItem.transform, "Crest").GetComponent<UITexture>();
                var renderTexture = CrestGenerator.CreateRenderTexture(crestImage.width, crestImage.height, false);
                CrestGenerator.RenderCrest(CrestPreviewType.Banner, crestAttributes, renderTexture, true);
                uiTexture.mainTexture = renderTexture;

                return renderTexture;
            }

            /// <summary>
            /// Joins the values as two-digit strings, e.g. [3, 12] gives "0312"; values of 100 or
            /// more add a third digit, and empty input gives an empty string.
            /// </summary>
            private string CreateAttributesKey(IEnumerable<int> attributes)
            {
                var result = String.Empty;
                foreach (var i in attributes)
                {
                    result += i.ToString("00");
                }
                return result;
            }

            /// <summary>
            /// Maps a status to its label text and colour; the colour defaults to white, and a
            /// status not listed gets the None string.
            /// </summary>
            private string GetFriendStatusText(FriendStatus status, bool selected, out Color textColor)
            {
                LocalizedStringID localizedStringID = LocalizedStringID.None;
                textColor = Color.white;
                switch (status)
                {
                    case FriendStatus.RequestSource:
                        localizedStringID = LocalizedStringID.FriendsList_FriendRequest;
                        textColor = Color.yellow;
                        break;
                    case FriendStatus.RequestTarget:
                        localizedStringID = LocalizedStringID.FriendsList_Pending;
                        break;
                    case FriendStatus.Offline:
                        localizedStringID = LocalizedStringID.FriendsList_Offline;
                        // Multiplying the Color scales all four channels, so a selected offline
                        // row gets 85% white with 0.85 alpha instead of grey.
                        textColor = selected ? 0.85f * Color.white : Color.gray;
                        break;
                    case FriendStatus.InRealm:
                        localizedStringID = LocalizedStringID.FriendsList_Online;
                        break;
                    case FriendStatus.InBattle:
                        localizedStringID = LocalizedStringID.FriendsList_InBattle;
                        break;
                    case FriendStatus.InOutpost:
                        localizedStringID = LocalizedStringID.FriendsList_InOutpost;
                        break;
                }

                return LanguageManager.GetLocalizedString(localizedStringID);
            }

            /// <summary>
            /// Fills the right-hand pane for one friend, or for no friend, and draws crest and
            /// portrait into pairs of image slots used as a double buffer: new pictures go into one
            /// slot and are raised above the other a frame later.
            /// </summary>
            private class FriendDisplay
            {
                public FriendDisplay(MainSection mainSection, FriendDetails friendDetails, DynamicTextureManager textureManager)
                {
                    m_transform = mainSection.Transform;
                    m_friendDetails = friendDetails;
                    m_textureManager = textureManager;
                    m_mainSection = mainSection;

                    // The two objects for each picture form the buffer pair indexed by
                    // ms_textureBufferIndex.
                    m_crestImages[0] = TransformHelpers.FindIncludingInactive(m_transform, "CrestImage1");
                    m_crestImages[1] = TransformHelpers.FindIncludingInactive(m_transform, "CrestImage2");

                    m_portraitImages[0] = TransformHelpers.FindIncludingInactive(m_transform, "PortraitImage1");
                    m_portraitImages[1] = TransformHelpers.FindIncludingInactive(m_transform, "PortraitImage2");

                    var languageManager = mainSection.LanguageManager;

                    // The left side of the friends panel.
                    var headerText = TransformHelpers.FindIncludingInactive(m_transform, "LeftSection");
                    var headerLabel = TransformHelpers.FindIncludingInactive(headerText, "Title");
                    headerLabel.GetComponent<UILabel>().text = languageManager.GetLocalizedString(LocalizedStringID.Friends_Header_FriendsList);

                    // The right side of the friends panel.
                    var headerImageText = TransformHelpers.FindIncludingInactive(m_transform, "RightSection");
                    var nameLabel = TransformHelpers.FindIncludingInactive(headerImageText, "Name");
                    // A null friend shows the no-friend header in place of a name.
                    nameLabel.GetComponent<UILabel>().text = friendDetails != null ? friendDetails.Name : languageManager.GetLocalizedString(LocalizedStringID.Friends_Header_NoFriend);

                    var honorText = TransformHelpers.FindIncludingInactive(m_transform, "HonorTitle");
                    honorText.GetComponent<UILabel>().text = languageManager.GetLocalizedString(LocalizedStringID.Friends_Header_HonourLevel);
                    var honor = TransformHelpers.FindIncludingInactive(m_transform, "Honor");
                    // Honour is converted to a lord level before display; with no friend, honour
                    // and rank show "-".
                    honor.GetComponent<UILabel>().text = friendDetails != null ? mainSection.FriendsPanel.ClientRealmState.GetLordLevelFromHonor(friendDetails.Honour).ToString() : "-";

                    var duelText = TransformHelpers.FindIncludingInactive(m_transform, "DuelRankTitle");
                    duelText.GetComponent<UILabel>().text = languageManager.GetLocalizedString(LocalizedStringID.Friends_Header_DuelRank);
                    var duelRank = TransformHelpers.FindIncludingInactive(m_transform, "DuelRank");
                    duelRank.GetComponent<UILabel>().text = friendDetails != null ? friendDetails.PvPRank.ToString() : "-";

                    // Must run after the slot lookups above, because the render callbacks read
                    // m_crestImages and m_portraitImages.
                    CreateBufferedTextures();
                }

                /// <summary>
                /// Clears and deactivates both slots, destroys the textures in the shared static
                /// arrays, and finally deactivates the whole main section, since m_transform is the
                /// section's transform.
                /// </summary>
                public void Destroy()
                {
                    // Clean up the non-selected textures.
                    foreach (var portraitImage in m_portraitImages)
                    {
                        portraitImage.GetComponent<UITexture>().mainTexture = null;
                        portraitImage.gameObject.SetActive(false);
                    }
                    
                    foreach (var crestImage in m_crestImages)
                    {
                        crestImage.GetComponent<UITexture>().mainTexture = null;
                        crestImage.gameObject.SetActive(false);
                    }

                    // Clean up the selected textures.
                    for (var i = 0; i < PortraitTextures.Length; ++i)
                    {
                        if (PortraitTextures[i] != null)
                        {
                            PortraitTextures[i].Destroy();
                            PortraitTextures[i] = null;
                        }
                    }
                    for (var i = 0; i < CrestTextures.Length; ++i)
                    {
                        if (CrestTextures[i] != null)
                        {
                            CrestTextures[i].Destroy();
                            CrestTextures[i] = null;
                        }
                    }

                    m_transform.gameObject.SetActive(false);
                }

                /// <summary>
                /// Runs every frame from MainSection.Update; once at least one frame has passed
                /// since CreateBufferedTextures, it raises the newest slot's widgets and resets the
                /// tick so the swap happens once.
                /// </summary>
                public void FrameStepUpdate()
                {
                    if (ms_bufferSwitchTick > 0 && (Time.frameCount - ms_bufferSwitchTick) > 0)
                    {
                        var crestTop = m_crestImages[ms_textureBufferIndex].GetComponent<UIWidget>();
                        var crestBottom = m_crestImages[ms_textureBufferIndex ^ 1].GetComponent<UIWidget>();
                        var topDepth = crestTop.depth;
                        var lowerDepth = crestBottom.depth;
                        // Taking the max and min of the existing pair swaps their order without
                        // using any other depth, e.g. new slot at 4 and old slot at 5 become 5 and
                        // 4.
                        crestTop.depth = Mathf.Max(topDepth, lowerDepth);
                        crestBottom.depth = Mathf.Min(topDepth, lowerDepth);

                        var portraitTop = m_portraitImages[ms_textureBufferIndex].GetComponent<UIWidget>();
                        var portraitBottom = m_portraitImages[ms_textureBufferIndex ^ 1].GetComponent<UIWidget>();
                        topDepth = portraitTop.depth;
                        lowerDepth = portraitBottom.depth;
                        portraitTop.depth = Mathf.Max(topDepth, lowerDepth);
                        portraitBottom.depth = Mathf.Min(topDepth, lowerDepth);

                        ms_bufferSwitchTick = 0;
                    }
                }

                /// <summary>
                /// Flips to the other slot, records the frame for FrameStepUpdate, destroys
                /// whatever texture that slot held, and asks the manager for new crest and portrait
                /// textures.
                /// </summary>
                private void CreateBufferedTextures()
                {
                    // XOR with 1 toggles between 0 and 1; the index is static, so every display
                    // shares it, and a previous display's pictures stay in the other slot until
                    // the swap.
                    ms_textureBufferIndex ^= 1;
                    ms_bufferSwitchTick = Time.frameCount;

                    if (CrestTextures[ms_textureBufferIndex] != null)
                    {
                        CrestTextures[ms_textureBufferIndex].Destroy();
                    }
                    if (PortraitTextures[ms_textureBufferIndex] != null)
                    {
                        PortraitTextures[ms_textureBufferIndex].Destroy();
                    }

                    // The render callbacks read ms_textureBufferIndex when the manager invokes
                    // them.
                    CrestTextures[ms_textureBufferIndex] = m_textureManager.CreateTexture(CreateCrestImage);
                    PortraitTextures[ms_textureBufferIndex] = m_textureManager.CreateTexture(CreatePortraitImage);
                }

                /// <summary>
                /// Activates the current slot's portrait; with portrait data it draws a new render
                /// texture, otherwise it shows the placeholder and returns null, since no render
                /// texture was made.
                /// </summary>
                private RenderTexture CreatePortraitImage()
                {
                    var portraitImage = m_portraitImages[ms_textureBufferIndex].GetComponent<UITexture>();
                    portraitImage.gameObject.SetActive(true);

                    if (m_friendDetails != null)
                    {
                        var portraitAttributes = m_friendDetails.PortraitAttributes;
                        if (portraitAttributes == null)
                        {
                            portraitImage.mainTexture = m_mainSection.EmptyPortraitTexture;
                            return null;
                        }
                        var renderTexture = PortraitGenerator.CreateRenderTexture(portraitImage.width, portraitImage.height, false);
                        portraitImage.mainTexture = renderTexture;
                        PortraitGenerator.RenderPortrait(portraitAttributes, renderTexture);
                        return renderTexture;
                    }

                    portraitImage.mainTexture = m_mainSection.EmptyPortraitTexture;
                    
                    return null;
                }

                /// <summary>
                /// Always draws a round-shield crest into the current slot; with no friend it uses
                /// the attributes of the black crest setup.
                /// </summary>
                private RenderTexture CreateCrestImage()
                {
                    var crestImage = m_crestImages[ms_textureBufferIndex].GetComponent<UITexture>();
                    crestImage.gameObject.SetActive(true);

                    int[] attributes;
                    if (m_friendDetails != null)
                    {
                        attributes = m_friendDetails.CrestAttributes;
                    }
                    else
                    {
                        attributes = CrestConfig.CreateBlackSetup().AttributeValues;
                    }

                    var renderTexture = CrestGenerator.CreateRenderTexture(crestImage.width, crestImage.height, false);
                    crestImage.mainTexture = renderTexture;
                    CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, attributes, renderTexture, true);
                    return renderTexture;
                }

                //
                // m_friendDetails may be null, it represents the "no friend" shield.
                //
                private readonly MainSection m_mainSection;
                /// <summary>
                /// The main section's own transform; Destroy deactivates it.
                /// </summary>
                private readonly Transform m_transform;
                private readonly FriendDetails m_friendDetails;
                private readonly DynamicTextureManager m_textureManager;
                /// <summary>
                /// Crest widgets for buffer slots 0 and 1.
                /// </summary>
                private readonly Transform[] m_crestImages = new Transform[2];
                /// <summary>
                /// Portrait widgets for buffer slots 0 and 1.
                /// </summary>
                private readonly Transform[] m_portraitImages = new Transform[2];

                /// <summary>
                /// Static, so the textures outlive any one display and are replaced slot by slot.
                /// </summary>
                private static readonly DynamicTexture[] PortraitTextures = new DynamicTexture[2];
                private static readonly DynamicTexture[] CrestTextures = new DynamicTexture[2];

                /// <summary>
                /// Slot that holds the newest pictures; it starts at 0, so the first display draws
                /// into slot 1.
                /// </summary>
                private static int ms_textureBufferIndex;
                /// <summary>
                /// Frame of the last buffer switch; 0 means no swap is pending.
                /// </summary>
                private static int ms_bufferSwitchTick;
            }

            /// <summary>
            /// Null when there is no selection.
            /// </summary>
            private FriendDetails m_selectedFriend;
            private FriendDisplay m_friendDisplay;
            /// <summary>
            /// Snapshot taken in Show, read by every row and button method.
            /// </summary>
            private FriendsDetails m_friendsDetails;
            
            private readonly UIGridExtended m_itemGrid;
            private readonly UIGridExtended m_buttonGrid;
            private readonly DynamicTextureManager m_textureManager;
            /// <summary>
            /// Row crest textures made since the last cleanup.
            /// </summary>
            private readonly List<DynamicTexture> m_itemCrestTextures; 
            private readonly UIButton m_addButton;
            private readonly UIButton m_acceptButton;
            private readonly UIButton m_removeDeclineButton;
            private readonly UIButton m_blockButton;
            private readonly UIButton m_duelButton;
            private readonly UISprite m_duelLockSprite;

            /// <summary>
            /// Placeholder taken from the first crest slot at construction.
            /// </summary>
            private Texture EmptyCrestTexture
            {
                get;
                set;
            }

            /// <summary>
            /// Placeholder taken from the first portrait slot at construction.
            /// </summary>
            private Texture EmptyPortraitTexture
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Wires the exit button, builds both sections, finds the popups and fills the name-entry
        /// popup's texts and handlers.
        /// </summary>
        public FriendsSetupPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.FriendsSetupPanel)
        {
            TransformHelpers.FindIncludingInactive(Transform, "Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;
            // The array is indexed by FriendsSectionType values.
            m_sections[(int)FriendsSectionType.Updating] = new UpdatingSection(this);
            m_sections[(int)FriendsSectionType.Main] = new MainSection(this);

            m_nameEntryPopup = TransformHelpers.FindIncludingInactive(Transform, "FriendsNameSetupNode");
            NGUITools.SetActive(m_nameEntryPopup.gameObject, false);

            m_modalPopup = TransformHelpers.FindIncludingInactive(Transform, "ConfirmCancelNode");
            NGUITools.SetActive(m_nameEntryPopup.gameObject, false);

            TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "Message").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.AddFriend_Description);
            var header = TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "Header");
            TransformHelpers.FindIncludingInactive(header, "Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.AddFriend_Title_AddFriend);
            TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "Back").GetComponent<UIButtonClick>().OnClicked = OnNameEntryBackClicked;
            TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "Confirm").GetComponent<UIButtonClick>().OnClicked = OnNameEntryConfirmClicked;
            TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "Confirm").GetComponent<UIButtonClick>().OnClickedDisabled = OnNameEntryConfirmClickedDisabled;
            // Starts with an empty name field.
            TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "NamePlate").GetComponent<UIInput>().value = string.Empty;
            TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "BackgroundMessage").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.AddFriend_EnterName);
        }

        /// <summary>
        /// The guard keeps a second hide of an already hidden panel from closing sections or
        /// unsubscribing again.
        /// </summary>
        public override void Hide(bool fade = false)
        {
            if (m_state != StateType.Hidden)
            {
                base.Hide(fade);

                foreach (var section in m_sections)
                {
                    // Every section, not only the current one, releases its resources.
                    section.OnFriendsPanelClosed();
                }

                // Matches the subscription in Show, so Refresh stops running while the panel is
                // hidden.
                ClientRealmState.FriendsChangedEvent -= Refresh;
            }
        }

        /// <summary>
        /// Refresh runs first so the right view is active before showing; the subscription makes
        /// later friend data changes run Refresh again.
        /// </summary>
        public override void Show(bool fade = false)
        {
            Refresh();
            ClientRealmState.FriendsChangedEvent += Refresh;
            base.Show(fade);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Only the current section gets the frame update.
            m_sections[(int)m_currentSection].Update();

            // Checks the name-entry popup each frame while it is open.
            if (NGUIHelpers.GetActive(m_nameEntryPopup.gameObject))
            {
                var name = TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "NamePlate").GetComponent<UIInput>().label.text;
                // The hint label shows only while the field is empty.
                NGUITools.SetActive(TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "BackgroundMessage").gameObject, name.Length == 0);

                var confirmButton = TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "Confirm");
                // The assignment inside the condition sets whether confirm is enabled, and the
                // Enter keys confirm only when it is: "Al" disables it, "Ali" enables it.
                if (confirmButton.GetComponent<UIButton>().isEnabled = name.Length >= 3)
                {
                    if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
                    {
                        // Passes null as the button, which OnNameEntryConfirmClicked does not
                        // read.
                        OnNameEntryConfirmClicked(null);
                    }
                }
            }
        }

        /// <summary>
        /// Queues one result per player name; a second result for a name already waiting is dropped
        /// until the first is handled.
        /// </summary>
        public void SetupForFriendResponse(string playerName, AddFriendStatus status)
        {
            if (!m_friendRequestResults.ContainsKey(playerName))
            {
                m_friendRequestResults.Add(playerName, status);
            }
        }

        /// <summary>
        /// Closes popups when the panel is hidden or waiting; with no details it requests them and
        /// shows the waiting view, otherwise the main view. Even when the main view is already
        /// current, ShowSection hides and reshows it, closing its popups and rebuilding the list
        /// from a fresh snapshot.
        /// </summary>
        private void Refresh()
        {
            if (!IsVisible || m_currentSection == FriendsSectionType.Updating)
            {
                ShowModalPopup(false);
                ShowNameEntryPopup(false);
            }

            if (ClientRealmState.FriendsDetails == null)
            {
                ClientRealmState.IssueUpdateFriendsOrder();
                ShowSection(FriendsSectionType.Updating);
            }
            else
            {
                ShowSection(FriendsSectionType.Main);
            }
        }

        private bool IsShowingPopup
        {
            // True while either popup is active; MainSection holds back result messages while this
            // is true.
            get { return NGUIHelpers.GetActive(m_modalPopup.gameObject) || NGUIHelpers.GetActive(m_nameEntryPopup.gameObject); }
        }

        /// <summary>
        /// Shows or hides the confirm/cancel popup; when showing, it fills the texts and binds both
        /// buttons to the given callback.
        /// </summary>
        private void ShowModalPopup(bool show, string titleText = null, string confirmText = null, string messageText = null, GamePanelManager.ModalResponseCallback response = null)
        {
            NGUITools.SetActive(m_modalPopup.gameObject, show);

            if(show)
            {
                TransformHelpers.FindIncludingInactive(m_modalPopup, "Title").GetComponent<UILabel>().text = titleText;
                TransformHelpers.FindIncludingInactive(m_modalPopup, "Message").GetComponent<UILabel>().text = messageText;
                
                var backButton = TransformHelpers.FindIncludingInactive(m_modalPopup, "Back").GetComponent<UIButtonClick>();
                // The handlers are replaced each time the popup opens, so the buttons only answer
                // the current request; a null callback makes both buttons do nothing.
                backButton.OnClicked = delegate(GameObject clicked)
                {
                    if (response != null)
                    {
                        response(ModalResponse.Cancel);
                    }
                };

                var confirmButton = TransformHelpers.FindIncludingInactive(m_modalPopup, "Confirm").GetComponent<UIButtonClick>();
                var confirmLabel = TransformHelpers.FindIncludingInactive(confirmButton.transform, "Label").GetComponent<UILabel>();
                confirmButton.OnClicked = delegate(GameObject clicked)
                {
                    if (response != null)
                    {
                        response(ModalResponse.Accept);
                    }
                };
                // With no confirm text, the confirm button is hidden and only Back remains.
                confirmButton.gameObject.SetActive(!String.IsNullOrEmpty(confirmText));
                confirmLabel.text = confirmText;

                var popupGrid = TransformHelpers.FindIncludingInactive(m_modalPopup, "Buttons").GetComponent<UIGridExtended>();
                popupGrid.Reposition();
            }

            // Tabs, panel body and frame background are visible exactly when the popup is not.
            GamePanelManager.ShowRecordsPanelGroupTabs(!show);
            NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, "FriendsSetupPanel").gameObject, !show);
            NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, "FrameBackground").gameObject, !show);
        }

        private void ShowNameEntryPopup(bool show)
        {
            // The field is cleared on open and on close, so no old name remains in it.
            TransformHelpers.FindIncludingInactive(m_nameEntryPopup, "NamePlate").GetComponent<UIInput>().value = String.Empty;
            NGUITools.SetActive(m_nameEntryPopup.gameObject, show);

            // Hides the same surrounding elements as the modal popup does while the name entry is
            // open.
            GamePanelManager.ShowRecordsPanelGroupTabs(!show);
            NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, "FriendsSetupPanel").gameObject, !show);
            NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, "FrameBackground").gameObject, !show);
        }

        private void OnExitClicked(GameObject button)
        {
            // Hides through the panel manager, then lets the current section release its
            // resources.
            GamePanelManager.HideCurrentPanel();

            m_sections[(int) m_currentSection].OnFriendsPanelClosed();
        }

        private void OnNameEntryBackClicked(GameObject button)
        {
            ShowNameEntryPopup(false);
        }

        private void OnNameEntryConfirmClicked(GameObject button)
        {
            // Read before ShowNameEntryPopup clears the field; the input is searched from the
            // panel root.
            var name = TransformHelpers.FindIncludingInactive(Transform, "NamePlate").GetComponent<UIInput>().value;
            ClientRealmState.IssueAddFriendOrder(name);
            ShowNameEntryPopup(false);
        }

        private void OnNameEntryConfirmClickedDisabled(GameObject button)
        {
            // Reached when confirm is disabled, i.e. when fewer than three characters have been
            // entered.
            ClientRealmState.ShowMessage(LocalizedStringID.AddFriend_EnterName);
        }

        private void ShowSection(FriendsSectionType section)
        {
            // The outgoing section is hidden first; on the first call m_currentSection still holds
            // Updating, the enum default, so that view is hidden even though it was never shown.
            m_sections[(int)m_currentSection].Hide();
            m_currentSection = section;
            m_sections[(int)m_currentSection].Show();
            
            var titleID = LocalizedStringID.None;
            switch (section)
            {
                case FriendsSectionType.Updating:
                    titleID = LocalizedStringID.Updating_Realm;
                    break;
                case FriendsSectionType.Main:
                    titleID = LocalizedStringID.Friends_Title;
                    break;
            }

            SetTitle(titleID);
        }

        /// <summary>
        /// Count sizes the section array.
        /// </summary>
        private enum FriendsSectionType
        {
            Updating,
            Main,
            Count,
        }

        /// <summary>
        /// Sentinel index meaning no friend is selected.
        /// </summary>
        private const int NoSelection = -1;

        /// <summary>
        /// Starts as Updating, the first enum value, until ShowSection sets it.
        /// </summary>
        private FriendsSectionType m_currentSection;
        private readonly Transform m_nameEntryPopup;
        private readonly FriendsPanelSection[] m_sections = new FriendsPanelSection[(int)FriendsSectionType.Count];
        private readonly Transform m_modalPopup;
        /// <summary>
        /// Keyed by player name; filled by SetupForFriendResponse and drained by MainSection one
        /// entry per frame.
        /// </summary>
        private readonly Dictionary<string, AddFriendStatus> m_friendRequestResults = new Dictionary<string, AddFriendStatus>();
    }
}
