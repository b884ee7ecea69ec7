/*
 * Shows the legal documents the client must accept, with a tab button per document type and a
 * scrollable text body. The text is not one long label. The constructor builds a fixed pool of row
 * labels that fits the grid, and OnBarChanged copies a window of the document's lines into them
 * according to the scroll bar. Setup fetches the documents once, lays out the tab buttons and
 * selects the starting type, and SelectType reloads and splits the text. PanelFrameStepUpdate
 * turns wheel and drag input into scroll bar values and refreshes row layout for the first frames
 * after Setup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class TermsOfServicePanel: GamePanel
    {
        public enum TermsOfServiceSelectionType
        {
            TermsOfService = 0,
            EndUserLicenseAgreement = 1,
            PrivacyPolicy = 2,
            Unknown = 3,
            Count = 3
        }

        private TermsOfServiceSelectionType m_selection = TermsOfServiceSelectionType.TermsOfService;
        private readonly UILabel m_headerTitle;
        private readonly Transform m_textGrid;
        private readonly UIGridExtended m_buttonsGrid;
        private readonly UILabel m_textContentLabel;
        private readonly Dictionary<TermsOfServiceSelectionType, Transform> m_buttons;
        private readonly Transform m_exitButton;
        private string m_contentString;

        /// <summary>
        /// One pooled text row: its transform and the label it writes to.
        /// </summary>
        private class ContentItem
        {
            public Transform Transform;
            public UILabel Label;
        };

        private readonly List<ContentItem> m_contentList;
        private readonly HashSet<int> m_contentIDsSet;

        /// <summary>
        /// Frames since Setup; the layout refresh runs while this is below 10.
        /// </summary>
        private int m_frames;
        private readonly UIScrollBar m_scrollBar;
        /// <summary>
        /// Current document split into display lines; OnBarChanged shows a window of these.
        /// </summary>
        private string[] m_lines;
        private Vector3 m_mouseDragInitialPosition;
        private bool m_draggingText;
        /// <summary>
        /// Scroll value at the moment a drag began; drag movement is applied relative to it.
        /// </summary>
        private float m_clickedBarValue;
        /// <summary>
        /// Set in Show; decides both the back button's sprite and what it does.
        /// </summary>
        private bool m_realmInvoked;
        private readonly TnCClient m_tncClient;
        /// <summary>
        /// Fetched documents, reused across Setup calls until the list is empty.
        /// </summary>
        private List<LegalDocument> m_tosDocumentsToAccept;

        public TermsOfServicePanel(PanelManager panelManager): base(panelManager, GamePanelType.TermsOfServicePanel)
        {
            m_buttons = new Dictionary<TermsOfServiceSelectionType, Transform>();
            m_contentList = new List<ContentItem>();
            m_contentIDsSet = new HashSet<int>();
            m_tncClient = TnCClient.Create();
            
            m_headerTitle = TransformHelpers.FindIncludingInactive(Transform, "HeaderTitle").GetComponent<UILabel>();
            m_textGrid = TransformHelpers.FindIncludingInactive(Transform, "Grid");
            m_textContentLabel = TransformHelpers.FindIncludingInactive(Transform, "0Content").GetComponent<UILabel>();
            m_buttonsGrid = TransformHelpers.FindIncludingInactive(Transform, "TopButtons").GetComponent<UIGridExtended>();
            if (Client.IsSmallScreen)
            {
                m_buttonsGrid.transform.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalTOSHeadersScale;
            }
            m_scrollBar = TransformHelpers.FindIncludingInactive(Transform, "Bar").GetComponent<UIScrollBar>();
            m_scrollBar.barSize = 0.2f;
            EventDelegate.Add(m_scrollBar.onChange, OnBarChanged);
            m_exitButton = TransformHelpers.FindIncludingInactive(Transform, "Back");
            NGUITools.SetActive(m_exitButton.gameObject, m_exitButton.gameObject);
            m_exitButton.GetComponent<UIButtonClick>().OnClicked = OnBackOrExitClicked;

            // Leaves only the title and content templates in the grid; other children are
            // collected first and destroyed afterwards so the child list is not altered while
            // being walked.
            var destroyList = new List<Transform>();
            for(var i = 0; i < m_textGrid.transform.childCount; ++i)
            {
                var t = m_textGrid.transform.GetChild(i);
                if (t.name != "0Title" && t.name != "0Content")
                {
                    destroyList.Add(t);
                }
            }
            foreach(var t in destroyList)
            {
                NGUITools.Destroy(t.gameObject);
            }

            m_contentList.Clear();
            // Builds as many rows as fit, by integer division of grid height by font size.
            // Example: a height of 400 with size 20 gives 20 rows, named 01Content to 20Content.
            // Each clone starts a drag when pressed.
            for (var i = 0; i <m_textGrid.GetComponent<UIWidget>().height / m_textContentLabel.fontSize; ++i)
            {
                var newContentTransform = NGUITools.AddChild(m_textGrid.gameObject, m_textContentLabel.gameObject).transform;
                newContentTransform.GetComponent<UIButtonCustomOnPress>().Setup(OnContentPress);
                NGUITools.SetActive(newContentTransform.gameObject, true);
                newContentTransform.name = (i + 1).ToString("D2") + "Content";
                var newContentItem = new ContentItem {Transform = newContentTransform, Label = newContentTransform.GetComponent<UILabel>()};
                newContentItem.Label.text = string.Empty;
                newContentItem.Label.UpdateAnchors();
                m_contentList.Add(newContentItem);
                m_contentIDsSet.Add(newContentItem.Transform.GetInstanceID());
            }

            // The template itself is hidden; only the clones display text.
            NGUITools.SetActive(m_textContentLabel.gameObject, false);
        }

        public override bool UserMustClose => true;

        public override void Show(bool fade = false)
        {
            base.Show(fade);
            // A non-null game panel manager is treated as the panel being opened from within the
            // realm.
            m_realmInvoked = GamePanelManager != null;
            m_exitButton.GetComponent<UISprite>().spriteName = m_realmInvoked ? "RE_menu_button_back" : "RE_panel_cancel_button";
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            ++m_frames;
            // For the first 10 frames after Setup the grid is toggled off and on and row colliders
            // refreshed, repeating the layout work Setup does.
            if (m_frames < 10)
            {
                NGUITools.SetActive(m_textGrid.gameObject, false);
                NGUITools.SetActive(m_textGrid.gameObject, true);
                UpdateColliders();
            }

            if (Input.GetMouseButtonUp(0))
            {
                m_draggingText = false;
            }

            // One line's share of the bar. Each wheel step moves by that share whatever the scroll
            // strength, and rolling up lowers the value. Example: 200 lines gives 0.005 per step.
            var offset = 1.0f / Mathf.Max(1, m_lines.Length);
            var axisPosition = Input.GetAxis("Mouse ScrollWheel");
            m_scrollBar.value -= (axisPosition > 0f ? 1 : axisPosition < 0f ? -1 : 0) * offset;

            if (m_draggingText)
            {
                // Drag distance is turned into lines via the template label's printed height, then
                // into bar units. Example: height 20, 200 lines, mouse moved up 60 pixels: delta.y
                // is -60, giving -3 lines, so the value rises by 0.015 from where the drag began,
                // clamped to 0 to 1.
                var delta = m_mouseDragInitialPosition - Input.mousePosition;
                m_scrollBar.value = Mathf.Clamp(m_clickedBarValue - (delta.y / m_textContentLabel.printedSize.y) * offset, 0.0f, 1.0f);
            }
            // Rows are refreshed every frame, whatever changed the bar.
            OnBarChanged();

            m_buttonsGrid.Reposition();

            base.PanelFrameStepUpdate(deltaTime);
        }

        public void Setup(List<TermsOfServiceSelectionType> showingElements, int preselected)
        {
            // Documents are fetched only when none are held yet.
            if (m_tosDocumentsToAccept == null || m_tosDocumentsToAccept.Count == 0)
            {
                m_tosDocumentsToAccept = m_tncClient.GetLatestTnCForClient();
            }
            
            var firstType = TermsOfServiceSelectionType.TermsOfService;
            var count = 0;
            m_buttons.Clear();

            var totalString = string.Empty;
            foreach(var type in showingElements)
            {
                // Tab buttons are named 0Button, 1Button and so on, one per requested type in list
                // order. Each type may appear only once, since Dictionary.Add throws on a repeated
                // key.
                var button = TransformHelpers.FindIncludingInactive(Transform, count.ToString() + "Button");
                NGUITools.SetActive(button.gameObject, true);
                var title = GetTitle(type, LanguageManager);
                button.GetComponent<UILabel>().text = "[u]"+ title + "[/u]";
                totalString += "   " + title + "  ";
                button.GetComponent<UIButtonClick>().OnClicked = GetCallback(type);
                m_buttons.Add(type, button);
                // A preselected index outside the list leaves TermsOfService as the starting type.
                if(count == preselected)
                {
                    firstType = type;
                }
                ++count;
            }

            // The grid width is the printed width of all titles with their padding, measured with
            // the first button's label.
            var visualLength = TransformHelpers.FindIncludingInactive(Transform, "0Button").GetComponent<UILabel>().CalculatePrintedSize(totalString);
            m_buttonsGrid.GetComponent<UIWidget>().width = (int)visualLength.x;

            // Unused slots up to 4Button are hidden, so at most five tabs can show.
            for (var i = count; i < 5; ++i)
            {
                var button = TransformHelpers.FindIncludingInactive(Transform, i.ToString() + "Button");
                NGUITools.SetActive(button.gameObject, false);
            }
            m_buttonsGrid.Reposition();
            SelectType(firstType);
            OnBarChanged();
            UpdateColliders();

            NGUITools.SetActive(m_textGrid.gameObject, false);
            NGUITools.SetActive(m_textGrid.gameObject, true);

            // Restarts the 10-frame layout refresh in PanelFrameStepUpdate.
            m_frames = 0;
        }

        /// <summary>
        /// A press on any row starts a drag from the current mouse position and bar value; mouse-up
        /// in PanelFrameStepUpdate ends it.
        /// </summary>
        private void OnContentPress(bool pressed)
        {
            m_mouseDragInitialPosition = Input.mousePosition;
            m_draggingText = true;
            m_clickedBarValue = m_scrollBar.value;
        }

        private void OnBarChanged()
        {
            if (m_lines != null && m_contentList.Count > 0)
            {
                var offset = 0;
                var value = m_scrollBar.value * (m_lines.Length - m_contentList.Count);
                if (value > 0.0f)
                {
                    offset = (int)value;
                }
                var count = 0;
                foreach(var content in m_contentList)
                {
                    NGUITools.SetActive(content.Transform.gameObject, true);
                    content.Label.text = (offset + count < m_lines.Length) ? m_lines[offset + count] : string.Empty;
                    ++count;
                }
            }
        }

        private void UpdateColliders()
        {
            foreach(var content in m_contentList)
            {
                content.Label.autoResizeBoxCollider = true;
                content.Label.ResizeCollider();
                content.Label.MarkAsChanged();
                content.Label.UpdateAnchors();
                content.Label.Update();
            }
            m_textGrid.GetComponent<UIGridExtended>().Reposition();
        }

        private void SelectType(TermsOfServiceSelectionType selectionType)
        {
            m_selection = selectionType;
            m_headerTitle.text = GetTitle(m_selection, LanguageManager);
            // Switching type always returns to the top.
            m_scrollBar.value = 0.0f;
            m_contentString = GetContent(selectionType);
            // Lines are split using the template label, so they wrap to the width a row displays.
            m_lines = m_textContentLabel.SplitToLines(m_contentString);
            OnBarChanged();

            foreach(var button in m_buttons)
            {
                // The selected tab turns white and the others blue; hover uses the same colour, so
                // mouse-over does not change it.
                var newColor = button.Key == m_selection ? Color.white : new Color(0, 0.5f, 1, 1.0f);
                button.Value.GetComponent<UIWidget>().color = newColor;
                button.Value.GetComponent<UIButton>().defaultColor = newColor;
                button.Value.GetComponent<UIButton>().hover = newColor;
                button.Value.GetComponent<UIButton>().isEnabled = true;
            }
        }

        public static string GetTitle(TermsOfServiceSelectionType selectionType, LanguageManager languageManager)
        {
            // Types without a case, such as Unknown, are looked up with LocalizedStringID.None.
            var stringID = LocalizedStringID.None;
            switch (selectionType)
            {
                case TermsOfServiceSelectionType.TermsOfService:
                    stringID = LocalizedStringID.Registration_Title_TermsOfService;
                    break;
                case TermsOfServiceSelectionType.EndUserLicenseAgreement:
                    stringID = LocalizedStringID.Options_Action_EULA;
                    break;
                case TermsOfServiceSelectionType.PrivacyPolicy:
                    stringID = LocalizedStringID.Options_EULA_PrivacyPolicy;
                    break;
            }

            return languageManager.GetLocalizedString(stringID);
        }

        private string GetContent(TermsOfServiceSelectionType selectionType)
        {
            // Makes sure the realm UI setup exists before documents are read.
            if (ClientRealm.RealmUISettings == null)
            {
                ClientRealm.CreateSetup();
            }

            foreach (var tncDocument in m_tosDocumentsToAccept)
            {
                // The first document of the matching type is returned; null when none matches.
                if (tncDocument.Type == selectionType)
                {
                    return tncDocument.Content;
                }
            }

            return null;
        }

        private UIButtonClick.Clicked GetCallback(TermsOfServiceSelectionType type)
        {
            switch(type)
            {
                case TermsOfServiceSelectionType.TermsOfService:
                    return OnTermsOfServiceClicked;
                case TermsOfServiceSelectionType.EndUserLicenseAgreement:
                    return OnEULAClicked;
                case TermsOfServiceSelectionType.PrivacyPolicy:
                    return OnPrivacyClicked;
            }
            // Types without a handler get a null callback.
            return null;
        }

        private void OnTermsOfServiceClicked(GameObject button)
        {
            // Clicking the current tab again does nothing, which keeps the scroll position.
            if(m_selection != TermsOfServiceSelectionType.TermsOfService)
            {
                SelectType(TermsOfServiceSelectionType.TermsOfService);
            }
        }

        private void OnEULAClicked(GameObject button)
        {
            if(m_selection != TermsOfServiceSelectionType.EndUserLicenseAgreement)
            {
                SelectType(TermsOfServiceSelectionType.EndUserLicenseAgreement);
            }
        }

        private void OnPrivacyClicked(GameObject button)
        {
            if(m_selection != TermsOfServiceSelectionType.PrivacyPolicy)
            {
                SelectType(TermsOfServiceSelectionType.PrivacyPolicy);
            }
        }

        private void OnBackOrExitClicked(GameObject button)
        {
            // Outside the realm the panel just closes; inside it the previous panel is shown
            // again.
            if (!m_realmInvoked)
            {
                m_panelManager.HideCurrentPanel();
            }
            else
            {
                GamePanelManager.ShowPreviousPanel();
            }
        }
    }
}
