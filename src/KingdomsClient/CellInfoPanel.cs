/*
 * Shows details of the current selection, which is a grid cell or a herd on one. The panel keeps
 * two copies of the same widget tree and shows one of them at a time. A new selection, or a
 * minimize or maximize, makes the hidden copy active; that copy rebuilds off-screen and is moved
 * on-screen two frames later. Each copy rebuilds fully only after Setup, RealmChanged or a layout
 * change. On other frames it only refreshes the progress row. A rebuild chooses one compact info
 * block from a table of cell types, fills the progress row, and in the maximized layout fills up
 * to seven stacked title/text sections in order through a shared counter.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Owns the two buffered copies and decides which one is active. It forwards selection, realm
    /// and highlight calls to the active copy and places the copies on-screen or off-screen. Only
    /// the active copy is stepped each frame, so the inactive copy keeps whatever it last built
    /// until Setup is called on it again.
    /// </summary>
    public class CellInfoPanel : GamePanel
    {
        #region Sub-Classes

        /// <summary>
        /// One full copy of the info panel. Its widgets are found by name under its own transform,
        /// so both copies behave the same. State flows as follows: Setup records the selection and
        /// layout; the next PanelFrameStepUpdate calls UpdateSections, which resets m_sectionsShown
        /// and then fills the name, type-specific and bonus sections in order. Each ShowSection
        /// call writes into the slot at the current count and then raises the count.
        /// </summary>
        private class BufferedCellInfoPanel : GamePanel
        {
            /// <summary>
            /// The kinds of compact info block the minimized view can show, one at a time.
            /// ShowMinimizedInfo casts every value from zero up to Count back to this enum, so the
            /// declaration order is the loop order, and each value must be handled in
            /// ShowMinimizedInfoType.
            /// </summary>
            private enum MinizedInfoType
            {
                TerrainHeight,
                ResourceCapacity,
                CollectionLimit,
                RecruitedUnit,
                SelectedOrder,
                WorkerSlots,
                AvailableWorkersAndBuildings,
                HerdSize,
                VikingOutpostDetails,
                None,
                /// <summary>
                /// Count equals None, so the loop over 0..Count-1 visits every real kind and skips
                /// None. A new kind must be declared before None, or the loop will never reach it.
                /// </summary>
                Count                       = None
            }
            
            private const int SectionEndSpace = 0;
            /// <summary>
            /// Matches the seven title/text pairs the constructor finds, named "010 Title"/"011
            /// Text" up to "070 Title"/"071 Text". HideUnusedSections loops over this many slots.
            /// </summary>
            private const int MaxSections = 7;
            /// <summary>
            /// Number of worker icons, found as Dude1..Dude5 with matching Label and Slider
            /// objects. ShowWorkerSlots fills slots up to this count.
            /// </summary>
            private const int NumWorkerSlots = 5;
            
            /// <summary>
            /// Sprite names for the five kinds of worker slot that ShowWorkerSlots assigns: empty
            /// slot for either kind, empty skilled slot, assigned worker, assigned skilled worker
            /// and soldier.
            /// </summary>
            private const string EitherEmptySpriteName = "RE_thumbnail_skilled_slash_worker_empty";
            private const string SkilledEmptySpriteName = "RE_thumbnail_skilled_worker_empty";
            private const string WorkerSpriteName = "RE_thumbnail_worker";
            private const string SkilledSpriteName = "RE_thumbnail_skilled_worker";
            private const string MilitaryWorkerSpriteName = "RE_thumbnail_soldier";
            
            /// <summary>
            /// Wraps one title/text pair of widgets found under the panel root. The title may have
            /// an optional icon; the text label's parent widget is resized to fit the text whenever
            /// the text changes.
            /// </summary>
            private class Section
            {
                public Section( Transform root, string titleName, string textName )
                {
                    // Both named children and their labels are required; a missing name leads to a
                    // failed lookup here during construction. The title icon is the only optional
                    // part.
                    TitleTransform = root.FindIncludingInactive(titleName);
                    TitleLabel = TitleTransform.FindIncludingInactive("TitleLabel").GetComponent<UILabel>();
                    Transform titleIconTransform = TitleTransform.FindIncludingInactive("TitleIcon");
                    // Null when the title has no "TitleIcon" child. SetTitle checks for this, so
                    // sections without an icon simply ignore the icon argument.
                    TitleIcon = titleIconTransform != null ? titleIconTransform.GetComponent<UISprite>() : null;
                    
                    TextTransform = root.FindIncludingInactive(textName);
                    Text = TextTransform.FindIncludingInactive("TextLabel").GetComponent<UILabel>();
                }

                public UILabel Text { get; private set; }

                private UILabel TitleLabel { get; set; }
                public UISprite TitleIcon { get; private set; }

                public Transform TitleTransform { get; private set; }
                public Transform TextTransform { get; private set; }

                /// <summary>
                /// A titleIcon of None still sets the sprite name and then deactivates the icon
                /// object, so a section reused for a plain title hides the icon it may have shown
                /// for an earlier selection.
                /// </summary>
                public void SetTitle( string titleText, IconType titleIcon = IconType.None )
                {
                    TitleLabel.text = titleText;

                    if ( TitleIcon != null )
                    {
                        TitleIcon.spriteName = IconTypeInfo.GetIconSpriteName( titleIcon );
                        NGUITools.SetActive( TitleIcon.gameObject, titleIcon != IconType.None );
                    }
                }
                
                
                /// <summary>
                /// Sets text and colour together, then matches the height of the text label's
                /// parent widget to the label. After this, the grid reposition that follows each
                /// rebuild sees the new size.
                /// </summary>
                public void SetDescriptionText( string text, Color color )
                {
                    Text.text = text;
                    Text.color = color;
                    
                    // The parent widget height copies the label height as it stands after the text
                    // is set, so section sizes follow the number of text lines rather than a fixed
                    // layout height.
                    Text.parent.transform.GetComponent<UIWidget>().height = Text.height;                    
                }


                public void SetDescriptionTextPivot( UIWidget.Pivot pivot )
                {
                    Text.pivot = pivot;
                }


                public void SetDescriptionTextColor( Color color )
                {
                    Text.color = color;
                }


            }

            /// <summary>
            /// Section for the battle-order entry. It adds a power icon, a rank grid and three star
            /// sprites; the constructor of the outer copy wires these from fixed child names under
            /// the title.
            /// </summary>
            private class PowerSection : Section
            {
                public PowerSection( Transform root, string titleName, string textName ) : base( root, titleName, textName )
                {
                    // Exactly three stars; ShowPowerSection loops over indices 0..2, and the
                    // constructor fills Star0..Star2.
                    Stars = new UISprite[3];
                }

                public UISprite Icon { get; set; }
                public UIGridExtended RankGrid { get; set; }
                public UISprite[] Stars { get; private set; }
            }

            /// <summary>
            /// Widgets of the progress row. When a timer runs, the left and right icons with the
            /// arrow slider between them are shown, and ShowProgress fills them. Without a timer,
            /// only the centre icon and its label are shown.
            /// </summary>
            private class CellProgress
            {
                public CellProgress()
                {
                }

                public Transform LeftTransform { get; set; }
                public Transform RightTransform { get; set; }
                public Transform CenterTransform { get; set; }
                public Transform ArrowTransform { get; set; }
                public UISprite IconLeft { get; set; }
                public UISprite IconFilterLeft { get; set; }
                public UISprite IconRight { get; set; }
                public UISprite IconFilterRight { get; set; }
                public UISprite IconCenter { get; set; }
                public UISprite IconFilterCenter { get; set; }
                public UILabel CenterLabel { get; set; }
                public UILabel TimeRemaining { get; set; }
                public UISlider Slider { get; set; }
                public UISprite SliderSprite { get; set; }
                public UILabel ActionLabel { get; set; }
            }

            /// <summary>
            /// Parallel arrays indexed by worker slot 0..4. The same index selects the icon, its
            /// life label, its slider and the slider foreground, so all four arrays must stay the
            /// same length.
            /// </summary>
            private class Workers
            {
                public Workers()
                {
                    Dudes = new UISprite[NumWorkerSlots];
                    Life = new UILabel[NumWorkerSlots];
                    Slider = new UISlider[NumWorkerSlots];
                    SliderForeground = new UISprite[NumWorkerSlots];
                }

                public Transform LocalTransform { get; set; }
                public UISprite[] Dudes { get; private set; }
                public UILabel[] Life { get; private set; }
                public UISlider[] Slider { get; private set; }
                public UISprite[] SliderForeground { get; private set; }
            }


            /// <summary>
            /// Holds the two labels of the work-force readout. ShowAvailableWorkersAndBuildings
            /// writes free skilled workers to the left label and free ordinary workers to the right
            /// label.
            /// </summary>
            private class WorkForce
            {
                public WorkForce()
                {
                }

                public Transform LocalTransform { get; set; }
                public UILabel LeftValue { get; set; }
                public UILabel RightValue { get; set; }
            }


            /// <summary>
            /// Drives a short brightness pulse on one worker icon. It takes a snapshot of the
            /// selected cell and its active worker counts at creation, and stops as soon as the
            /// live selection no longer matches that snapshot.
            /// </summary>
            private class WorkerReplacementDetails
            {
                /// <summary>
                /// Seconds left in the pulse. It starts at one second and drops by each frame's
                /// delta time until it reaches zero or below.
                /// </summary>
                private float m_animTime = 1.0f;
                private readonly int m_iconIndex;
                private readonly ClientGridCell m_cell;
                private readonly Workers m_workers;

                private readonly int m_activeNormal;
                private readonly int m_activeSkilled;
                private readonly int m_activeMilitary;

                /// <summary>
                /// Stores the counts at creation. UpdateHighlight compares them with the live
                /// selection, so any change to the worker make-up ends the pulse.
                /// </summary>
                public WorkerReplacementDetails( int iconIndex, SelectionItem currentSelection, Workers workers )
                {
                    m_workers = workers;
                    m_iconIndex = iconIndex;
                    m_cell = currentSelection.Cell;
                    m_activeNormal = currentSelection.WorkerRequirementDetails.ActiveWorkers;
                    m_activeSkilled = currentSelection.WorkerRequirementDetails.ActiveSkilledWorkers;
                    m_activeMilitary = currentSelection.WorkerRequirementDetails.ActiveMilitaryWorkers;
                }

                /// <summary>
                /// Returns true when the entry is finished and should be dropped. That is the case
                /// when the selection is gone, points to another cell, has no worker details, or
                /// has different active counts. It is also the case once the timer runs out.
                /// </summary>
                public bool UpdateHighlight( SelectionItem currentSelectionItem )
                {
                    if (
                        ( currentSelectionItem == null ) ||
                        ( currentSelectionItem.Cell != m_cell ) ||
                        ( currentSelectionItem.WorkerRequirementDetails == null ) ||
                        ( currentSelectionItem.WorkerRequirementDetails.ActiveWorkers != m_activeNormal ) ||
                        ( currentSelectionItem.WorkerRequirementDetails.ActiveSkilledWorkers != m_activeSkilled ) ||
                        ( currentSelectionItem.WorkerRequirementDetails.ActiveMilitaryWorkers != m_activeMilitary )
                    )
                    {
                        // Resets the glow before ending, so an aborted pulse does not leave the
                        // icon brightened.
                        m_workers.Dudes[m_iconIndex].overbright = 0.0f;
                        return true;
                    }

                    // Brightness is sin(π·(1 − t)). At t = 1 it is 0, at t = 0.5 it reaches 1, and
                    // it falls back to 0 as t nears 0, so the icon brightens and fades over one
                    // second.
                    m_workers.Dudes[m_iconIndex].overbright = Mathf.Sin( Mathf.PI * ( 1.0f - m_animTime ) );
                    // Decrements after the brightness is applied, so the first frame shows zero
                    // brightness and IsAtEnd sees the updated time.
                    m_animTime -= Time.deltaTime;

                    // True only once m_animTime has reached zero or below, so a pulse lasts at
                    // least one second of accumulated frame time.
                    return IsAtEnd;
                }

                private bool IsAtEnd
                {
                    get { return m_animTime <= 0.0f; }
                }
            }

            #endregion

            #region Class Member Variables

            /// <summary>
            /// The selection this copy shows. It is set only by Setup; null makes UpdateSections
            /// return early without touching the sections.
            /// </summary>
            private SelectionItem m_selectionItem;
            /// <summary>
            /// The seven generic slots. Slot 0 doubles as the name section in the maximized layout,
            /// and ShowSection fills the rest in order through m_sectionsShown.
            /// </summary>
            private readonly Section[] m_sections = new Section[MaxSections];
            private readonly CellProgress m_progress = new CellProgress();
            private readonly Workers m_workers = new Workers();
            private readonly WorkForce m_workForce = new WorkForce();

            /// <summary>
            /// Running worker-icon pulses. UpdateReplacedWorkerAnims steps them on rebuild frames
            /// and removes entries whose UpdateHighlight reports they are finished.
            /// </summary>
            private readonly List<WorkerReplacementDetails> m_replacedWorkers =
                new List<WorkerReplacementDetails>();

            /// <summary>
            /// Number of slots taken so far in the current rebuild. UpdateSections resets it to
            /// zero, ShowNameSection and each visible ShowSection raise it by one, and
            /// HideUnusedSections shows exactly the first this many slots.
            /// </summary>
            private int m_sectionsShown;
            /// <summary>
            /// Index of the slot last chosen by ShowSection or ShowNameSection. ShowSection sets it
            /// from m_sectionsShown before filling a slot.
            /// </summary>
            private int m_sectionShowIndex;
            /// <summary>
            /// True while the minimized layout is shown. Setup compares it with the requested
            /// layout to decide whether to switch, and ShowSection and ShowPowerSection hide their
            /// widgets while it is set.
            /// </summary>
            private bool m_isMinimized;
            /// <summary>
            /// Set whenever the layout or selection changes. It forces a full rebuild on the next
            /// frame and is cleared at the end of that rebuild.
            /// </summary>
            private bool m_settingUp;
            /// <summary>
            /// Set by RealmChanged; like m_settingUp, it forces one full rebuild on the next frame.
            /// </summary>
            private bool m_dirty;

            /// <summary>
            /// The selected cell, copied from the selection during each rebuild or timer refresh.
            /// SetMinimized and SetMaximized clear it, so MinimizedInfoType gives None until the
            /// next rebuild assigns it again.
            /// </summary>
            private ClientGridCell m_cell;
            /// <summary>
            /// The selected mobile when the selection is a MobileSelection, otherwise null. It
            /// switches the name section, progress row and minimized block to herd content.
            /// </summary>
            private ClientMobile m_mobile;
            /// <summary>
            /// Progress details taken from the selection on each rebuild or timer refresh. A null
            /// value puts ShowProgress into its centre-label mode.
            /// </summary>
            private SelectionItemProgressDetails m_progressDetails;

            /// <summary>
            /// Backgrounds for the two layouts. SetMinimized and SetMaximized switch them in
            /// opposite directions.
            /// </summary>
            private readonly Transform m_minimizedBackground;
            private readonly Transform m_maximizedBackground;
            private readonly UISprite m_maximizedSprite;

            /// <summary>
            /// Divider shown only in the maximized layout.
            /// </summary>
            private readonly UISprite m_separator;

            private readonly Transform m_sharedNameTransform;
            private readonly UILabel m_sharedNameLabel;
            private readonly GameObject m_minimizedNameIrrigatedIcon;
            private readonly GameObject m_maximizedNameIrrigatedIcon;
            private readonly GameObject m_minimizedNameWetlandsIcon;
            private readonly GameObject m_maximizedNameWetlandsIcon;
            /// <summary>
            /// The battle-order section. It lies outside m_sections and is not counted in
            /// m_sectionsShown; ShowPowerSection turns it on and off by itself.
            /// </summary>
            private readonly PowerSection m_specialInfoSection;

            private readonly UIButton m_maximizeButton;
            private readonly UIGridExtended m_maximizedInfoGrid;
            private readonly UIWidget m_maximizedContentWidget;

            /// <summary>
            /// Used to route tab clicks through the owning panel, which swaps copies instead of
            /// changing this copy's layout in place.
            /// </summary>
            private readonly CellInfoPanel m_parentPanel;

            #endregion

            /// <summary>
            /// Wires every widget by its fixed name in the hierarchy, so renaming a node in the
            /// layout breaks the matching lookup here. It ends in the minimized layout with
            /// m_settingUp set, so the first frame after a Setup rebuilds.
            /// </summary>
            public BufferedCellInfoPanel( CellInfoPanel parentPanel, Transform transform, PanelManager panelManager ) : base(
                panelManager,
                GamePanelType.CellInfoPanel,
                transform )
            {
                m_parentPanel = parentPanel;
                m_minimizedBackground = Transform.FindIncludingInactive( "MinimizedBackground" );
                m_maximizedBackground = Transform.FindIncludingInactive( "MaximizedBackground" );

                m_maximizedSprite = m_maximizedBackground.GetComponent<UISprite>();

                for ( int i = 0; i < MaxSections; ++i )
                {
                    // Builds names from the slot number: for i = 0, (1).ToString("00") gives "01",
                    // so the pair is "010 Title"/"011 Text"; for i = 6 the pair is "070
                    // Title"/"071 Text".
                    m_sections[i] = new Section( Transform, (i + 1).ToString( "00" ) + "0 Title", (i + 1).ToString( "00" ) + "1 Text" );
                }

                // The battle-order pair continues that naming with "012 Title"/"013 Text", apart
                // from the seven generic slots.
                m_specialInfoSection = new PowerSection( Transform, "012 Title", "013 Text" );
                m_specialInfoSection.Icon = m_specialInfoSection.TitleTransform.FindIncludingInactive("IconSprite").GetComponent<UISprite>();
                m_specialInfoSection.RankGrid = m_specialInfoSection.TitleTransform.FindIncludingInactive("RankGrid").GetComponent<UIGridExtended>();
                m_specialInfoSection.Stars[0] = m_specialInfoSection.TitleTransform.FindIncludingInactive("Star0").GetComponent<UISprite>();
                m_specialInfoSection.Stars[1] = m_specialInfoSection.TitleTransform.FindIncludingInactive("Star1").GetComponent<UISprite>();
                m_specialInfoSection.Stars[2] = m_specialInfoSection.TitleTransform.FindIncludingInactive("Star2").GetComponent<UISprite>();

                // The shared name row used by the minimized layout, where the name is shown
                // without the section slots.
                m_sharedNameTransform = Transform.FindIncludingInactive("01SharedName");
                m_sharedNameLabel = Transform.FindIncludingInactive("SharedNameLabel").GetComponent<UILabel>();

                Transform minimizedContent = Transform.FindIncludingInactive("MinimizedContent");
                Transform maximizedContent = Transform.FindIncludingInactive("MaximizedContent");

                // Each layout has its own irrigated and wetlands icons beside the name.
                // ShowNameSection sets only the pair that matches the current layout.
                m_minimizedNameIrrigatedIcon = minimizedContent.FindIncludingInactive("MinimizedNameIrrigatedIcon").gameObject;
                m_minimizedNameWetlandsIcon = minimizedContent.FindIncludingInactive("MinimizedNameWetlandsIcon").gameObject;
                m_maximizedNameIrrigatedIcon = maximizedContent.FindIncludingInactive("MaximizedNameIrrigatedIcon").gameObject;
                m_maximizedNameWetlandsIcon = maximizedContent.FindIncludingInactive("MaximizedNameWetlandsIcon").gameObject;

                // Found as a sprite but only toggled on and off by the layout switches.
                m_separator = Transform.FindIncludingInactive("02Separator").GetComponent<UISprite>();

                // The progress row's four parts are found by name directly under the panel, and
                // their child icons, filters and labels are then found under each part.
                m_progress.LeftTransform = Transform.FindIncludingInactive("0Left");
                m_progress.RightTransform = Transform.FindIncludingInactive("1Right");
                m_progress.CenterTransform = Transform.FindIncludingInactive("2Center");
                m_progress.ArrowTransform = Transform.FindIncludingInactive("3Arrow");

                m_progress.SliderSprite = m_progress.ArrowTransform.FindIncludingInactive("Background").GetComponent<UISprite>();

                m_progress.CenterLabel = m_progress.CenterTransform.FindIncludingInactive("Label").GetComponent<UILabel>();

                m_progress.IconCenter = m_progress.CenterTransform.FindIncludingInactive("Icon").GetComponent<UISprite>();

                m_progress.IconLeft = m_progress.LeftTransform.FindIncludingInactive("IconLeft").GetComponent<UISprite>();

                m_progress.IconRight = m_progress.RightTransform.FindIncludingInactive("IconRight").GetComponent<UISprite>();

                m_progress.IconFilterCenter = m_progress.CenterTransform.FindIncludingInactive("Filter").GetComponent<UISprite>();

                m_progress.IconFilterLeft = m_progress.LeftTransform.FindIncludingInactive("FilterLeft").GetComponent<UISprite>();

                m_progress.IconFilterRight = m_progress.RightTransform.FindIncludingInactive("FilterRight").GetComponent<UISprite>();

                m_progress.TimeRemaining = m_progress.ArrowTransform.FindIncludingInactive("TimeRemaining").GetComponent<UILabel>();

                // The arrow node itself carries the slider; its "Background" child is the sprite
                // whose colour ShowProgress sets from the remaining time.
                m_progress.Slider = m_progress.ArrowTransform.GetComponent<UISlider>();

                m_progress.ActionLabel = m_progress.ArrowTransform.FindIncludingInactive("ProgressLabel").GetComponent<UILabel>();

                // Root of the five worker slots. ShowWorkerSlots toggles it as a whole before it
                // fills the single slots.
                m_workers.LocalTransform = Transform.FindIncludingInactive("04Workers");

                // For slot i the names end in i + 1, so slot 0 uses Dude1, Label1 and Slider1.
                // OnWorkerDudeClicked relies on this by reading the last character of the clicked
                // object's name.
                for ( int i = 0; i < NumWorkerSlots; ++i )
                {
                    m_workers.Dudes[i] = m_workers.LocalTransform.FindIncludingInactive("Dude" + (i + 1)).GetComponent<UISprite>();
                    // Every slot shares one click handler; the slot is recovered from the object
                    // name, not from a captured index.
                    m_workers.Dudes[i].GetComponent<UIButtonClick>().OnClicked = OnWorkerDudeClicked;
                    // The life labels and sliders are found from the panel root rather than under
                    // the workers node, so their names must be unique in the whole copy.
                    m_workers.Life[i] = Transform.FindIncludingInactive("Label" + (i + 1)).GetComponent<UILabel>();
                    Transform slider = Transform.FindIncludingInactive("Slider" + (i + 1));
                    m_workers.Slider[i] = slider.GetComponent<UISlider>();
                    m_workers.SliderForeground[i] = slider.FindIncludingInactive("Foreground").GetComponent<UISprite>();
                }

                // The free-worker readout. ShowAvailableWorkersAndBuildings turns it on only for
                // the castle block, and only while no progress timer is visible.
                m_workForce.LocalTransform = Transform.FindIncludingInactive("05WorkForce");
                m_workForce.LeftValue = m_workForce.LeftValue = m_workForce.LocalTransform.FindIncludingInactive("ValueLeft").GetComponent<UILabel>();
                m_workForce.RightValue = m_workForce.LocalTransform.FindIncludingInactive("ValueRight").GetComponent<UILabel>();

                //remove editing input
                UIInput tempInput = m_workForce.LeftValue.GetComponent<UIInput>();
                // Object.Destroy removes the component at the end of the frame, after which both
                // value labels act as plain text that the code overwrites.
                if ( tempInput != null )
                    Object.Destroy( tempInput );

                tempInput = m_workForce.RightValue.GetComponent<UIInput>();
                if ( tempInput != null )
                    Object.Destroy( tempInput );

                // The tab shown in the maximized layout minimizes and the tab shown in the
                // minimized layout maximizes. Both go through the owning panel, which swaps to the
                // other copy.
                Transform maximizeClick = Transform.FindIncludingInactive("MaximizedTab");
                maximizeClick.GetComponent<UIButtonClick>().OnClicked = OnMinimizeClicked;

                m_maximizeButton = Transform.FindIncludingInactive( "MinimizedTab").GetComponent<UIButton>();
                // With this set, the button's hover and press tints also apply to the tab's child
                // widgets.
                m_maximizeButton.recursiveChildColorTweening = true;

                m_maximizeButton.GetComponent<UIButtonClick>().OnClicked = OnMaximizeClicked;

                // The maximized content node supplies both the container widget toggled by the
                // layout switches and the grid that stacks the visible sections on each rebuild.
                m_maximizedContentWidget = Transform.FindIncludingInactive("MaximizedContent").GetComponent<UIWidget>();
                m_maximizedInfoGrid = Transform.FindIncludingInactive("MaximizedContent").GetComponent<UIGridExtended>();

                // Sets the minimized widget state directly; SetMinimized below repeats it and also
                // sets m_isMinimized and m_settingUp.
                NGUITools.SetActive( m_maximizedContentWidget.gameObject, false );
                NGUITools.SetActive( m_maximizedBackground.gameObject, false );
                NGUITools.SetActive( m_minimizedBackground.gameObject, true );

                // Clicking the maximized background minimizes this copy in place without swapping
                // copies. The handler ignores clicks while a tutorial is active.
                UIButtonClick minimize = Transform.FindIncludingInactive( "MaximizedBackground" ).GetComponent<UIButtonClick>();

                if (minimize != null)
                {
                    minimize.OnClicked = OnBackgroundMinimizeClicked;
                }
                
                // Leaves the copy minimized with m_settingUp set. The flag is cleared at the end
                // of the next rebuild frame.
                SetMinimized();
            }

            /// <summary>
            /// Maps each compact-info kind to the cell types that show it. MinimizedInfoType
            /// returns the first set that contains the cell's type; no cell type appears in two
            /// sets here, so the dictionary's order does not change the result. HerdSize is missing
            /// on purpose because it is chosen from the herd state, not the cell type.
            /// </summary>
            private static readonly Dictionary<MinizedInfoType, HashSet<GridCellType>> MinimizedInfoTypes =
                new Dictionary<MinizedInfoType, HashSet<GridCellType>>
                {
                    {
                        MinizedInfoType.TerrainHeight, new HashSet<GridCellType>
                        {
                            GridCellType.Slums,
                            GridCellType.Houses,
                            GridCellType.Mansions,
                            GridCellType.PineForest,
                            GridCellType.DecidForest,
                            GridCellType.Sand,
                            GridCellType.Barren,
                            GridCellType.Grass,
                            GridCellType.Crop,
                            GridCellType.Tomb,
                            GridCellType.PineStumps,
                            GridCellType.DecidStumps,
                            GridCellType.Ruins,
                            GridCellType.Path,
                            GridCellType.Bridge,
                            GridCellType.Dam,
                            GridCellType.EnemyTower,
                            GridCellType.EnemyTowerBase,
                            GridCellType.Riverbed,
                            GridCellType.Digsite
                        }
                    },
                    {
                        MinizedInfoType.ResourceCapacity, new HashSet<GridCellType>
                        {
                            GridCellType.StoneDeposit,
                            GridCellType.CoalDeposit,
                            GridCellType.SilverDeposit,
                            GridCellType.GoldDeposit,
                            GridCellType.NaturalFood,
                            GridCellType.NaturalSilver,
                            GridCellType.NaturalStone,
                            GridCellType.NaturalWood,
                            GridCellType.Fish,
                            GridCellType.HuntingBears,
                            GridCellType.HuntingBoars,
                            GridCellType.HuntingWolves
                        }
                    },
                    {
                        MinizedInfoType.CollectionLimit, new HashSet<GridCellType>
                        {
                            GridCellType.Harbour,
                            GridCellType.Farm,
                            GridCellType.WoodCutter,
                            GridCellType.Quarry,
                            GridCellType.SheepFarm,
                            GridCellType.CattleFarm
                        }
                    },
                    {
                        MinizedInfoType.RecruitedUnit, new HashSet<GridCellType>
                        {
                            GridCellType.Barracks,
                            GridCellType.VikingBarracks,
                            GridCellType.ArcheryRange,
                            GridCellType.Stables,
                            GridCellType.KnightsQuarters,
                            GridCellType.Workshop
                        }
                    },
                    {
                        MinizedInfoType.SelectedOrder, new HashSet<GridCellType>
                        {
                            GridCellType.Church
                        }
                    },
                    {
                        MinizedInfoType.WorkerSlots, new HashSet<GridCellType>
                        {
                            GridCellType.Blacksmith,
                            GridCellType.Market,
                            GridCellType.Tavern
                        }
                    },
                    {
                        MinizedInfoType.AvailableWorkersAndBuildings, new HashSet<GridCellType>
                        {
                            GridCellType.Base
                        }
                    },
                    {
                        MinizedInfoType.VikingOutpostDetails, new HashSet<GridCellType>
                        {
                            GridCellType.VikingOutpost
                        }
                    }
                };

            /// <summary>
            /// Read by the owning panel before it swaps copies, so the newly active copy opens in
            /// the same layout.
            /// </summary>
            public bool Maximized
            {
                get { return !m_isMinimized; }
            }

            /// <summary>
            /// Lets the owning panel pass the shown selection to the other copy on minimize or
            /// maximize.
            /// </summary>
            public SelectionItem SelectionItem
            {
                get { return m_selectionItem; }
            }

            #region Class API Functions

            /// <summary>
            /// Glows the whole work-force node, found by name on each call, through the UI manager.
            /// </summary>
            public void HighlightWorkers()
            {
                GameObject glowTarget = Transform.FindIncludingInactive("05WorkForce").gameObject;
                GamePanelManager.UIManager.HighlightSprite( glowTarget, true, true );
            }


            /// <summary>
            /// Only marks the copy; the rebuild happens on the next PanelFrameStepUpdate.
            /// </summary>
            public void RealmChanged()
            {
                m_dirty = true;
            }

            #endregion

            #region Class Internal Functions

            /// <summary>
            /// Records the selection and the wanted layout, and asks for a rebuild on the next
            /// frame. It switches layouts only when the wanted layout differs from the current one.
            /// </summary>
            public void Setup( SelectionItem selectionItem, bool maximize )
            {
                m_selectionItem = selectionItem;

                // maximize equal to m_isMinimized means the two disagree. For example, a minimized
                // copy (m_isMinimized true) asked to maximize (true) calls SetMaximized, while a
                // maximized copy asked to maximize changes nothing here.
                if ( maximize == m_isMinimized )
                {
                    if ( maximize )
                    {
                        SetMaximized();
                    }
                    else
                    {
                        SetMinimized();
                    }
                }

                // Restates the flag the layout switch has already set, and also covers the case
                // where no switch happened.
                m_isMinimized = !maximize;

                // Set last, so the rebuild runs even when the layout stayed the same and the
                // selection was only refreshed.
                m_settingUp = true;
            }

            /// <summary>
            /// Rebuilds every section on frames marked by Setup, a layout switch or RealmChanged.
            /// On other frames it only refreshes the progress row from the selection's current
            /// timer.
            /// </summary>
            public override void PanelFrameStepUpdate( float deltaTime )
            {
                base.PanelFrameStepUpdate( deltaTime );

                if ( m_dirty || m_settingUp )
                {
                    // UpdateSections returns false only when there is no selection; every other
                    // path returns true, so the terrain and cleanup steps below run for any
                    // selection.
                    bool showTerrain = UpdateSections();

                    if ( showTerrain )
                    {
                        // Adds terrain height as a maximized section unless the compact block
                        // already shows it. In the minimized layout ShowTerrain leaves its slot
                        // hidden.
                        if ( MinimizedInfoType != MinizedInfoType.TerrainHeight )
                        {
                            ShowTerrain();
                        }

                        // Runs after the last ShowSection, so the slot count is final. If no slot
                        // was filled, this falls back to the minimized layout.
                        HideUnusedSections();
                    }

                    // Steps the worker pulses only on rebuild frames.
                    UpdateReplacedWorkerAnims();

                    // Both grids are repositioned after sections change their visibility and
                    // height, so the stack closes the gaps left by hidden slots.
                    m_maximizedInfoGrid.Reposition();
                    m_specialInfoSection.RankGrid.Reposition();

                    // Also clears the m_settingUp that HideUnusedSections may have set through
                    // SetMinimized, so a fallback to the minimized layout does not cause a second
                    // rebuild.
                    m_dirty = m_settingUp = false;
                }
                else
                {
                    // On ordinary frames only timer text, slider and icons change. Section text
                    // stays as last built until the next rebuild.
                    UpdateSectionsProgress();
                }
            }


            /// <summary>
            /// Skips the refresh when there is no selection or no running progress. In that case
            /// the progress row keeps whatever the last rebuild put there.
            /// </summary>
            private void UpdateSectionsProgress()
            {
                if (m_selectionItem == null)
                {
                    return;
                }

                if (m_selectionItem.ProgressDetails == null)
                {
                    return;
                }

                // Its return value is not needed here; UpdateSections uses it to tell whether a
                // timer is visible.
                UpdateSectionTimersOnly();
            }


            /// <summary>
            /// Refreshes m_cell and the progress row from the selection. It returns whether
            /// progress details exist, which ShowMinimizedInfo uses to hide the free-worker readout
            /// while a timer is shown.
            /// </summary>
            private bool UpdateSectionTimersOnly()
            {
                m_cell = m_selectionItem.Cell;

                // if under attack continue showing the attacker's farm/harbour/etc.
                ClientGridCell clientCell = m_cell.HasInvaderLock ? m_clientRealm.ClientHexGrid.GetCell( (uint) m_cell.Invader ) as ClientGridCell : m_cell;
                // Progress always comes from the selection itself, even when the row is drawn for
                // the invading cell picked above.
                m_progressDetails = m_selectionItem.ProgressDetails;

                // When progress details are null, this draws the centre-label mode instead of a
                // timer.
                ShowProgress(clientCell, m_progressDetails);

                // Returns the state of the details just assigned, not the state of the cell.
                return m_progressDetails != null;
            }
            
            
            /// <summary>
            /// Full rebuild: it resets all slots, fills the compact block and progress row, adds
            /// name and type-specific sections, then neighbour bonuses, and finally wetlands and
            /// irrigation notes. Slot order on screen follows this call order because each
            /// ShowSection takes the next free slot.
            /// </summary>
            private bool UpdateSections()
            {
                if ( m_selectionItem == null )
                {
                    return false;
                }

                m_cell = m_selectionItem.Cell;

                // if under attack continue showing the attacker's farm/harbour/etc.
                ClientGridCell clientCell = m_cell.HasInvaderLock ? m_clientRealm.ClientHexGrid.GetCell( (uint) m_cell.Invader ) as ClientGridCell : m_cell;

                // Both counters restart at zero, so the first section filled in this pass lands in
                // slot 0.
                m_sectionShowIndex = m_sectionsShown = 0;
                // Resets extra line spacing on every slot, so only the slot used for neighbour
                // bonuses in this pass gets the wider spacing.
                for ( int i = 0; i < MaxSections; ++i )
                {
                    SetSectionLayout( m_sections[i], false );
                }

                // Assigned before ShowMinimizedInfo, because MinimizedInfoType reads m_mobile to
                // choose the herd block.
                m_mobile = m_selectionItem is MobileSelection ? ( (MobileSelection) m_selectionItem ).Mobile : null;

                // Also refreshes m_cell and the progress row. Its result tells the castle block
                // whether to hide the free-worker readout.
                ShowMinimizedInfo(UpdateSectionTimersOnly());

                bool showTerrain = false; 
                
                // Ruined or tracked cells without a selected herd show only the name and a fixed
                // note. Setting showTerrain here skips the type-specific switch below.
                if ( clientCell != null && m_mobile == null )
                {
                    if ( clientCell.IsRuined )
                    {
                        ShowNameSection( false );
                        ShowPowerSection( false );
                        showTerrain = true;
                    }
                    else if ( clientCell.IsBeingTracked )
                    {
                        ShowNameSection( false );
                        ShowPowerSection( false );

                        string tracking = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Tracking );
                        string trackingTips = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Tracking );

                        ShowSection( tracking, trackingTips );

                        showTerrain = true;
                    }
                }

                // Runs the per-type sections only when the ruined and tracked cases did not apply
                // and an invading or selected cell is available.
                if ( !showTerrain && clientCell != null )
                {
                    if ( m_mobile == null )
                    {
                        // Switches on the invading cell's type when the selected cell is locked by
                        // an invader, otherwise on the selected cell's own type.
                        switch ( clientCell.CellType )
                        {
                            case GridCellType.NaturalFood:
                            case GridCellType.NaturalWood:
                            case GridCellType.NaturalStone:
                            case GridCellType.NaturalSilver:
                                UpdateNaturalResourceInfo(clientCell);
                                break;

                            case GridCellType.HuntingBears:
                            case GridCellType.HuntingBoars:
                            case GridCellType.HuntingWolves:
                                UpdateHuntingInfo(clientCell);
                                break;

                            case GridCellType.PineForest:
                            case GridCellType.DecidForest:
                                UpdateForestInfo(clientCell);
                                break;
                        
                            case GridCellType.Base:
                                UpdateBaseInfo(clientCell);
                                break;

                            case GridCellType.Market:
                                UpdateMarketInfo(clientCell);
                                break;
                            
                            case GridCellType.Blacksmith:
                                UpdateBlacksmithInfo(clientCell);
                                break;
                        
                            case GridCellType.Tavern:
                                UpdateTavernInfo(clientCell);
                                break;

                            case GridCellType.Slums:
                                UpdateSlumsInfo();
                                break;

                            case GridCellType.Houses:
                                UpdateHousesInfo();
                                break;

                            case GridCellType.Mansions:
                                UpdateMansionsInfo();
                                break;

                            case GridCellType.Church:
                                UpdateChurchInfo(clientCell);
                                break;

                            case GridCellType.Farm:
                                UpdateFarmInfo(clientCell);
                                break;

                            case GridCellType.SheepFarm:
                                UpdateSheepFarmInfo(clientCell);
                                break;

                            case GridCellType.CattleFarm:
                                UpdateCattleFarmInfo(clientCell);
                                break;
                            
                            case GridCellType.Quarry:
                                UpdateQuarryInfo(clientCell);
                                break;

                            case GridCellType.WoodCutter:
                                UpdateWoodCutterInfo(clientCell);
                                break;
                        
                            case GridCellType.Tomb:
                                UpdateTombInfo();
                                break;
                        
                            case GridCellType.Harbour:
                                UpdateHarbourInfo(clientCell);
                                break;
                            
                            case GridCellType.Grass:
                                UpdateGrassInfo(clientCell);
                                break;
                            
                            case GridCellType.Crop:
                                UpdateCropInfo(clientCell);
                                break;
                            
                            case GridCellType.Fish:
                                UpdateFishInfo(clientCell);
                                break;
                            
                            case GridCellType.InvaderCamp:
                                UpdateInvaderCampInfo(clientCell);
                                break;
                            
                            case GridCellType.RaiderCamp:
                                UpdateRaiderCampInfo(clientCell);
                                break;
                            case GridCellType.EnemyTowerBase:
                            case GridCellType.EnemyTower:
                                ShowNameSection(false);
                                ShowPowerSection(false);
                                break;
                            case GridCellType.VikingOutpost:
                            {
                                UpdateVikingOutpostInfo(clientCell);
                                break;
                            }
                            // Other types show only the name. Tier stars appear for military
                            // buildings other than the workshop.
                            default:
                                ShowNameSection( clientCell.IsMilitaryBuilding && !clientCell.IsWorkshop );
                                ShowPowerSection( false );
                                break;
                        }
                        
                        // Runs after the per-type sections, so the bonus section stacks after
                        // them. It reads m_cell, the selected cell, even when the type sections
                        // came from an invading cell.
                        ShowNeighbourBonuses();
                    }
                    else
                    {
                        // A selected herd shows only its name and herd description; type sections
                        // and neighbour bonuses are skipped.
                        ShowNameSection( false );
                        ShowPowerSection( false );
                        m_maximizedSprite.MarkAsChanged();
                    }
                }

                // Wetlands and irrigation notes are added last. Their checks use the same cell as
                // the type sections.
                if ( ShowWetlandsIcon( clientCell ) )
                {
                    string wetlands = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Wetlands );
                    string wetlandsBonus = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Wetlands_Benefit );

                    ShowSection( wetlands, IconType.WetlandsSmall, wetlandsBonus );
                }
                
                if ( ShowIrrigatedIcon( clientCell ) )
                {
                    string irrigated = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Irrigated );
                    string irrigatedBonus = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Irrigated_Benefit );

                    ShowSection( irrigated, IconType.Irrigated, irrigatedBonus );
                }

                // Any non-null selection reports true, which lets the caller add terrain height
                // and hide unused slots.
                return true;
            }

            /// <summary>
            /// Builds one section that lists every bonus tier the cell could reach. The tier whose
            /// value equals the current bonus is white and the rest are grey; for example, bonuses
            /// {5, 10, 15} with a current bonus of 10 colour only the second line white. It adds
            /// nothing when the cell has no bonus type.
            /// </summary>
            private void ShowNeighbourBonuses()
            {
                int[] bonuses;
                // Returns the kind of bonus and, through the out parameter, the value of each
                // tier, one entry per line of the list.
                NeighboursBonusType bonusType = NeighboursBonus.PotentialBonuses( m_cell, out bonuses );
                int currentBonus;
                // The bonus currently in effect. Every tier line whose value equals it is drawn
                // white, so two tiers with the same value would both be highlighted.
                NeighboursBonus.Calculate( m_cell, out currentBonus );

                if (bonusType != NeighboursBonusType.None)
                {
                    // Each case adds a header line and then one line per tier. The last tier gets
                    // no trailing newline, so the section ends without a blank line.
                    string info = string.Empty;

                    switch (bonusType)
                    {
                        case NeighboursBonusType.MilitaryWorkerBonus:
                            info += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus_Header) + "\n";
                            
                            for (int i = 0; i < bonuses.Length; ++i)
                            {
                                // Colour is decided per tier by value equality with the current
                                // bonus.
                                Color colour = currentBonus == bonuses[i] ? Color.white : Color.gray;
                                info += HTMLHelpers.Colour( string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus), i + 1, bonuses[i] ) + (i < (bonuses.Length - 1) ? "\n" : string.Empty), colour );
                            }

                            break;
                        
                        case NeighboursBonusType.WorkerCreationBonus:
                            info += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HousingBonus_Header) + "\n";
                            
                            for (int i = 0; i < bonuses.Length; ++i)
                            {
                                Color colour = currentBonus == bonuses[i] ? Color.white : Color.gray;
                                // The string key gets the tier number appended, so tiers 1..n look
                                // up "…HousingBonus1", "…HousingBonus2" and so on. Each tier
                                // therefore needs its own localized entry.
                                info += HTMLHelpers.Colour( string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HousingBonus" + (i + 1)), bonuses[i]) + (i < (bonuses.Length - 1) ? "\n" : string.Empty), colour );
                            }

                            break;
                        
                        case NeighboursBonusType.UnitAttackBonus:
                            // Archery ranges switch both the header and the base key of the
                            // per-tier lines to the ranged variants.
                            info += LanguageManager.GetLocalizedString(m_cell.IsArcheryRange ? LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus_Ranged_Header : LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus_Header) + "\n";

                            string localizedString = m_cell.IsArcheryRange
                                                         ? "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged"
                                                         : "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus";
                            
                            for (int i = 0; i < bonuses.Length; ++i)
                            {
                                Color colour = currentBonus == bonuses[i] ? Color.white : Color.gray;
                                
                                info += HTMLHelpers.Colour( string.Format(LanguageManager.GetLocalizedString(localizedString + (i + 1)), bonuses[i]) + (i < (bonuses.Length - 1) ? "\n" : string.Empty), colour );
                            }

                            break;
                        
                        case NeighboursBonusType.OrderCooldownBonus:
                            info += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus_Header) + "\n";
                            
                            for (int i = 0; i < bonuses.Length; ++i)
                            {
                                Color colour = currentBonus == bonuses[i] ? Color.white : Color.gray;
                                // The second argument is (i + 1) × 2, so tiers 1, 2 and 3 show 2,
                                // 4 and 6 beside their bonus values.
                                info += HTMLHelpers.Colour( string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus), bonuses[i], (i + 1) * 2) + (i < (bonuses.Length - 1) ? "\n" : string.Empty), colour );
                            }

                            break;
                        
                        case NeighboursBonusType.FishingBonus:
                            info += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HarbourBonus_Header) + "\n";
                            
                            for (int i = 0; i < bonuses.Length; ++i)
                            {
                                Color colour = currentBonus == bonuses[i] ? Color.white : Color.gray;
                                info += HTMLHelpers.Colour( string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HarbourBonus" + (i + 1)), bonuses[i]) + (i < (bonuses.Length - 1) ? "\n" : string.Empty), colour );
                            }

                            break;
                    }

                    // With no bonus active, the finished text goes through a highlighter that is
                    // also given the neighbouring cell types that would contribute to the bonus.
                    if ( currentBonus == 0)
                    {
                        info = UIManager.CreateHighlightedNeighbourBonusText( info, NeighboursBonus.AdjacentContributorTypes( m_cell, GridCellType.None ) );
                    }
                    
                    string title = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_NeighbourBonus );
                    // Gives the slot about to be filled the wider line spacing before ShowSection
                    // writes to it.
                    Section infoSection = NextSection;

                    // Null means no slot is left; ShowSection then returns without drawing
                    // anything.
                    if ( infoSection != null )
                        SetSectionLayout( infoSection, true );

                    ShowSection( title, info );
                }
            }

            /// <summary>
            /// Switches a slot's text between 10 and 0 extra line spacing and marks the label dirty
            /// so the new spacing takes effect on the next layout.
            /// </summary>
            private void SetSectionLayout( Section section, bool extraSpacing )
            {
                section.Text.spacingY = extraSpacing ? 10 : 0;
                section.Text.SetDirty();
            }
            

            /// <summary>
            /// Shows only the outpost's name as a title and passes an empty text. ShowSection hides
            /// a slot with empty text and does not count it, so this adds no visible section.
            /// </summary>
            private void UpdateVikingOutpostInfo( ClientGridCell cell )
            {
                ShowNameSection(false);
                ShowPowerSection(false);
                
                string title = LanguageManager.GetLocalizedString(LocalizedStringID.VikingOutpost_Name);
                string info = string.Empty;

                ShowSection(title, info);
            }
            
            /// <summary>
            /// Shows looting progress when the selected cell is a castle and siege progress
            /// otherwise. In both cases the percentage comes from the raider camp structure on the
            /// cell being shown.
            /// </summary>
            private void UpdateRaiderCampInfo(ClientGridCell cell)
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string lootingProgress = string.Empty;
                string lootingTips = string.Empty;

                // The check reads the selected cell, while the structure below comes from the cell
                // passed in, which may be an invading cell.
                if ( m_selectionItem.Cell.IsCastle )
                {
                    var clientRaiderCamp = (ClientRaiderCampStructure) cell.Structure;

                    lootingProgress = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Looting );
                    lootingTips = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Looting ), clientRaiderCamp.Percentage );
                }
                else
                {
                    var clientRaiderCamp = (ClientRaiderCampStructure) cell.Structure;
                    lootingProgress = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_UnderSiege );
                    lootingTips = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_UnderSiege ), clientRaiderCamp.Percentage );
                }

                ShowSection( lootingProgress, lootingTips );
            }

            /// <summary>
            /// Always shows looting progress with the invader camp structure's percentage. The cast
            /// requires the cell's structure to be an invader camp.
            /// </summary>
            private void UpdateInvaderCampInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string lootingProgress = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Looting );
                
                ClientInvaderCampStructure invaderCamp = (ClientInvaderCampStructure) cell.Structure;
                string lootingTips = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Looting ), invaderCamp.Percentage );
                
                ShowSection( lootingProgress, lootingTips );
            }

            /// <summary>
            /// Shows how long one extraction takes and how much it yields. The amount is the cell's
            /// remaining extractable count times ten, raised by the deer master effect when the
            /// cell is natural food and that effect is active.
            /// </summary>
            private void UpdateNaturalResourceInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );

                LocalizedStringID localizedStringID = LocalizedStringID.None;

                switch ( cell.CellType )
                {
                    case GridCellType.NaturalFood:
                        localizedStringID = LocalizedStringID.AdvInfoPanel_Upgrade1_Deer;
                        break;
                    case GridCellType.NaturalSilver:
                        localizedStringID = LocalizedStringID.AdvInfoPanel_Upgrade1_TravelingMerchant;
                        break;
                    case GridCellType.NaturalStone:
                        localizedStringID = LocalizedStringID.AdvInfoPanel_Upgrade1_Boulders;
                        break;
                    case GridCellType.NaturalWood:
                        localizedStringID = LocalizedStringID.AdvInfoPanel_Upgrade1_DeadWood;
                        break;
                }

                // For example, an extractable count of 4 gives 40.
                int extractionAmount = cell.ExtractableCount * 10;

                // Applies the bonus percentage on top: with 40 and an effect value of 25, 40 +
                // (int)(40 × 25 / 100) = 50. The int cast truncates, so 30 at 25% gives 30 + 7 =
                // 37.
                if ( cell.CellType == GridCellType.NaturalFood
                  && ClientRealmState.ActiveGlobalMasterEffects.Contains( MasterEffectType.IncreasedFoodFromDeer ) )
                {
                    extractionAmount += (int) ( extractionAmount * ( ClientRealmState.BattleSystemSettings.GetMasterDetailsByEffect( MasterEffectType.IncreasedFoodFromDeer ).EffectValue ) / 100.0f );
                }

                // The format takes the extraction time formatted as a single time unit, then the
                // amount.
                string detailString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( localizedStringID ),
                                                                   UIManager.FormatTimePartial( ClientRealmState.GetStructureSetup( cell.CellType ).ExtractionSeconds, TimeHelpers.TimeFormat.Single ),
                                                                   extractionAmount );
                ShowSection( info, detailString );
            }

            /// <summary>
            /// Shows the hunting time and reward for a prey type. Every prey shares the minimum
            /// hunting value, and boars multiply it by ten.
            /// </summary>
            private void UpdateHuntingInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string preyTime = UIManager.FormatTimePartial( ClientRealmState.HuntingPrey.HuntingSeconds, TimeHelpers.TimeFormat.Single );
                // For example, a minimum value of 3 shows 3 for bears and wolves and 30 for boars.
                int huntingValue = ClientRealmState.HuntingPrey.MinHuntingValue;
                LocalizedStringID localizedId = LocalizedStringID.None;

                switch ( cell.CellType )
                {
                    case GridCellType.HuntingBears:
                        localizedId = LocalizedStringID.AdvInfoPanel_Upgrade1_Bears;
                        break;
                    case GridCellType.HuntingBoars:
                        localizedId = LocalizedStringID.AdvInfoPanel_Upgrade1_Boar;
                        // Only the boar case scales the value.
                        huntingValue *= 10;
                        break;
                    case GridCellType.HuntingWolves:
                        localizedId = LocalizedStringID.AdvInfoPanel_Upgrade1_Wolves;
                        break;
                }
                
                string detailString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( localizedId ), preyTime, huntingValue );
                
                ShowSection( info, detailString );
            }

            /// <summary>
            /// Hidden fish add no sections. For visible fish the extraction line is added only when
            /// the cell is a fishing hut; otherwise the text stays empty and ShowSection hides the
            /// slot.
            /// </summary>
            private void UpdateFishInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                // Returns after the name section is shown, so a hidden fish cell still gets its
                // name.
                if ( cell.IsHiddenFish )
                    return;
                
                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string fishString = string.Empty;
                
                // The yield is the cell's tier-0 extraction value times ten.
                if ( cell.IsFishingHut )
                {
                    fishString +=
                        "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Fish ),
                                                     UIManager.FormatTimePartial( ClientRealmState.GetStructureSetup( GridCellType.Fish ).ExtractionSeconds, TimeHelpers.TimeFormat.Dynamic ),
                                                     ( cell.TierExtractionValue( 0 ) * 10 ) );
                }

                ShowSection( info, fishString );
            }

            /// <summary>
            /// Shows water distance and full growth time for forests. In winter only the name is
            /// shown.
            /// </summary>
            private void UpdateForestInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                // The early return in winter leaves only the name and the later terrain or
                // wetlands sections.
                if ( ClientRealmState.Season == SeasonType.Winter )
                    return;
                
                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_WaterBonus );
                string waterDistanceString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_WaterBonus_WaterDistance ), cell.WaterDistance );
                
                StructureSetup setup = ClientRealmState.GetStructureSetup( cell.CellType );
                // A seasonal factor that multiplies the base growth time of this cell type.
                float seasonalModifier = ClientRealmState.SeasonalProductionTimeModifier( cell.CellType );
                int maxRank = setup.MaxProductionRank;
                int rankGrowthTime = setup.RankAdvanceSeconds( cell.CellType, cell.WaterDistance );

                // Full growth time is modifier × seconds per rank × max rank. For example, 1.5 ×
                // 60 × 4 = 360 seconds, formatted with the dynamic time format.
                waterDistanceString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_WaterBonus_GrowthTime ), UIManager.FormatTimePartial( seasonalModifier * rankGrowthTime * maxRank, TimeHelpers.TimeFormat.Dynamic ) );

                ShowSection( info, waterDistanceString );
            }

            /// <summary>
            /// Shows water distance and either full growth time or decay time for crops. A farm in
            /// collection range with the matching master effect treats the crop as next to water.
            /// </summary>
            private void UpdateCropInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                if ( ClientRealmState.Season == SeasonType.Winter )
                    return;
                
                var waterDistance = cell.WaterDistance;

                // Finds farm cells within a farm's tier-0 collection range of this crop.
                Dictionary<GridCell, int> farms = cell.GetCellTypesInRange( ClientRealmState.StructureCollectionRange( GridCellType.Farm, 0 ), GridCellType.Farm );

                foreach ( KeyValuePair<GridCell, int> keyValuePair in farms )
                {
                    // The first farm in range that carries this effect sets the distance to 1, and
                    // the loop stops. The growth time below then uses that distance.
                    if ( keyValuePair.Key.AssignedMasterEffectType == MasterEffectType.FarmsCropConsideredAtWater )
                    {
                        waterDistance = 1;
                        break;
                    }
                }

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string waterDistanceString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_WaterBonus_WaterDistance ), waterDistance );

                // Decaying crops show the crop setup's decay time in place of the growth line.
                if ( !cell.IsBeingDecayed )
                {
                    StructureSetup setup = ClientRealmState.GetStructureSetup( cell.CellType );
                    float seasonalModifier = ClientRealmState.SeasonalProductionTimeModifier( cell.CellType );
                    int maxRank = setup.MaxProductionRank;
                    int rankGrowthTime = setup.RankAdvanceSeconds( cell.CellType, waterDistance );

                    waterDistanceString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_WaterBonus_GrowthTime ), UIManager.FormatTimePartial( seasonalModifier * rankGrowthTime * maxRank, TimeHelpers.TimeFormat.Dynamic ) );
                }
                else
                {
                    // Decay time comes from the crop setup, not from the cell's own state.
                    waterDistanceString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_DecayTime ), UIManager.FormatTimePartial( ClientRealmState.GetStructureSetup( GridCellType.Crop ).DecaySeconds, TimeHelpers.TimeFormat.Dynamic ) );
                }

                ShowSection( info, waterDistanceString );
            }


            /// <summary>
            /// Grass shows only its total regrowth time, which the realm state works out for this
            /// cell.
            /// </summary>
            private void UpdateGrassInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                // The realm state's total for this cell, formatted with the dynamic time format
                // below.
                var regrowTime = ClientRealmState.TotalGrassRegrowthSeconds( cell );
                
                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string regroweTimeString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_WaterBonus_GrowthTime ), UIManager.FormatTimePartial( regrowTime, TimeHelpers.TimeFormat.Dynamic ) );
                
                ShowSection( info, regroweTimeString );
            }

            /// <summary>
            /// Shows active fishing jobs against the harbour's limit, then fishing time and the
            /// fish yield for the harbour's tier times ten.
            /// </summary>
            private void UpdateHarbourInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                // Counts the harbour's active extractions against its active action limit.
                string collectionString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Harbour ), cell.ActiveExtractions.Count, cell.ActiveActionsLimit );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade2_Harbour ),
                                                                   UIManager.FormatTimePartial( ClientRealmState.GetStructureSetup( GridCellType.Fish ).ExtractionSeconds, TimeHelpers.TimeFormat.Single ),
                                                                   ( ClientRealmState.GetStructureSetup( GridCellType.Fish ).TierExtractionValue( cell.Tier ) * 10 ) );

                ShowSection( info, collectionString );
            }
            
            private void UpdateTombInfo()
            {
                ShowNameSection( false );
                ShowPowerSection( false );
                
                StructureSetup setup = ClientRealmState.GetStructureSetup( GridCellType.Tomb );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string collectionString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Tomb ),
                                                                       UIManager.FormatTimePartial( setup.ExtractionSeconds, TimeHelpers.TimeFormat.Dynamic ),
                                                                       setup.ExtractionValueMin, setup.ExtractionValueMax );
                ShowSection( info, collectionString );
            }

            /// <summary>
            /// Lists normal collection count and limit, oak and pine collection time and yield at
            /// the cell's tier, rushed collections against the possible maximum, and rushed oak
            /// yield. It ends with the tracking note.
            /// </summary>
            private void UpdateWoodCutterInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                StructureSetup decidSetup = ClientRealmState.GetStructureSetup( GridCellType.DecidForest );
                StructureSetup pineSetup = ClientRealmState.GetStructureSetup( GridCellType.PineForest );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                // The false argument selects normal, non-rushed collections.
                string collectionString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Woodcutter ), cell.GetActiveCollectionCount( false ), cell.ActiveActionsLimit );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade2_Woodcutter ),
                                                                   UIManager.FormatTimePartial( decidSetup.CollectSeconds, TimeHelpers.TimeFormat.Single ), ( decidSetup.TierCollectionValue( cell.Tier, false ) * 10 ) );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade3_Woodcutter ),
                                                                   UIManager.FormatTimePartial( pineSetup.CollectSeconds, TimeHelpers.TimeFormat.Single ), ( pineSetup.TierCollectionValue( cell.Tier, false ) * 10 ) );
                // The maximum is the capability area cells left for rushed collection plus the
                // rushed collections already running. For example, 3 cells left and 2 running show
                // 2 of 5.
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade4_Woodcutter ), cell.GetActiveCollectionCount( true ),
                                                                   cell.Structure.GetCapabilityAreaCells( true ).Count + cell.GetActiveCollectionCount( true ) );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade5_Woodcutter ),
                                                                   UIManager.FormatTimePartial( decidSetup.RushedCollectionSeconds, TimeHelpers.TimeFormat.Dynamic ), ( decidSetup.TierCollectionValue( cell.Tier, true ) * 10 ) );
                
                ShowSection( info, collectionString );
                ShowTrackingInfo();
            }

            /// <summary>
            /// Shows prospecting time for the season, active extractions against the limit, and
            /// mining time with yields per deposit type at the quarry's tier.
            /// </summary>
            private void UpdateQuarryInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                // Prospecting and mining times are computed by the structure for the current
                // season.
                string prospectTime = UIManager.FormatTimePartial( cell.Structure.ProspectTime( ClientRealmState.Season ), TimeHelpers.TimeFormat.Dynamic );
                string collectionString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Quarry ), prospectTime );
                string collectionString2 = "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade4_Quarry ), cell.ActiveExtractions.Count, cell.ActiveActionsLimit );
                collectionString += collectionString2;
                string miningTime = UIManager.FormatTimePartial( cell.Structure.ExtractionTime( ClientRealmState.Season, GridCellType.StoneDeposit ), TimeHelpers.TimeFormat.Dynamic );
                // Stone and silver yields are multiplied by ten, while coal and gold are shown
                // unscaled, in that argument order.
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade2_Quarry ), miningTime,
                                                                   ClientRealmState.GetStructureSetup( GridCellType.StoneDeposit ).TierExtractionValue( cell.Tier ) * 10,
                                                                   ClientRealmState.GetStructureSetup( GridCellType.CoalDeposit ).TierExtractionValue( cell.Tier ),
                                                                   ClientRealmState.GetStructureSetup( GridCellType.SilverDeposit ).TierExtractionValue( cell.Tier ) * 10,
                                                                   ClientRealmState.GetStructureSetup( GridCellType.GoldDeposit ).TierExtractionValue( cell.Tier ) );
                ShowSection( info, collectionString ); 
            }

            /// <summary>
            /// Shows active cattle collections against the limit, the trading line and the skinning
            /// line, then the tracking note.
            /// </summary>
            private void UpdateCattleFarmInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                // Counts the farm's active cattle collections against its active action limit.
                var collectionString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_CattleFarm ), cell.ActiveCattleFarmCollections.Count, cell.ActiveActionsLimit );
                MobileSetup mobileSetup = ClientRealmState.GetMobileSetup( MobileType.Cattle );
                // Trade yield is the tier value times the seasonal modifier, truncated to int,
                // then times ten. The gold chance is the base chance times tier + 1; for example,
                // 5 at tier 2 gives 15.
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade2_CattleFarm ),
                                                                   UIManager.FormatTimePartial( mobileSetup.GrazerCollectionSeconds( GrazerActionType.Trade ), TimeHelpers.TimeFormat.Single ),
                                                                   (int) ( mobileSetup.TierCollectionValue( GrazerActionType.Trade, cell.Tier ) * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Trade ) ) * 10,
                                                                   ( ClientRealmState.GetStructureSetup( GridCellType.CattleFarm ).CattleTradingGoldChance * ( cell.Tier + 1 ) ) );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade3_CattleFarm ),
                                                                   UIManager.FormatTimePartial( mobileSetup.GrazerCollectionSeconds( GrazerActionType.Skin ), TimeHelpers.TimeFormat.Single ),
                                                                   (int) ( mobileSetup.TierCollectionValue( GrazerActionType.Skin, cell.Tier ) * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Skin ) ) );
                
                ShowSection( info, collectionString );
                ShowTrackingInfo();
            }

            /// <summary>
            /// Shows active sheep collections against the limit, the shearing line and the
            /// butchering line, then the tracking note.
            /// </summary>
            private void UpdateSheepFarmInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string collectionString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_SheepFarm ), cell.ActiveSheepFarmCollections.Count, cell.ActiveActionsLimit );
                MobileSetup mobileSetup = ClientRealmState.GetMobileSetup( MobileType.Sheep );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade2_SheepFarm ),
                                                                   UIManager.FormatTimePartial( mobileSetup.GrazerCollectionSeconds( GrazerActionType.Shear ), TimeHelpers.TimeFormat.Single ),
                                                                   (int) ( mobileSetup.TierCollectionValue( GrazerActionType.Shear, cell.Tier ) * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Shear ) ) );
                // Butchering yield is truncated and then multiplied by ten; shearing yield above
                // is only truncated.
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade3_SheepFarm ),
                                                                   UIManager.FormatTimePartial( mobileSetup.GrazerCollectionSeconds( GrazerActionType.Butcher ), TimeHelpers.TimeFormat.Single ),
                                                                   (int) ( mobileSetup.TierCollectionValue( GrazerActionType.Butcher, cell.Tier ) * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Butcher ) ) * 10 );

                ShowSection( info, collectionString );
                ShowTrackingInfo();
            }

            /// <summary>
            /// Same layout as the woodcutter: normal collections and limit, crop collection time
            /// and yield at the farm's tier, rushed count and maximum, rushed yield. Then the
            /// tracking note.
            /// </summary>
            private void UpdateFarmInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string collectionString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Farm ), cell.GetActiveCollectionCount( false ), cell.ActiveActionsLimit );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade2_Farm ),
                                                                   UIManager.FormatTimePartial( ClientRealmState.GetStructureSetup( GridCellType.Crop ).CollectSeconds, TimeHelpers.TimeFormat.Single ),
                                                                   ( ClientRealmState.GetStructureSetup( GridCellType.Crop ).TierCollectionValue( cell.Tier, false ) * 10 ) );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade3_Farm ), cell.GetActiveCollectionCount( true ),
                                                                   cell.Structure.GetCapabilityAreaCells( true ).Count + cell.GetActiveCollectionCount( true ) );
                collectionString += "\n<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade4_Farm ),
                                                                   UIManager.FormatTimePartial( ClientRealmState.GetStructureSetup( GridCellType.Crop ).RushedCollectionSeconds, TimeHelpers.TimeFormat.Dynamic ),
                                                                   ( ClientRealmState.GetStructureSetup( GridCellType.Crop ).TierCollectionValue( cell.Tier, true ) * 10 ) );
                ShowSection( info, collectionString );
                ShowTrackingInfo();
            }

            /// <summary>
            /// A church shows its name with tier stars and the battle-order section. The order
            /// section appears only when the structure has an active power.
            /// </summary>
            private void UpdateChurchInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                PowerType power = cell.Structure.GetPower();
                // None hides the battle-order section; any other power fills it with name,
                // description and icon.
                ShowPowerSection( power != PowerType.None, power );
            }

            /// <summary>
            /// Formats the houses text with the mansions setup's skilled-worker chance.
            /// </summary>
            private void UpdateMansionsInfo()
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string workerString = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info1_Houses ),
                                                     ClientRealmState.GetStructureSetup( GridCellType.Mansions ).SkilledWorkerChance );
                ShowSection( info, workerString );
            }

            private void UpdateHousesInfo()
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string workerString = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info1_Houses ),
                                                     ClientRealmState.GetStructureSetup( GridCellType.Houses ).SkilledWorkerChance );
                ShowSection( info, workerString );
            }

            private void UpdateSlumsInfo()
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string workerString = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info1_Slums ),
                                                     ClientRealmState.GetStructureSetup( GridCellType.Slums ).SkilledWorkerChance );
                ShowSection( info, workerString );
            }

            /// <summary>
            /// Shows the tavern yield, then a skilled-worker bonus section that is grey unless the
            /// tavern is fully skilled. A fully staffed tavern with a positive gold amount also
            /// gets a travellers bonus section.
            /// </summary>
            private void UpdateTavernInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string workerString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Tavern ), ( cell.TierCollectionValue( cell.Tier, false ) * 10 ) );
                
                ShowSection( info, workerString );
                
                info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_SkilledWorkerBonus );
                workerString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_SkilledBonus_Tavern ), (int) ( ClientRealmState.TownVendorFullSkilledWorkersBonus( GridCellType.Tavern ) * 100.0f ) );
                // The bonus factor is scaled to a whole percentage: 0.25 becomes 25. The section
                // is white only when fully skilled.
                ShowSection( info, workerString, cell.IsFullySkilled ? Color.white : Color.gray );
                
                // The gold and patron chance come from the structure for the cell's tier, through
                // an out parameter.
                if ( cell.IsFullyStaffed )
                {
                    int goldAmount;
                    int patronPercentage = cell.Structure.TavernProductionGoldChancePercent( cell.Tier, out goldAmount );

                    if ( goldAmount > 0 )
                    {
                        info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_TravellersBonus );
                        workerString = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_TravellersBonus_Tavern ), goldAmount, patronPercentage );
                        ShowSection( info, workerString );
                    }
                }
            }

            /// <summary>
            /// Shows the blacksmith yield, then a skilled-worker bonus section with two lines: the
            /// full-skill bonus percentage and the total crafting speed-up. The section is grey
            /// unless the cell is fully skilled.
            /// </summary>
            private void UpdateBlacksmithInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                string workerString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade1_Blacksmith ), ( cell.TierCollectionValue( cell.Tier, false ) * 10 ) );
                ShowSection( info, workerString );
                
                info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_SkilledWorkerBonus );
                // Total speed-up is (skilled workers required + workers required) × the
                // per-craftsman speed-up. For example, (2 + 1) × 5 = 15. It reads m_cell rather
                // than the cell passed in.
                int totalCraftsmanSpeedUp = ( m_cell.SkilledWorkersRequired + m_cell.WorkersRequired ) * ClientRealmState.BattleSystemSettings.CraftingSettings.CraftsmanSpeedup;
                workerString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_SkilledBonus1_Blacksmith ), (int) ( ClientRealmState.TownVendorFullSkilledWorkersBonus( GridCellType.Blacksmith ) * 100.0f ) ) + "\n<BULLET> " +
                               string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_SkilledBonus2_Blacksmith ), totalCraftsmanSpeedUp );

                ShowSection( info, workerString, cell.IsFullySkilled ? Color.white : Color.gray );
            }


            /// <summary>
            /// Markets show only the skilled-worker bonus section, with the full-skill bonus
            /// percent and the count of skilled workers across all markets, grey unless fully
            /// skilled.
            /// </summary>
            private void UpdateMarketInfo( ClientGridCell cell )
            {
                ShowNameSection( false );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_SkilledWorkerBonus );
                string workerString = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_SkilledBonus_Market), ClientRealmState.FullSkilledWorkersBonusPercent(GridCellType.Market),ClientRealmState.GlobalMarketsSkilledWorkerCount());
                ShowSection( info, workerString, cell.IsFullySkilled ? Color.white : Color.gray );

            }

            /// <summary>
            /// Shows castle walls against the tier limit, castle connections against tier + 1, and
            /// town workers against the maximum, shown with tier + 1.
            /// </summary>
            private void UpdateBaseInfo( ClientGridCell cell )
            {
                ShowNameSection( true );
                ShowPowerSection( false );

                string info = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Info );
                // The wall limit comes from the realm state for the castle's tier.
                string workerString = "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade2_Castle ), cell.TotalTownWallsCount, ClientRealmState.MaxCityWalls( cell.Tier ) ) + "\n";
                workerString += "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Upgrade3_Castle ), cell.CastleConnectionCountForTier, ( cell.Tier + 1 ) ) + "\n";
                workerString += "<BULLET> " + string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Castle_TotalWorkers ), cell.TownWorkerCount, cell.MaxTownWorkers, ( cell.Tier + 1 ) );
                ShowSection( info, workerString );
            }

            /// <summary>
            /// Adds the fixed tracking header and tip as one more section. The collecting buildings
            /// call it after their own section.
            /// </summary>
            private void ShowTrackingInfo()
            {
                string tracking = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_Tracking );
                string trackingTips = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Tracking );

                ShowSection( tracking, trackingTips );
            }

            /// <summary>
            /// Turns every compact block off except the chosen one. Each rebuild therefore also
            /// hides whichever block an earlier selection left showing.
            /// </summary>
            private void ShowMinimizedInfo( bool progressVisible )
            {
                MinizedInfoType infoType = MinimizedInfoType;

                // Visits TerrainHeight through VikingOutpostDetails; None and Count are the same
                // value and are never reached.
                for ( int i = 0; i < (int) MinizedInfoType.Count; ++i )
                {
                    ShowMinimizedInfoType( (MinizedInfoType) i, i == (int) infoType, progressVisible );
                }
            }

            /// <summary>
            /// Turns one compact block on or off by its kind. Only the castle block also takes the
            /// progress flag.
            /// </summary>
            private void ShowMinimizedInfoType( MinizedInfoType infoType, bool show, bool progressVisible )
            {
                switch ( infoType )
                {
                    case MinizedInfoType.TerrainHeight:
                        ShowTerrainHeight( show );
                        break;

                    case MinizedInfoType.ResourceCapacity:
                        ShowResourceCapacity( show );
                        break;

                    case MinizedInfoType.CollectionLimit:
                        ShowCollectionLimit( show );
                        break;

                    case MinizedInfoType.RecruitedUnit:
                        ShowRecruitedUnit( show );
                        break;

                    case MinizedInfoType.SelectedOrder:
                        ShowSelectedOrder( show );
                        break;

                    case MinizedInfoType.WorkerSlots:
                        ShowWorkerSlots( show );
                        break;

                    case MinizedInfoType.AvailableWorkersAndBuildings:
                        ShowAvailableWorkersAndBuildings( show, progressVisible );
                        break;

                    case MinizedInfoType.HerdSize:
                        ShowHerdSize( show );
                        break;
                    
                    case MinizedInfoType.VikingOutpostDetails:
                        ShowVikingOutpostDetails(show);
                        break;
                }
            }

            /// <summary>
            /// Has no widgets to toggle, so choosing this kind leaves every compact block hidden.
            /// </summary>
            private void ShowVikingOutpostDetails(bool show)
            {
            }

            /// <summary>
            /// Shows the selected herd's current and maximum size, each scaled by a per-grazer
            /// factor. Other grazer types use a factor of 1.
            /// </summary>
            private void ShowHerdSize( bool show )
            {
                Transform resourceCapacity = Transform.FindIncludingInactive( "11HerdSize" );

                NGUITools.SetActive( resourceCapacity.gameObject, show );

                if ( show )
                {
                    string title = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Header_HerdSize );
                    resourceCapacity.FindIncludingInactive( "HerdSizeTitle" ).GetComponent<UILabel>().text = title;

                    float mod;
                    
                    // The herd counts are scaled per grazer type. m_mobile is set here, since
                    // HerdSize is chosen only for a selected herd on a cell with grazers.
                    switch ( m_mobile.Grazer.GrazerType )
                    {
                        case GrazerType.Sheep:
                            mod = ClientRealm.ClientCreaturesMiscSettings.GrazerSheepMod;
                            break;

                        case GrazerType.Cattle:
                            mod = ClientRealm.ClientCreaturesMiscSettings.GrazerCattleMod;
                            break;

                        default:
                            mod = 1.0f;
                            break;
                    }

                    var text = resourceCapacity.FindIncludingInactive( "HerdSizeText" ).GetComponent<UILabel>();
                    // Both sizes are floats after scaling. For example, a group of 4 and a maximum
                    // of 8 with a factor of 2.5 show 10 and 20.
                    text.text = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Herd ), ( m_mobile.Grazer.GroupSize * mod ), ( m_mobile.Grazer.MaxGroupSize * mod ) );
                }
            }

            /// <summary>
            /// Fills the five slots in a fixed order: soldiers, assigned skilled workers with
            /// lifetime bars, empty skilled slots, assigned workers with lifetime bars, then empty
            /// slots for either kind up to five. With 1 soldier, 1 skilled, 3 skilled required and
            /// 1 worker, the slots read soldier, skilled, empty skilled, worker, empty either.
            /// </summary>
            private void ShowWorkerSlots(bool show)
            {
                SelectionItemWorkerRequirementDetails workerRequirementDetails = m_selectionItem?.WorkerRequirementDetails;
                
                // The block needs worker requirement details; without them the workers node is
                // hidden even when this kind is chosen.
                bool showType = show && workerRequirementDetails != null;

                NGUIHelpers.SetActive( m_workers.LocalTransform.gameObject, showType );

                if ( !showType )
                {
                    return;
                }

                // Hides slots past the total of required workers and required skilled workers
                // before the loops below assign sprites.
                DisableExcessIcons( workerRequirementDetails );

                int iconIndex = 0;

                // Every loop checks the slot index against the array, so counts above five are cut
                // off rather than overflowing.
                for ( int i = 0; i < m_cell.MilitaryWorkerCount; ++i )
                {
                    if ( iconIndex >= m_workers.Dudes.Length )
                    {
                        break;
                    }

                    UISprite dude = m_workers.Dudes[iconIndex];
                    UILabel textLabel = m_workers.Life[iconIndex];
                    UISlider slider = m_workers.Slider[iconIndex];

                    NGUIHelpers.SetActive( dude.gameObject, true );
                    NGUIHelpers.SetActive( textLabel.gameObject, false );
                    NGUIHelpers.SetActive( slider.gameObject, false );

                    UISprite spriteComponent = dude.GetComponent<UISprite>();
                    dude.spriteName = MilitaryWorkerSpriteName;
                    dude.GetComponent<UIButton>().isEnabled = true;

                    ++iconIndex;
                }

                // The i passed to the lifetime lookup counts only skilled workers, while iconIndex
                // also counts the soldiers before them.
                for ( int i = 0; i < m_cell.SkilledWorkersAssigned; ++i)
                {
                    if ( iconIndex >= m_workers.Dudes.Length )
                    {
                        break;
                    }

                    UISprite dude = m_workers.Dudes[iconIndex];
                    UILabel textLabel = m_workers.Life[iconIndex];
                    UISlider slider = m_workers.Slider[iconIndex];
                    UISprite foreground = m_workers.SliderForeground[iconIndex];

                    NGUIHelpers.SetActive( dude.gameObject, true );
                    NGUIHelpers.SetActive( textLabel.gameObject, false );
                    NGUIHelpers.SetActive( slider.gameObject, true );

                    // The bar shows the normalized remaining lifetime. The foreground colour
                    // blends from the depleted colour at 0 to the full colour at 1, so 0.25 sits a
                    // quarter of the way.
                    float sliderValue = workerRequirementDetails.SkilledWorkerTimeRemainingNormalized( i );
                    slider.value = sliderValue;
                    // Colours and brightness come from the realm's progress bar settings, the same
                    // ones used for worker lifetimes below.
                    foreground.color = Color.Lerp( ClientRealm.ProgressBarSettings.Depleted, ClientRealm.ProgressBarSettings.Full, sliderValue);
                    foreground.overbright = ClientRealm.ProgressBarSettings.Brightness; 

                    UISprite spriteComponent = dude.GetComponent<UISprite>();
                    dude.spriteName = SkilledSpriteName;
                    dude.GetComponent<UIButton>().isEnabled = true;

                    ++iconIndex;
                }

                // Starts from the slots already used, so soldiers and assigned skilled workers
                // count toward the required skilled total. With 3 required and 2 used, one empty
                // skilled slot follows.
                for (int i = iconIndex; i < workerRequirementDetails.RequiredSkilledWorkers; ++i)
                {
                    if ( iconIndex >= m_workers.Dudes.Length )
                    {
                        break;
                    }

                    UISprite dude = m_workers.Dudes[iconIndex];
                    UILabel textLabel = m_workers.Life[iconIndex];
                    UISlider slider = m_workers.Slider[iconIndex];

                    NGUIHelpers.SetActive( dude.gameObject, true );
                    NGUIHelpers.SetActive( textLabel.gameObject, false );
                    NGUIHelpers.SetActive( slider.gameObject, false );

                    UISprite spriteComponent = dude.GetComponent<UISprite>();
                    dude.spriteName = SkilledEmptySpriteName;
                    dude.GetComponent<UIButton>().isEnabled = false;

                    ++iconIndex;
                }

                // Assigned ordinary workers come after every skilled slot and use their own
                // lifetime index starting at zero.
                for ( int i = 0; i < m_cell.WorkersAssigned; ++i )
                {
                    if ( iconIndex >= m_workers.Dudes.Length )
                    {
                        break;
                    }

                    UISprite dude = m_workers.Dudes[iconIndex];
                    UILabel textLabel = m_workers.Life[iconIndex];
                    UISlider slider = m_workers.Slider[iconIndex];
                    UISprite foreground = m_workers.SliderForeground[iconIndex];

                    NGUIHelpers.SetActive( dude.gameObject, true );
                    NGUIHelpers.SetActive( textLabel.gameObject, false );
                    NGUIHelpers.SetActive( slider.gameObject, true );

                    float sliderValue = workerRequirementDetails.WorkerTimeRemainingNormalized( i );
                    slider.value = sliderValue;
                    foreground.color = Color.Lerp( ClientRealm.ProgressBarSettings.Depleted, ClientRealm.ProgressBarSettings.Full, sliderValue);
                    foreground.overbright = ClientRealm.ProgressBarSettings.Brightness;

                    UISprite spriteComponent = dude.GetComponent<UISprite>();
                    dude.spriteName = WorkerSpriteName;
                    dude.GetComponent<UIButton>().isEnabled = true;

                    ++iconIndex;
                }

                // Marks the remaining slots up to five as empty for either kind, with the button
                // disabled so they cannot be clicked.
                for ( int i = iconIndex; i < NumWorkerSlots; ++i)
                {
                    if ( iconIndex >= m_workers.Dudes.Length )
                    {
                        break;
                    }

                    UISprite dude = m_workers.Dudes[i];
                    UILabel textLabel = m_workers.Life[i];
                    UISlider slider = m_workers.Slider[i];

                    NGUIHelpers.SetActive( dude.gameObject, true );
                    NGUIHelpers.SetActive( textLabel.gameObject, false );
                    NGUIHelpers.SetActive( slider.gameObject, false );

                    UISprite spriteComponent = dude.GetComponent<UISprite>();
                    dude.spriteName = EitherEmptySpriteName;
                    dude.GetComponent<UIButton>().isEnabled = false;
                }
            }

            /// <summary>
            /// Shows town buildings against the maximum for the castle's tier. It also shows free
            /// skilled and ordinary worker counts, but only when work-force details exist and no
            /// progress timer is visible.
            /// </summary>
            private void ShowAvailableWorkersAndBuildings( bool show, bool progressVisible )
            {
                Transform resourceCapacity = Transform.FindIncludingInactive( "12CastleBuildings" );

                NGUITools.SetActive( resourceCapacity.gameObject, show );

                if ( show )
                {
                    string title = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_TownBuildings );
                    resourceCapacity.FindIncludingInactive( "CastleBuildingsTitle" ).GetComponent<UILabel>().text = title;

                    UILabel text = resourceCapacity.FindIncludingInactive( "CastleBuildingsText" ).GetComponent<UILabel>();

                    text.text = string.Format( m_cell.TownBuildingCount + " / " + ClientRealmState.MaxCitySize( m_cell.Tier ) ) + "\n";
                }

                SelectionItemWorkForceDetails workForceDetails = m_selectionItem?.WorkForceDetails;

                // The progress row and the free-worker readout are not shown together. A running
                // timer hides the readout even on a castle.
                bool showWorkForce = show && workForceDetails != null && !progressVisible;

                //don't show free workers if showing progress
                NGUIHelpers.SetActive( m_workForce.LocalTransform.gameObject, showWorkForce );

                if ( showWorkForce )
                {
                    m_workForce.LeftValue.text = workForceDetails.FreeSkilledWorkers.ToString();
                    m_workForce.RightValue.text = workForceDetails.FreeWorkers.ToString();
                }
            }

            /// <summary>
            /// Shows the name of the unit the barracks currently houses. Its rank is added after
            /// the name unless the unit is artillery or there is no unit.
            /// </summary>
            private void ShowRecruitedUnit( bool show )
            {
                Transform resourceCapacity = Transform.FindIncludingInactive( "08RecruitedUnit" );

                NGUITools.SetActive( resourceCapacity.gameObject, show );

                if ( show )
                {
                    string title = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_RecruitedUnit );
                    resourceCapacity.FindIncludingInactive( "RecruitedUnitTitle" ).GetComponent<UILabel>().text = title;

                    UILabel text = resourceCapacity.FindIncludingInactive( "RecruitedUnitText" ).GetComponent<UILabel>();
                    MilitaryConfig.Unit unit = m_cell.ResidentUnit;

                    string unitName = LanguageManager.GetLocalizedString( UnitTypeInfo.GetNameLocalizedStringID( unit != null ? m_cell.ResidentUnit.Type : UnitType.None ) );

                    // A missing unit looks up the name for UnitType.None and gets no rank.
                    if ( unit != null && !unit.IsArtillery )
                    {
                        unitName += " " + UIManager.GetRankString( unit.RankIndex, "<RANK0>" );
                    }

                    text.text = unitName;
                }
            }

            /// <summary>
            /// Shows the church's active order and its rank. The rank index is the power level
            /// minus one.
            /// </summary>
            private void ShowSelectedOrder( bool show )
            {
                Transform resourceCapacity = Transform.FindIncludingInactive( "09SelectedPower" );

                NGUITools.SetActive( resourceCapacity.gameObject, show );

                if ( show )
                {
                    string title = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_BattleOrder );
                    resourceCapacity.FindIncludingInactive( "SelectedPowerTitle" ).GetComponent<UILabel>().text = title;

                    UILabel text = resourceCapacity.FindIncludingInactive( "SelectedPowerText" ).GetComponent<UILabel>();
                    int power;
                    var activePower = m_cell.ActivePower( out power );
                    string powerName = LanguageManager.GetLocalizedString( PowerTypeInfo.GetNameLocalizedStringID( activePower ) );

                    if ( activePower != PowerType.None )
                    {
                        // For example, a power level of 2 gives rank index 1. None gets no rank
                        // text.
                        powerName += " " + UIManager.GetRankString( power - 1, "<RANK0>" );
                    }
                    
                    text.text = powerName;
                }
            }

            /// <summary>
            /// Shows active collection actions against the cell's limit as "active/limit".
            /// </summary>
            private void ShowCollectionLimit( bool show )
            {
                Transform resourceCapacity = Transform.FindIncludingInactive( "07CollectionLimit" );

                NGUITools.SetActive( resourceCapacity.gameObject, show );

                if ( show )
                {
                    string title = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Header_CollectionLimit );
                    resourceCapacity.FindIncludingInactive( "CollectionLimitTitle" ).GetComponent<UILabel>().text = title;
                    
                    // The false argument selects normal actions, so rushed actions are left out of
                    // this count.
                    int amount = m_cell.Structure.GetCellActiveCapabilityActions( false ).Count;

                    UILabel text = resourceCapacity.FindIncludingInactive( "CollectionLimitText" ).GetComponent<UILabel>();
                    string val = amount + "/" + m_cell.ActiveActionsLimit;

                    text.text = val;
                }
            }

            /// <summary>
            /// Shows how much of the resource remains. Extractable cells use their remaining count;
            /// other cells name their produced resource and show 0.
            /// </summary>
            private void ShowResourceCapacity( bool show )
            {
                Transform resourceCapacity = Transform.FindIncludingInactive( "10ResourceCapacity" );

                NGUITools.SetActive( resourceCapacity.gameObject, show );

                if ( show )
                {
                    // Extractable cells name their extractable resource, other cells their
                    // produced resource. Only extractable cells get a non-zero amount.
                    ResourceType resourceType = m_cell.IsExtractableType ? m_cell.ExtractableResource : m_cell.ProducedResource;
                    int amount = m_cell.IsExtractableType ? m_cell.ExtractableCount : 0;

                    // The title key is built from the resource name, so each resource type needs a
                    // matching "InfoPanel_Header_<name>Remaining" entry.
                    string localizedTitleString = "InfoPanel_Header_" + resourceType + "Remaining";
                    string title = LanguageManager.GetLocalizedString( localizedTitleString );
                    resourceCapacity.FindIncludingInactive( "ResourceCapacityTitle" ).GetComponent<UILabel>().text = title;
                    UILabel text = resourceCapacity.FindIncludingInactive( "ResourceCapacityText" ).GetComponent<UILabel>();

                    // These five resources show the count times ten. For example, 7 stone shows
                    // 70, while any other type shows the raw 7.
                    if ( resourceType == ResourceType.Food
                         || resourceType == ResourceType.Silver
                         || resourceType == ResourceType.Stone
                         || resourceType == ResourceType.Wood
                         || resourceType == ResourceType.Honour )
                    {
                        amount *= 10;
                    }
                    text.text = amount.ToString();
                }
            }

            /// <summary>
            /// Shows the localized height name for the selected cell's level, coloured by level.
            /// </summary>
            private void ShowTerrainHeight( bool show )
            {
                Transform terrainHeight = Transform.FindIncludingInactive( "06TerrainHeight" );

                NGUITools.SetActive( terrainHeight.gameObject, show );

                if ( show )
                {
                    string title = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_TerrainHeight );
                    terrainHeight.FindIncludingInactive( "TerrainHeightTitle" ).GetComponent<UILabel>().text = title;

                    UILabel text = terrainHeight.FindIncludingInactive( "TerrainHeightText" ).GetComponent<UILabel>();
                    string terrainString = LanguageManager.GetLocalizedString( ClientGridCell.GetLocalizedTerrainHeight( m_selectionItem.Cell.Level ) );
                    text.text = terrainString;

                    Color[] colors = ClientRealm.CellLevelColorsSettings.Colors;
                    // The level is clamped to the last colour: with five colours, level 7 uses
                    // index 4.
                    text.color = colors[Mathf.Min( colors.Length - 1, m_cell.Level )];
                }
            }

            /// <summary>
            /// Steps every worker pulse once and drops those that report they are finished.
            /// </summary>
            private void UpdateReplacedWorkerAnims()
            {
                // Iterates over a copy because entries are removed from the list inside the loop,
                // and changing a List while enumerating it with foreach throws.
                List<WorkerReplacementDetails> tempWorkerReplacementList = new List<WorkerReplacementDetails>(m_replacedWorkers);

                foreach ( WorkerReplacementDetails replacementDetails in tempWorkerReplacementList )
                {
                    bool isAtEnd = replacementDetails.UpdateHighlight( m_selectionItem );

                    if ( isAtEnd )
                    {
                        m_replacedWorkers.Remove( replacementDetails );
                    }
                }
            }

            /// <summary>
            /// Background clicks minimize this copy directly, without the swap that the tab click
            /// goes through.
            /// </summary>
            private void OnBackgroundMinimizeClicked( GameObject button )
            {
                // While a tutorial runs, the click is ignored so the layout stays as it is.
                if ( ClientRealmState.TutorialActive ) return;

                SetMinimized();
            }

            /// <summary>
            /// The default null argument lets the method be called without a clicked object.
            /// </summary>
            private void OnMinimizeClicked( GameObject button = null )
            {
                m_parentPanel.Minimize();
            }


            /// <summary>
            /// Switches to the compact layout: the maximized background and content go off, every
            /// section slot is hidden and the shared name row comes on. The rebuild then refills
            /// it.
            /// </summary>
            private void SetMinimized()
            {
                // Clearing m_cell makes MinimizedInfoType return None until UpdateSections or the
                // timer refresh sets it again.
                m_cell = null;

                NGUITools.SetActive( m_maximizedBackground.gameObject, false );
                NGUITools.SetActive( m_maximizedContentWidget.gameObject, false );
                NGUITools.SetActive( m_minimizedBackground.gameObject, true );

                foreach ( Section section in m_sections )
                {
                    NGUITools.SetActive( section.TitleTransform.gameObject, false );
                    NGUITools.SetActive( section.TextTransform.gameObject, false );
                }

                NGUITools.SetActive( m_sharedNameTransform.gameObject, true );

                NGUITools.SetActive( m_separator.gameObject, false );

                NGUITools.SetActive( m_separator.gameObject, false );

                // Both flags are set so the next frame rebuilds with the compact layout.
                m_isMinimized = true;
                m_settingUp = true;
            }

            /// <summary>
            /// Goes through the owning panel, which swaps to the other copy and sets it up
            /// maximized.
            /// </summary>
            private void OnMaximizeClicked( GameObject button = null )
            {
                m_parentPanel.Maximize();
            }

            /// <summary>
            /// Switches to the full layout and sets the content grid to stack variable-height items
            /// in reverse order. The next rebuild fills the sections.
            /// </summary>
            private void SetMaximized()
            {
                m_cell = null;

                NGUITools.SetActive( m_maximizedBackground.gameObject, true );
                NGUITools.SetActive( m_maximizedContentWidget.gameObject, true );
                NGUITools.SetActive( m_separator.gameObject, true );

                NGUITools.SetActive( m_minimizedBackground.gameObject, false );
                NGUITools.SetActive( m_sharedNameTransform.gameObject, false );

                // Re-applied on every switch so the grid always uses these settings when the next
                // rebuild repositions it.
                m_maximizedInfoGrid.enabled = true;
                m_maximizedInfoGrid.arrangement = UIGridExtended.Arrangement.VerticalVariableSizedItems;
                m_maximizedInfoGrid.invertOrder = true;

                m_isMinimized = false;
                m_settingUp = true;
            }

            /// <summary>
            /// Shows the name, with tier marks when asked. It takes slot 0 by raising the slot
            /// count, so ShowSection calls in the same rebuild start at slot 1. The minimized
            /// layout uses the shared name row instead of slot 0.
            /// </summary>
            private void ShowNameSection( bool showStars )
            {
                string tierDots = showStars ? UIManager.GetRankString( m_selectionItem.Cell.Tier, "<RANK0>" ) : string.Empty;
                string name = m_selectionItem.Name;

                // Takes a slot even in the minimized layout, where slot 0 itself is not written.
                m_sectionShowIndex = m_sectionsShown++;

                // In the minimized layout the shared row gets the name, and the irrigated and
                // wetlands icons sit beside it.
                if ( m_isMinimized )
                {
                    NGUITools.SetActive( m_sharedNameTransform.gameObject, true );
                    m_sharedNameLabel.text = showStars ? name + " " + tierDots : name;
                    NGUITools.SetActive( m_minimizedNameIrrigatedIcon, ShowIrrigatedIcon(m_selectionItem.Cell) );
                    NGUITools.SetActive( m_minimizedNameWetlandsIcon, ShowWetlandsIcon(m_selectionItem.Cell) );
                }
                else
                {
                    NGUITools.SetActive( m_sharedNameTransform.gameObject, false );
                    NGUITools.SetActive( m_sections[0].TitleTransform.gameObject, true );
                    NGUITools.SetActive( m_sections[0].TextTransform.gameObject, true );

                    // Cells that are not ruined get the name with optional tier marks and a
                    // description from the cell or from the herd type. Ruined cells get only the
                    // plain name and the ruin description.
                    if ( !m_selectionItem.Cell.IsRuined )
                    {
                        m_sections[0].SetTitle( showStars ? name + " " + tierDots : name );
                        m_sections[0].SetDescriptionText( m_mobile == null ? GetCellDescriptionText( m_selectionItem.Cell ) : GetMobilesDescriptionText( m_mobile.Type ), Color.white );
                    }
                    else
                    {
                        m_sections[0].SetTitle( name );
                        m_sections[0].SetDescriptionText( GetCellDescriptionText( m_cell ), Color.white );
                    }

                    NGUITools.SetActive( m_maximizedNameIrrigatedIcon, ShowIrrigatedIcon(m_selectionItem.Cell) );
                    NGUITools.SetActive( m_maximizedNameWetlandsIcon, ShowWetlandsIcon(m_selectionItem.Cell) );
                }
            }
            


            /// <summary>
            /// Shows the wetlands icon only when the cell is wetted and is a crop, forest or stumps
            /// cell.
            /// </summary>
            private static bool ShowWetlandsIcon(ClientGridCell cell)
            {
                if ( !cell.IsWetted )
                {
                    return false;
                }

                return cell.IsCropType || cell.IsForestType || cell.IsStumpsType;
            }

            /// <summary>
            /// Shows the irrigated icon only when the cell holds no water, is irrigated, and is
            /// vegetation, barren or riverbed.
            /// </summary>
            private static bool ShowIrrigatedIcon( GridCell cell )
            {
                if ( cell.HasWater || !cell.IsIrrigated )
                {
                    return false;
                }

                if ( GridCellTypeInfo.IsVegetation( cell.CellType ) )
                {
                    return true;
                }

                return cell.CellType == GridCellType.Barren || cell.CellType == GridCellType.Riverbed;
            }

            /// <summary>
            /// Shows a message for the clicked worker slot. Soldiers get a fixed text, workers and
            /// skilled workers their remaining lifetime, and markets the number of exchanges left.
            /// </summary>
            private void OnWorkerDudeClicked( GameObject button )
            {
                string message;

                // The slot comes from the last character of the object name: "Dude3" gives 3 − 1 =
                // 2. It only works because the names run Dude1..Dude5.
                int id = int.Parse( button.name.Substring( button.name.Length - 1, 1 ) ) - 1;
                
                // Soldiers occupy the first slots, matching the order of ShowWorkerSlots.
                if (id < m_cell.MilitaryWorkerCount)
                {
                    //Militia
                    message = Client.Instance.LanguageManager.GetLocalizedString( LocalizedStringID.Soldier_Message_About );
                }
                else 
                {
                    int internalIndex = id;

                    // The skilled block ends at the larger of skilled required and soldiers plus
                    // assigned skilled. With 1 soldier, 3 required and 1 assigned skilled, it ends
                    // at 3: Dude2 (id 1) maps to skilled index 0 and Dude5 (id 4) to worker index
                    // 1.
                    int numSkilled = System.Math.Max(m_cell.SkilledWorkersRequired, m_cell.SkilledWorkersAssigned + m_cell.MilitaryWorkerCount);
                    bool isWorker = id >= numSkilled;

                    if (isWorker)
                    {
                        internalIndex -= System.Math.Max(m_cell.SkilledWorkersRequired, m_cell.SkilledWorkersAssigned + m_cell.MilitaryWorkerCount);
                    }
                    else
                    {
                        internalIndex -= m_cell.MilitaryWorkerCount;
                    }

                    // The lifetime list is chosen by the worker kind, and the internal index is
                    // relative to that list.
                    float timeRemaining = isWorker ? m_cell.WorkerLifetimes[internalIndex].TimeRemaining : m_cell.SkilledWorkerLifetimes[internalIndex].TimeRemaining;
                    string timeString = UIManager.FormatTimePartial( timeRemaining, TimeHelpers.TimeFormat.Dynamic );
                    
                    message = m_cell.IsMarket ? Client.Instance.LanguageManager.GetLocalizedString( LocalizedStringID.Market_Message_ExchangesLeft ) : 
                        Client.Instance.LanguageManager.GetLocalizedString( isWorker ? LocalizedStringID.Worker_Message_Age : LocalizedStringID.SkilledWorker_Message_Age );

                    var exchangeStyle = ClientRealmState.GetStructureSetup(GridCellType.Market).MarketExchangeWorkerAgeSeconds;
                    // Exchanges left are rounded up: (t + e − 1) / e with t = 250 and e = 100
                    // gives 3.49, cast to 3. Cells that are not markets use the formatted time.
                    message = m_cell.IsMarket ? string.Format( message, (int)((timeRemaining + exchangeStyle - 1) / exchangeStyle) ) : string.Format( message, timeString );
                }

				ClientRealmState.ShowMessage(message, false, 0.0f, true);
            }


            /// <summary>
            /// Draws the progress row. Without progress details it shows a centre icon and label
            /// for the cell's or herd's state; with details it shows the timer's left and right
            /// icons, the arrow slider, time remaining and an action label.
            /// </summary>
            private void ShowProgress( ClientGridCell cell, SelectionItemProgressDetails progressDetails = null )
            {
                // Resets the row to its centre-only layout and empties the slider before picking
                // an icon and label.
                if ( progressDetails == null )
                {
                    NGUIHelpers.SetActive( m_progress.LeftTransform.gameObject, false );
                    NGUIHelpers.SetActive( m_progress.RightTransform.gameObject, false );
                    NGUIHelpers.SetActive( m_progress.ArrowTransform.gameObject, false );
                    NGUIHelpers.SetActive( m_progress.CenterTransform.gameObject, true );
                    NGUIHelpers.SetActive( m_progress.IconLeft.gameObject, false );
                    NGUIHelpers.SetActive( m_progress.IconRight.gameObject, false );
                    NGUIHelpers.SetActive( m_progress.TimeRemaining.gameObject, false );
                    NGUIHelpers.SetActive( m_progress.ActionLabel.gameObject, true );
                    m_progress.Slider.value = 0.0f;

                    // A selected herd takes priority over the cell. It shows the herd icon and
                    // either migrating or the default grazing text.
                    if ( m_mobile != null )
                    {
                        NGUITools.SetActive( m_progress.IconFilterCenter.gameObject, false );
                        m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName( GetCenterIcon( m_mobile.Type ) );

                        m_progress.CenterLabel.text = m_mobile.MovingBetweenCells ? LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Migrating) : GetCellDefaultString( m_mobile.Type );
                    }
                    else if ( cell != null )
                    {
                        // Castles hide the centre too and return, so they show no progress row at
                        // all when no timer is running.
                        if ( cell.IsCastle )
                        {
                            NGUIHelpers.SetActive( m_progress.CenterTransform.gameObject, false );
                            return;
                        }
                        else if ( cell.IsVikingOutpost )
                        {
                            m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName( IconType.VikingBarracks );

                        }
                        else
                        {
                            // Icon order: ruins or burst dam, then open water as a water source or
                            // water/ice depending on winter and sea connection, then sea-connected
                            // cells without a structure, and the cell's own icon otherwise.
                            if (cell.Structure != null && cell.IsRuined)
                            {
                                m_progress.IconCenter.spriteName = cell.IsDam ? IconTypeInfo.GetIconSpriteName(IconType.DamBurst) : IconTypeInfo.GetIconSpriteName( IconType.BuildingRuin );
                            }
                            else if (cell.Structure == null && cell.HasWater)
                            {
                                IconType icon;
                                if (cell.IsWaterSource)
                                {
                                    icon = IconType.WaterSource;
                                }
                                else
                                {
                                    icon = ClientRealmState.Season == SeasonType.Winter && !cell.IsConnectedToSea  ? IconType.Ice : IconType.Water; //Show different icons in winter
                                }

                                m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName(icon);
                            }
                            else if (cell.Structure == null && cell.IsConnectedToSea)
                            {
                                m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName( IconType.Water );
                            }
                            else
                            {
                                m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName( cell, cell.HasWater, cell.IsWetted, cell.ExtractableResource );
                            }
                        }
                        // Frozen structures are always overlaid. In winter, harbours on water,
                        // crops, grass, trees, water sources and stumps are overlaid too.
                        bool showFrozenOverlay = cell.IsFrozenStructure || (ClientRealmState.Season == SeasonType.Winter &&
                                                                            ( (cell.HasWater && cell.IsHarbour) ||(( cell.IsCropType || cell.IsGrass || cell.IsTreeType || cell.IsWaterSource))  || cell.IsStumpsType ));

                        NGUITools.SetActive( m_progress.IconFilterCenter.gameObject, showFrozenOverlay );
                        
                        // The label uses the first matching state: frozen, ruined (empty), turning
                        // to ruin, flooded outside winter, dried-up harbour, needs workers, idle,
                        // disconnected cattle farm, and the cell type's default text otherwise.
                        if ( showFrozenOverlay )
                        {
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Frozen);
                        }
                        else if ( cell.HasStructure && cell.IsRuined )
                        {
                            m_progress.CenterLabel.text = string.Empty;
                        }
                        else if ( cell.HasStructure && cell.IsBeingRuined )
                        {
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_TurnToRuin );
                        }
                        else if ( cell.HasStructure && cell.IsFlooded && !cell.IsRuined && ClientRealmState.Season != SeasonType.Winter )
                        {
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Progress_Flooding );
                        }
                        else if ( cell.HasStructure && cell.IsHarbour && !cell.HasWater )
                        {
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_DriedUp );
                        }
                        else if ( cell.HasStructure && cell.RequiresPopulating && !cell.IsFullyStaffed && !cell.IsBeingRuined )
                        {
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_RequiresWorkers );
                        }
                        else if (cell.ShowIdle)
                        {
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Idle );
                        }
                        else if ( m_cell.IsCattleFarm && !m_cell.HasConnectedPathNeighbours )
                        {
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Disconnected );
                        }
                        else
                        {
                            m_progress.CenterLabel.text = GetCellDefaultString( cell.CellType );
                        }
                    }
                    else
                    {
                        m_progress.CenterLabel.text = string.Empty;
                    }
                }
                else
                {
                    // A frozen structure counts as frozen only while it is not being cleared,
                    // ruined or demolished and is not locked by an invader.
                    bool isFrozenStructure = m_cell.IsFrozenStructure && !m_cell.IsBeingCleared && !m_cell.IsBeingRuined && !m_cell.IsBeingDemolished && !m_cell.HasInvaderLock;

                    // Frozen timer types also make the whole state frozen, which hides the time
                    // and overlays both icons.
                    bool isFrozenState = isFrozenStructure || IsFrozenProgressType( progressDetails.GameTimerType );

                    string leftIconName;
                    string rightIconName;

                    GetProgressIconNames( out leftIconName, out rightIconName, progressDetails.GameTimerType, progressDetails.IsRushed, ClientRealmState.Season == SeasonType.Winter );

                    // A flooded cell that is planting crops or trees drops the timer layout and
                    // shows only the target icon with the flooding label.
                    if ( m_cell.IsFlooded )
                    {
                        if ( progressDetails.GameTimerType == GameTimerType.PlantingCrops || progressDetails.GameTimerType == GameTimerType.PlantingTrees )
                        {
                            NGUIHelpers.SetActive( m_progress.LeftTransform.gameObject, false );
                            NGUIHelpers.SetActive( m_progress.RightTransform.gameObject, false );
                            NGUIHelpers.SetActive( m_progress.ArrowTransform.gameObject, false );
                            NGUIHelpers.SetActive( m_progress.CenterTransform.gameObject, true );
                            NGUIHelpers.SetActive( m_progress.IconLeft.gameObject, false );
                            NGUIHelpers.SetActive( m_progress.IconRight.gameObject, false );
                            NGUIHelpers.SetActive( m_progress.TimeRemaining.gameObject, false );
                            NGUIHelpers.SetActive( m_progress.ActionLabel.gameObject, false );

                            m_progress.IconCenter.spriteName = rightIconName;
                            m_progress.CenterLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Progress_Flooding );
                            return;
                        }
                    }

                    // Switches to the timer layout: left and right icons with the arrow between
                    // them and the centre hidden.
                    NGUIHelpers.SetActive( m_progress.LeftTransform.gameObject, true );
                    NGUIHelpers.SetActive( m_progress.RightTransform.gameObject, true );
                    NGUIHelpers.SetActive( m_progress.ArrowTransform.gameObject, true );
                    NGUIHelpers.SetActive( m_progress.CenterTransform.gameObject, false );
                    NGUIHelpers.SetActive( m_progress.IconLeft.gameObject, true );
                    NGUIHelpers.SetActive( m_progress.IconRight.gameObject, true );
                    // Time remaining is hidden while frozen, since the timer does not run down
                    // then.
                    NGUIHelpers.SetActive( m_progress.TimeRemaining.gameObject, !isFrozenState );
                    NGUIHelpers.SetActive( m_progress.ActionLabel.gameObject, true );

                    bool filterLeftState = isFrozenState;
                    NGUITools.SetActive( m_progress.IconFilterLeft.gameObject, filterLeftState );

                    // The right icon is also overlaid while breaking ice or while sheep are
                    // freezing, even when the state itself is not frozen.
                    bool filterRightState = isFrozenState || progressDetails.GameTimerType == GameTimerType.BreakingIce || progressDetails.GameTimerType == GameTimerType.SheepFreezing;
                    NGUITools.SetActive( m_progress.IconFilterRight.gameObject, filterRightState );

                    m_progress.IconLeft.spriteName = leftIconName;
                    m_progress.IconRight.spriteName = rightIconName;
                    m_progress.TimeRemaining.text = progressDetails.TimeRemainingText;
                    // The slider follows the timer's normalized value from the details.
                    m_progress.Slider.value = progressDetails.TimerNormal;
                    // The bar colour depends on the seconds remaining and on whether the state is
                    // frozen.
                    m_progress.SliderSprite.color = KingdomsClient.ClientRealmState.ProgressBarColor( ClientRealm.RealmUISettings, progressDetails.SecondsRemaining, isFrozenState );

                    // The action label uses the first matching state: turning to ruin, frozen,
                    // flooded outside winter, needs workers, dried-up harbour after a rushed
                    // upgrade, and the text for the timer type otherwise.
                    if ( cell.Structure != null && cell.IsBeingRuined && !cell.IsBeingDemolished && !cell.IsBeingCleared )
                    {
                        m_progress.ActionLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_TurnToRuin );
                    }
                    else if ( cell.IsFrozenStructure && !cell.IsBeingRuined && !cell.IsBeingDemolished && !cell.IsBeingCleared && !m_cell.HasInvaderLock)
                    {
                        m_progress.ActionLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Frozen );
                    }
                    else if ( cell.Structure != null && cell.IsFlooded && !cell.IsRuined && !cell.IsBeingCleared && !cell.IsBeingDemolished && ClientRealmState.Season != SeasonType.Winter )
                    {
                        m_progress.ActionLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Progress_Flooding );
                    }
                    else
                    {
                        bool wasRushed;

                        // Needs workers only for a structure that is none of these: upgrading,
                        // fully staffed, under construction, being ruined or already ruined,
                        // demolished or cleared.
                        if ( cell.Structure != null && cell.RequiresPopulating && !cell.IsBeingUpgraded( out wasRushed ) && !cell.IsFullyStaffed && !cell.IsBeingConstructed && !cell.IsBeingRuined && !cell.IsRuined
                             && !cell.IsBeingDemolished && !cell.IsBeingCleared )
                        {
                            m_progress.ActionLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_RequiresWorkers );
                        }
                        else if ( cell.IsHarbour && cell.IsBeingUpgraded( out wasRushed ) && wasRushed && !cell.HasWater )
                        {
                            m_progress.ActionLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_DriedUp );
                        }
                        else
                        {
                            string progressString = GetProgressTypeString( progressDetails.GameTimerType, progressDetails.IsRushed );
                            m_progress.ActionLabel.text = progressString;
                        }
                    }
                }
            }

            /// <summary>
            /// The six timer types that stand for growth paused by frost. They match the frozen
            /// cases in GetProgressTypeString.
            /// </summary>
            private static bool IsFrozenProgressType( GameTimerType gameTimerType )
            {
                switch ( gameTimerType )
                {
                    case GameTimerType.DirtFrozen:
                    case GameTimerType.StumpsFrozen:
                    case GameTimerType.GrassFrozen:
                    case GameTimerType.OakFrozen:
                    case GameTimerType.PineFrozen:
                    case GameTimerType.CropFrozen:
                        return true;

                    default:
                        return false;
                }
            }

            /// <summary>
            /// Fills the battle-order section with the power's name and description, its icon on
            /// larger screens, and all three stars hidden. It is hidden in the minimized layout or
            /// when no selected cell exists.
            /// </summary>
            private void ShowPowerSection( bool show, PowerType power = 0 )
            {
                // The section is turned off explicitly on each of these paths, because it is not
                // one of the slots that HideUnusedSections manages.
                if ( !show || m_isMinimized || m_selectionItem == null || m_selectionItem.Cell == null )
                {
                    NGUITools.SetActive( m_specialInfoSection.TitleTransform.gameObject, false );
                    NGUITools.SetActive( m_specialInfoSection.TextTransform.gameObject, false );
                    return;
                }

                NGUITools.SetActive( m_specialInfoSection.TitleTransform.gameObject, true );
                NGUITools.SetActive( m_specialInfoSection.TextTransform.gameObject, true );

                string title = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_BattleOrder );
                string separator = LanguageManager.GetLocalizedString( LocalizedStringID.Miscellaneous_ColonSeparator );
                string description = GamePanelManager.GetPowerName( power ) + separator + GamePanelManager.GetPowerDescriptionText( power );
                m_specialInfoSection.SetTitle( title );
                m_specialInfoSection.SetDescriptionText( description, Color.white );

                // Small screens hide the power icon, and the text then gets no leading blank
                // lines.
                bool showIcon = !Client.IsSmallScreen;
                NGUITools.SetActive( m_specialInfoSection.Icon.gameObject, showIcon );
                m_specialInfoSection.Icon.spriteName = PowerTypeInfo.GetRealmPowerSpriteName( power );

                // All three stars are turned off on every call.
                for ( int i = 0; i < 3; ++i )
                {
                    NGUITools.SetActive( m_specialInfoSection.Stars[i].gameObject, false );
                }

                string finalDescription = description;

                // With the icon shown, the description is prefixed with two newlines and set
                // again, replacing the text set above.
                if ( showIcon )
                {
                    finalDescription = "\n\n" + finalDescription;
                }

                m_specialInfoSection.SetDescriptionText( finalDescription, Color.white );
            }


            /// <summary>
            /// The slot that ShowSection will fill next, the one at the current shown count. It is
            /// null once m_sectionShowIndex reaches the number of slots.
            /// </summary>
            private Section NextSection
            {
                get { return m_sectionShowIndex >= m_sections.Length ? null : m_sections[m_sectionsShown]; }
            }

            /// <summary>
            /// Fills the next free slot and counts it. The slot is hidden and not counted when
            /// minimized, when there is no selected cell, or when the title or text is empty, so a
            /// later call reuses the same slot.
            /// </summary>
            private void ShowSection( string titleText, IconType titleIcon, string text, bool centerAlignText, Color color )
            {
                // Slot choice comes from the count of visible slots, so hidden calls do not leave
                // gaps.
                m_sectionShowIndex = m_sectionsShown;

                if ( m_sectionShowIndex >= m_sections.Length )
                {
                    return;
                }

                Section section = m_sections[m_sectionShowIndex];

                // Empty title or text hides the slot; callers can pass an empty string to skip a
                // section without an extra check.
                if ( m_isMinimized || m_selectionItem == null || m_selectionItem.Cell == null || string.IsNullOrEmpty( titleText ) || string.IsNullOrEmpty( text ) )
                {
                    NGUITools.SetActive( section.TitleTransform.gameObject, false );
                    NGUITools.SetActive( section.TextTransform.gameObject, false );
                    // The colour is applied even to a hidden slot.
                    section.SetDescriptionTextColor( color );
                    return;
                }

                NGUITools.SetActive( section.TitleTransform.gameObject, true );
                NGUITools.SetActive( section.TextTransform.gameObject, true );

                // Centred text anchors at the bottom centre, other text at the bottom left.
                section.SetDescriptionTextPivot( centerAlignText ? UIWidget.Pivot.Bottom : UIWidget.Pivot.BottomLeft );
                section.SetTitle( titleText, titleIcon );
                section.SetDescriptionText( text, color );
                // Only filled slots raise the count that HideUnusedSections reads.
                ++m_sectionsShown;
            }

            /// <summary>
            /// These overloads fill in defaults: no icon, left-aligned and white unless a colour is
            /// passed.
            /// </summary>
            private void ShowSection( string titleText, IconType titleIcon, string text )
            {
                ShowSection( titleText, titleIcon, text, false, Color.white );
            }

            private void ShowSection( string titleText, string text )
            {
                ShowSection( titleText, IconType.None, text, false, Color.white );
            }

            private void ShowSection( string titleText, string text, Color color )
            {
                ShowSection( titleText, IconType.None, text, false, color );
            }

            /// <summary>
            /// Adds a centred terrain height section coloured by the selected cell's level, using
            /// the same localized text as the compact block.
            /// </summary>
            private void ShowTerrain()
            {
                // Indexes the colour table by level directly.
                Color color = ClientRealm.CellLevelColorsSettings.Colors[m_selectionItem.Cell.Level];
                string title = LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Header_TerrainHeight );
                string info = LanguageManager.GetLocalizedString( ClientGridCell.GetLocalizedTerrainHeight( m_selectionItem.Cell.Level ) );
                ShowSection( title, IconType.None, info, true, color );
            }

            /// <summary>
            /// Shows exactly the first m_sectionsShown slots and hides the rest.
            /// </summary>
            private void HideUnusedSections()
            {
                for ( int i = 0; i < MaxSections; ++i )
                {
                    NGUITools.SetActive( m_sections[i].TitleTransform.gameObject, i < m_sectionsShown );
                    NGUITools.SetActive( m_sections[i].TextTransform.gameObject, i < m_sectionsShown );
                }

                // No filled slot at all switches the copy to the minimized layout.
                if ( m_sectionsShown <= 0 )
                {
                    SetMinimized();
                }
            }
            
            /// <summary>
            /// Hides the icon and life label of every slot at or past the total required workers.
            /// For example, 2 workers plus 1 skilled required hides slots 3 and 4.
            /// </summary>
            private void DisableExcessIcons( SelectionItemWorkerRequirementDetails workerRequirementDetails )
            {
                UISprite workerDudeSprite;
                int index = 0;

                // Required ordinary and skilled workers together give the number of slots left
                // visible.
                int totalRequired = workerRequirementDetails.RequiredWorkers + workerRequirementDetails.RequiredSkilledWorkers;
                
                do
                {
                    if ( index > m_workers.Dudes.Length - 1 )
                    {
                        break;
                    }

                    workerDudeSprite = m_workers.Dudes[index];

                    if ( workerDudeSprite != null )
                    {
                        // Slots below the required total are left for ShowWorkerSlots to set.
                        if ( index >= totalRequired )
                        {
                            NGUIHelpers.SetActive( workerDudeSprite.gameObject, false );
                            NGUIHelpers.SetActive( m_workers.Life[index].gameObject, false );
                        }
                    }

                    ++index;
                }
                while ( workerDudeSprite != null );
            }

            /// <summary>
            /// Maps a timer type to the sprite names for its start and end icons. Types with no
            /// case leave both names empty.
            /// </summary>
            private static void GetProgressIconNames( out string leftIconName, out string rightIconName, GameTimerType gameTimerType, bool rushed, bool isWinter )
            {
                leftIconName = string.Empty;
                rightIconName = string.Empty;

                // Frozen types share the icons of their growing or converting counterparts; the
                // frozen look comes from the overlays set in ShowProgress.
                switch ( gameTimerType )
                {
                    case GameTimerType.Tracking:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Tracking );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.QuestionMark );
                        break;

                    case GameTimerType.HuntingBears:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.HuntingBears );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.CraftingMaterial );
                        break;

                    case GameTimerType.HuntingBoars:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.HuntingBoars );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Honour );
                        break;

                    case GameTimerType.HuntingWolves:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.HuntingWolves );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Gold );
                        break;

                    case GameTimerType.BuyingSheep:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Silver );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Sheep );
                        break;
                    
                    case GameTimerType.BuyingCattle:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Silver );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Cattle );
                        break;
                    
                    case GameTimerType.Constructing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.BuildingScaffolding );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Building );
                        break;

                    case GameTimerType.Upgrading:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.BuildingScaffolding );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Building );
                        break;

                    case GameTimerType.Demolishing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Building );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        break;

                    case GameTimerType.BeingExtinguished:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Exclamation );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Building );
                        break;

                    case GameTimerType.Burning:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Exclamation );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.BuildingRuin );
                        break;

                    case GameTimerType.Clearing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Clear );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        break;

                    case GameTimerType.BreakingIce:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Ice );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        break;

                    case GameTimerType.Ruining:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Building );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.BuildingRuin );
                        break;

                    case GameTimerType.Disrupted:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Exclamation );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Exclamation );
                        break;
                    
                    case GameTimerType.Smithing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Smithing );
                        rightIconName = IconTypeInfo.GetIconSpriteName( ResourceType.Silver );
                        break;
                    
                    case GameTimerType.Taverning:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Tavern );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.QuestionMark );
                        break;

                    case GameTimerType.Looting:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Looting );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.QuestionMark );
                        break;
                    
                    case GameTimerType.Raiding:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.UnderSiege );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.BuildingRuin );
                        break;
                    
                    case GameTimerType.SlumProducingWorker:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Slums );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.WorkerSlashSkilled );
                        break;
                    
                    case GameTimerType.HouseProducingWorker:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Houses );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.WorkerSlashSkilled );
                        break;
                    
                    case GameTimerType.MansionProducingWorker:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mansions );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.WorkerSlashSkilled );
                        break;
                    
                    case GameTimerType.PlantingCrops:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.WheatSprout );
                        break;
                    
                    case GameTimerType.PlantingTrees:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.TreeSprout );
                        break;
                    
                    case GameTimerType.BreedingSheep:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Sheep );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.SheepMax );
                        break;

                    case GameTimerType.BreedingCattle:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Cattle );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.CattleMax );
                        break;
                        
                    case GameTimerType.FarmSowing :
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.WheatSprout );
                        break;
                    
                    case GameTimerType.FarmHarvesting:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Harvesting );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Food );
                        break;
                    
                    case GameTimerType.CattleFarmSkinning:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Skinning );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Food );
                        break;
                    
                    case GameTimerType.CattleFarmButchering:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Butchering );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Food );
                        break;
                    
                    case GameTimerType.CattleFarmTrading:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Trading );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Honour );
                        break;
                    
                    case GameTimerType.SheepFarmShearing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Shearing );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.CraftingMaterial );
                        break;
                    
                    case GameTimerType.SheepFarmButchering:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Butchering );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Food );
                        break;
                    
                    case GameTimerType.WoodcutterFelling:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Felling );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Food );
                        break;
                    
                    case GameTimerType.QuarryMining:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Silver );
                        break;
                    
                    case GameTimerType.ChurchPledging:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.ChurchPickup );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Pledge );
                        break;
                    
                    case GameTimerType.Lowering:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.TerrainLower );
                        break;
                    
                    case GameTimerType.Raising:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.TerrainRaise );
                        break;
                    
                    case GameTimerType.Digging:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.TerrainLower );
                        break;
                    
                    case GameTimerType.Prospecting:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Excavating );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Digsite );
                        break;
                    
                    case GameTimerType.ExtractingStone:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Stone );
                        break;
                    
                    case GameTimerType.ExtractingSilver:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Silver );
                        break;
                    
                    case GameTimerType.ExtractingCraftingMaterial:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.CraftingMaterial );
                        break;
                    
                    case GameTimerType.ExtractingGold:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Gold );
                        break;
                    
                    case GameTimerType.ExploringTomb :
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mining );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.QuestionMark );
                        break;
                    
                    case GameTimerType.StumpsToGrass:
                    case GameTimerType.StumpsFrozen:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.TreeStump );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        break;
                    
                    case GameTimerType.DirtToGrass:
                    case GameTimerType.DirtFrozen:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Mud );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.WheatSprout );
                        break;
                    
                    case GameTimerType.GrassGrowing:
                    case GameTimerType.GrassFrozen:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.WheatSprout );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Grass );
                        break;
                    
                    case GameTimerType.OakGrowing:
                    case GameTimerType.OakFrozen:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.TreeSprout );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.OakTree );
                        break;
                    
                    case GameTimerType.PineGrowing:
                    case GameTimerType.PineFrozen:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.TreeSprout );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.PineTree );
                        break;
                    
                    case GameTimerType.CropGrowing:
                    case GameTimerType.CropFrozen:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.WheatSprout );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Wheat );
                        break;
                    
                    case GameTimerType.CropDecaying :
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Wheat );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.WheatDecayed );
                        break;
                    
                    case GameTimerType.FishBeingFished:
                        // In winter the fishing start icon is a fishing hut instead of a harbour.
                        leftIconName = IconTypeInfo.GetIconSpriteName( isWinter ? IconType.FishingHut : IconType.Harbour );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Food );
                        break;

                    case GameTimerType.TreesBeingFelled:
                        // Rushed felling and rushed harvesting use their own start icons.
                        leftIconName = rushed ? IconTypeInfo.GetIconSpriteName( IconType.RushedFelling ) : IconTypeInfo.GetIconSpriteName( IconType.Felling );
                        rightIconName = IconTypeInfo.GetIconSpriteName( ResourceType.Wood );
                        break;
                    
                    case GameTimerType.CattleBeingSkinned:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Skinning );
                        rightIconName = IconTypeInfo.GetIconSpriteName( ResourceType.CraftingMaterial );
                        break;

                    case GameTimerType.SheepBeingSheared:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Shearing );
                        rightIconName = IconTypeInfo.GetIconSpriteName( ResourceType.CraftingMaterial );
                        break;
                    
                    case GameTimerType.CattleBeingTraded:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Trading );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.QuestionMark );
                        break;
                    
                    case GameTimerType.SheepBeingButchered:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Butchering );
                        rightIconName = IconTypeInfo.GetIconSpriteName( ResourceType.Food );
                        break;
                    
                    case GameTimerType.CropBeingHarvested:
                        leftIconName = rushed ? IconTypeInfo.GetIconSpriteName( IconType.RushedHarvesting ) : IconTypeInfo.GetIconSpriteName( IconType.Harvesting );
                        rightIconName = IconTypeInfo.GetIconSpriteName( ResourceType.Food );
                        break;
                    
                    case GameTimerType.FullyGrownGrass:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Grass );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Grass );
                        break;
                    
                    case GameTimerType.FullyGrownOak :
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.OakTree );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.OakTree );
                        break;
                    
                    case GameTimerType.FullyGrownPine:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.PineTree );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.PineTree );
                        break;
                    
                    case GameTimerType.ReadyToHarvest:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Wheat );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Wheat );
                        break;

                    case GameTimerType.ReadyToFish:
                        leftIconName = IconTypeInfo.GetIconSpriteName( isWinter ? IconType.FishingHut : IconType.Harbour );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.None );
                        break;
                    
                    case GameTimerType.ReadyToStockSheep:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.SheepMax );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.SheepMax );
                        break;
                    
                    case GameTimerType.ReadyToStockCattle:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.CattleMax );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.CattleMax );
                        break;
                    
                    case GameTimerType.SheepGrazing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Sheep );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.SheepMax );
                        break;
                    
                    case GameTimerType.CattleGrazing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Cattle );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.CattleMax );
                        break;
                    
                    case GameTimerType.SheepFreezing:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.SheepSheard );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.SheepSheard );
                        break;
                    
                    case GameTimerType.SheepProducingWool:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.SheepSheard );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Sheep );
                        break;
                    
                    case GameTimerType.ClearingSheep:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Sheep );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Cross );
                        break;
                    
                    case GameTimerType.ClearingCattle:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Cattle );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Cross );
                        break;
                    
                    case GameTimerType.ExtractingNaturalFood:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.NaturalFood );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Food );
                        break;
                    
                    case GameTimerType.ExtractingNaturalSilver:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.NaturalSilver );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Silver );
                        break;
                    
                    case GameTimerType.ExtractingNaturalStone:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.NaturalStone );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Stone );
                        break;
                    
                    case GameTimerType.ExtractingNaturalWood:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.NaturalWood );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.Wood );
                        break;

                    case GameTimerType.FillingDam:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Dam );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.TerrainRaise );
                        break;
                    
                    case GameTimerType.CraftingItem:
                        leftIconName = IconTypeInfo.GetIconSpriteName( IconType.Smithing );
                        rightIconName = IconTypeInfo.GetIconSpriteName( IconType.CraftedItem );
                        break;

                }
            }

            /// <summary>
            /// Maps a timer type to its localized action label. Types with no case return an empty
            /// string, which leaves the label blank.
            /// </summary>
            private string GetProgressTypeString( GameTimerType gameTimerType, bool rushed )
            {
                switch ( gameTimerType )
                {
                    case GameTimerType.BuyingSheep:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepFarm_Progress_BuyingSheep );
                    
                    case GameTimerType.BuyingCattle:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_CattleFarm_Progress_BuyingCattle );
                    
                    case GameTimerType.Constructing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Construct_Progress_Constructing );

                    case GameTimerType.Demolishing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Demolish_Progress_Demolishing );

                    case GameTimerType.Upgrading:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Upgrading );

                    case GameTimerType.Disrupted:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Disconnected );

                    case GameTimerType.Clearing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Clear_Progress_Clearing );

                    case GameTimerType.BreakingIce:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Clear_Progress_BreakingIce );

                    case GameTimerType.Ruining:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_TurnToRuin );

                    case GameTimerType.Burning:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Progress_Burning );

                    case GameTimerType.BeingExtinguished:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Structure_Action_Extinguish );

                    case GameTimerType.PlantingCrops:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Sowing );

                    case GameTimerType.PlantingTrees:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_PlantingTrees );
                
                    case GameTimerType.BreedingSheep :
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_BreedingSheep );
                    
                    case GameTimerType.BreedingCattle:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_BreedingCattle );

                    case GameTimerType.DirtToGrass:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_TurnToGrass );

                    case GameTimerType.StumpsToGrass:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_TurningToMud );
                    
                    case GameTimerType.GrassGrowing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing );
                    
                    case GameTimerType.DirtFrozen:
                    case GameTimerType.StumpsFrozen:
                    case GameTimerType.GrassFrozen:
                    case GameTimerType.OakFrozen:
                    case GameTimerType.PineFrozen:
                    case GameTimerType.CropFrozen:
                        return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Frozen);
                    
                    case GameTimerType.OakGrowing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing );
                        
                    case GameTimerType.PineGrowing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing );
                    
                    case GameTimerType.CropGrowing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing );

                    case GameTimerType.CropDecaying:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Decaying );

                    case GameTimerType.SlumProducingWorker:
                    case GameTimerType.HouseProducingWorker:
                    case GameTimerType.MansionProducingWorker:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_HousingWorkers );
                    
                    case GameTimerType.Smithing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Blacksmith_Progress_Smithing );

                    case GameTimerType.Taverning:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_ServingPatrons );
                    
                    case GameTimerType.Looting:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Looting );
                    
                    case GameTimerType.Raiding:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_UnderSiege );

                    case GameTimerType.Lowering:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Lower_Progress_LoweringTerrain );

                    case GameTimerType.Raising:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Raise_Progress_RaisingTerrain );

                    case GameTimerType.Digging:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Digging );
                    
                    case GameTimerType.Prospecting:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Prospecting );
                    
                    case GameTimerType.ExtractingStone:
                    case GameTimerType.ExtractingSilver:
                    case GameTimerType.ExtractingCraftingMaterial:
                    case GameTimerType.ExtractingGold:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Quarry_Progress_Mining );
                    
                    case GameTimerType.ExploringTomb :
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Exploring );

                    case GameTimerType.TreesBeingFelled:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Woodcutter_Progress_RushChopping );
                    
                    case GameTimerType.CattleBeingSkinned:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_CattleFarm_Progress_Skinning );

                    case GameTimerType.SheepBeingSheared:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepFarm_Progress_Shearing );
                    
                    case GameTimerType.CattleBeingTraded:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_CattleFarm_Progress_Trading );
                    
                    case GameTimerType.SheepBeingButchered:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepFarm_Progress_Butchering );

                    case GameTimerType.FishBeingFished:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Fishing );
                    
                    case GameTimerType.FishBeingTrawled:
                        return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Trawling);
                    
                    // Rushed harvesting has its own label; unrushed harvesting shares the farm
                    // harvesting text.
                    case GameTimerType.CropBeingHarvested:
                        return rushed
                                   ? LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Farm_Progress_RushHarvesting )
                                   : LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Farm_Progress_Harvesting );

                    case GameTimerType.FarmSowing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Sowing );
                
                    case GameTimerType.FarmHarvesting:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Farm_Progress_Harvesting );

                    case GameTimerType.CattleFarmSkinning:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_CattleFarm_Progress_Skinning );

                    case GameTimerType.CattleFarmButchering:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepFarm_Progress_Butchering );
                    
                    case GameTimerType.CattleFarmTrading:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_CattleFarm_Progress_Trading );
                    
                    case GameTimerType.SheepFarmShearing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepFarm_Progress_Shearing );
                    
                    case GameTimerType.SheepFarmButchering:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepFarm_Progress_Butchering );
                    
                    case GameTimerType.WoodcutterFelling:
                        return string.Empty;
                
                    case GameTimerType.QuarryMining:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Quarry_Progress_Mining );
                    
                    case GameTimerType.ChurchPledging :
                        return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Pledging);

                    case GameTimerType.SheepGrazing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepCattle_Grazing );
                    
                    case GameTimerType.SheepFreezing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Sheep_Freezing );

                    case GameTimerType.CattleGrazing:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepCattle_Grazing );
                    
                    case GameTimerType.FullyGrownGrass :
                        return string.Empty;
                    
                    case GameTimerType.FullyGrownOak:
                    case GameTimerType.FullyGrownPine:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Ready_Trees );
                    
                    case GameTimerType.ReadyToHarvest:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_FullyGrown );
                    
                    case GameTimerType.ReadyToFish:
                        return "Localize \"Ready to catch\"";
                    
                    case GameTimerType.ReadyToStockSheep:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Ready_Sheep );

                    case GameTimerType.ReadyToStockCattle:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Ready_Cattle );
                    
                    case GameTimerType.SheepProducingWool:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepFarm_Progress_Growing );

                    case GameTimerType.ClearingSheep:
                    case GameTimerType.ClearingCattle:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Clear_Progress_Clearing );
                    
                    case GameTimerType.ExtractingNaturalFood:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Hunting );
                    
                    case GameTimerType.ExtractingNaturalSilver:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Collecting );
                    
                    case GameTimerType.ExtractingNaturalStone:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Gathering );
                    
                    case GameTimerType.ExtractingNaturalWood:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_Gathering );

                    case GameTimerType.FillingDam:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Progress_FillingDam );
                    
                    case GameTimerType.CraftingItem:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Crafting );
                    
                    case GameTimerType.Tracking:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Progress_Tracking );
                    
                    case GameTimerType.HuntingBears:
                    case GameTimerType.HuntingBoars:
                    case GameTimerType.HuntingWolves:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Progress_Hunting );
                }

                // Reached by every timer type not listed above.
                return string.Empty;
            }


            /// <summary>
            /// Sheep and cattle map to their icons; any other mobile gets IconType.None.
            /// </summary>
            private IconType GetCenterIcon( MobileType mobileType )
            {
                switch ( mobileType )
                {
                    case MobileType.Sheep:
                        return IconType.Sheep;

                    case MobileType.Cattle:
                        return IconType.Cattle;

                    default:
                        return IconType.None;
                }
            }

            /// <summary>
            /// Idle text for grown forests and crops. Any other cell type gets an empty label.
            /// </summary>
            private string GetCellDefaultString( GridCellType cellType )
            {
                switch ( cellType )
                {
                    case GridCellType.PineForest:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Ready_Trees );

                    case GridCellType.DecidForest:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Ready_Trees );

                    case GridCellType.Crop:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_FullyGrown );

                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Sheep and cattle share the grazing text; any other mobile gets an empty label.
            /// </summary>
            private string GetCellDefaultString( MobileType mobileType )
            {
                switch ( mobileType )
                {
                    case MobileType.Sheep:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepCattle_Grazing );

                    case MobileType.Cattle:
                        return LanguageManager.GetLocalizedString( LocalizedStringID.Infopanel_SheepCattle_Grazing );

                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Chooses the description in this order: ruins or burst dam first, then fish in
            /// winter, then open water and hidden fish, then a text by cell type. Unlisted types
            /// return an empty string, which ShowSection treats as no description.
            /// </summary>
            private string GetCellDescriptionText( ClientGridCell cell )
            {
                if ( cell.IsRuined )
                {
                    return cell.IsDam ? LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_BurstDam ) : LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Ruins );
                }
                else if ( cell.IsFish && !cell.IsHiddenFish && ClientRealmState.Season == SeasonType.Winter )
                {
                    return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_FishingShed );
                }
                else if ( cell.HasWater && ( cell.IsClearType || cell.IsHiddenFish ) )
                {
                    if ( cell.IsWaterSource )
                    {
                        return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_WaterSource );
                    }
                    else if (ClientRealmState.Season == SeasonType.Winter && !cell.IsConnectedToSea )
                    {
                        return LanguageManager.GetLocalizedString(!cell.IsDeepWater ? LocalizedStringID.AdvInfoPanel_DeepIceBerg : LocalizedStringID.AdvInfoPanel_ShallowIceBerg);
                    }
                    else
                    {
                        return LanguageManager.GetLocalizedString(
                            !cell.IsDeepWater ? LocalizedStringID.AdvInfoPanel_DeepWater : LocalizedStringID.AdvInfoPanel_ShallowWater );
                    }
                }
                else
                {
                    // Each military building returns a header followed by bullet lines joined with
                    // newlines; the last bullet has no trailing newline.
                    switch ( cell.CellType )
                    {
                        case GridCellType.Clearing:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.InfoPanel_Clear_Progress_Clearing );

                        case GridCellType.Tomb:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Tomb );

                        // Barren ground and riverbeds are described as wetlands when wetted, and
                        // otherwise as fertile or barren soil.
                        case GridCellType.Barren :
                        case GridCellType.Riverbed:
                            return cell.IsWetted
                                       ? LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Wetlands )
                                       : LanguageManager.GetLocalizedString(cell.IsFertile ? LocalizedStringID.AdvInfoPanel_FertileSoil : LocalizedStringID.AdvInfoPanel_Info_Barren );

                        case GridCellType.StoneDeposit:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_StoneDeposit );

                        case GridCellType.CoalDeposit:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_CoalDeposit );

                        case GridCellType.SilverDeposit:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_SilverDeposit );

                        case GridCellType.GoldDeposit:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_GoldDeposit );

                        case GridCellType.Grass:
                            return LanguageManager.GetLocalizedString(cell.IsFertile ? LocalizedStringID.AdvInfoPanel_FertileMeadow : LocalizedStringID.AdvInfoPanel_Info_Meadow );

                        case GridCellType.PineForest:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_PineTrees );

                        case GridCellType.DecidForest:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_OakTrees );

                        case GridCellType.Tree:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_OakTrees );

                        case GridCellType.Crop:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Wheat );
                        
                        case GridCellType.Base:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Castle );

                        case GridCellType.Farm:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Farm );

                        case GridCellType.WoodCutter:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Woodcutter );

                        case GridCellType.Digsite:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Digsite );
                    
                        case GridCellType.Quarry:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Quarry );
                        
                        case GridCellType.DecidStumps :
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_TreeStumps );

                        case GridCellType.PineStumps :
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_TreeStumps );

                        case GridCellType.Ruins :
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Ruins );
                        
                        case GridCellType.Tavern:
                            return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Tavern);
                        
                        case GridCellType.Church:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Church );
                        
                        case GridCellType.Market:
                            return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Market );
                        
                        case GridCellType.Blacksmith:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Blacksmith );
                        
                        case GridCellType.Slums:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Slums );
                        
                        case GridCellType.Houses:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Houses );
                        
                        case GridCellType.Mansions:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Mansions );
                    
                        case GridCellType.SheepFarm :
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_SheepFarm );
                    
                        case GridCellType.CattleFarm:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_CattleFarm );
                    
                        // Barracks text is a header plus four bullets; the other military
                        // buildings follow the same pattern with their own counts.
                        case GridCellType.Barracks:
                            string barracksMessage = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Barracks) + "\n";
                            barracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Barracks) + "\n";
                            barracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_Barracks) + "\n";
                            barracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_Barracks) + "\n";
                            barracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info4_Barracks);
                            return barracksMessage;
                    
                        case GridCellType.VikingBarracks:
                            string vikingBarracksMessage = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_VikingBarracks) + "\n";
                            vikingBarracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_VikingBarracks) + "\n";
                            vikingBarracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_VikingBarracks) + "\n";
                            vikingBarracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_VikingBarracks) + "\n";
                            vikingBarracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info4_VikingBarracks) + "\n";
                            vikingBarracksMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info5_VikingBarracks);
                            return vikingBarracksMessage;
                    
                        case GridCellType.ArcheryRange:
                            string archeryRangeMessage = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_ArcheryRange) + "\n";
                            archeryRangeMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_ArcheryRange) + "\n";
                            archeryRangeMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_ArcheryRange) + "\n";
                            archeryRangeMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_ArcheryRange) + "\n";
                            archeryRangeMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info4_ArcheryRange);
                            return archeryRangeMessage;
                    
                        case GridCellType.Stables:
                            string stablesMessage = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Stable) + "\n";
                            stablesMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Stable) + "\n";
                            stablesMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_Stable) + "\n";
                            stablesMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_Stable);
                            return stablesMessage;
                    
                        case GridCellType.KnightsQuarters:
                            string knightsQuartersMessage = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_KnightsManor) + "\n";
                            knightsQuartersMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_KnightsManor) + "\n";
                            knightsQuartersMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_KnightsManor) + "\n";
                            knightsQuartersMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_KnightsManor);
                            return knightsQuartersMessage;
                    
                        case GridCellType.Workshop:
                            string workshopMessage = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Workshop) + "\n";
                            workshopMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Workshop) + "\n";
                            workshopMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_Workshop) + "\n";
                            workshopMessage += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_Workshop);
                            return workshopMessage;
                    
                        case GridCellType.Path:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Road );
                    
                        case GridCellType.TownWall:
                            return string.Empty;
                        case GridCellType.Dam:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Dam );

                        case GridCellType.Bridge:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Bridge );
                    
                        case GridCellType.Harbour:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Harbour );

                        case GridCellType.Fish:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Fish );
                    
                        case GridCellType.EnemyTowerBase:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_IncompleteWatchtower );

                        case GridCellType.EnemyTower:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Watchtower );

                        case GridCellType.BanditCamp:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_BanditCamp );

                        case GridCellType.InvaderCamp:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Invaders );
                    
                        case GridCellType.RaiderCamp:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Raiders );

                        case GridCellType.Raising:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_RaisingTerrain );

                        case GridCellType.Lowering:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_LoweringTerrain );

                        case GridCellType.Sand:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Sand );

                        case GridCellType.Sea:
                            return string.Empty;
                        
                        case GridCellType.NaturalFood:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Deer );
                        
                        case GridCellType.NaturalSilver:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_TravelingMerchant );
                        
                        case GridCellType.NaturalStone:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Boulders );
                        
                        case GridCellType.NaturalWood:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_DeadWood );

                        case GridCellType.HuntingBears:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Bears );
                    
                        case GridCellType.HuntingBoars:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Boar );

                        case GridCellType.HuntingWolves:
                            return LanguageManager.GetLocalizedString( LocalizedStringID.AdvInfoPanel_Info_Wolves );
                        
                        case GridCellType.VikingOutpost:
                            return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_VikingOutpost);
                    }
                }

                return string.Empty;
            }

            /// <summary>
            /// Sheep and cattle have descriptions; any other mobile type looks up
            /// LocalizedStringID.None.
            /// </summary>
            private string GetMobilesDescriptionText( MobileType mobileType )
            {
                LocalizedStringID localizedStringID = LocalizedStringID.None;

                switch ( mobileType )
                {
                    case MobileType.Sheep:
                        localizedStringID = LocalizedStringID.AdvInfoPanel_Info_Sheep;
                        break;

                    case MobileType.Cattle:
                        localizedStringID = LocalizedStringID.AdvInfoPanel_Info_Cattle;
                        break;
                }

                return LanguageManager.GetLocalizedString( localizedStringID);
            }

            /// <summary>
            /// Chooses the compact block for the current cell and herd. It gives None unless a
            /// non-ruined cell is set. A selected herd on a grazer cell gets the herd block; other
            /// cells use the table lookup, with terrain height for hidden fish and for water cells
            /// the table does not match.
            /// </summary>
            private MinizedInfoType MinimizedInfoType
            {
                get
                {
                    MinizedInfoType type = MinizedInfoType.None;

                    // Reads m_cell, so it only gives a useful answer after a rebuild or timer
                    // refresh has assigned the cell.
                    if ( m_cell != null && !m_cell.IsRuined )
                    {
                        // Both parts must hold: the cell has grazers and the selection is a herd.
                        // A herd on a cell without grazers falls through to the table.
                        if ( m_cell.HasGrazers && m_mobile != null )
                        {
                            type = MinizedInfoType.HerdSize;
                        }
                        else
                        {
                            // Stops at the first set that contains the type.
                            foreach ( KeyValuePair<MinizedInfoType, HashSet<GridCellType>> kvp in MinimizedInfoTypes )
                            {
                                if ( kvp.Value.Contains( m_cell.CellType ) )
                                {
                                    type = kvp.Key;
                                    break;
                                }
                            }
                        }

                        // For example, a water cell whose type is in no set gets terrain height,
                        // and a hidden fish cell gets terrain height even when the table matched.
                        if ( m_cell.IsHiddenFish || ( type == MinizedInfoType.None && m_cell.HasWater ) )
                        {
                            type = MinizedInfoType.TerrainHeight;
                        }
                    }

                    return type;
                }
            }
        }

        #endregion

        #region Class Member Variables

        /// <summary>
        /// Index of the active copy, 0 or 1. SwitchPanels toggles it.
        /// </summary>
        private int m_panelIndex;

        /// <summary>
        /// Number of frames the newly active copy spends off-screen, building its content, before
        /// it is moved into view.
        /// </summary>
        private const int ShowPanelSwitchDelay = 2;
        /// <summary>
        /// Counts down once per frame after a switch. At zero the two copies trade positions.
        /// </summary>
        private int m_showPanelSwitchDelay;

        /// <summary>
        /// The last selection given to Setup. A different reference makes Setup swap copies.
        /// </summary>
        private SelectionItem m_selectionItem;
        /// <summary>
        /// The two copies. Only the one at m_panelIndex is updated each frame.
        /// </summary>
        private readonly CellInfoPanel.BufferedCellInfoPanel[] m_panels = new CellInfoPanel.BufferedCellInfoPanel[2];
        /// <summary>
        /// The template's on-screen position. The active copy is moved here after the switch delay.
        /// </summary>
        private readonly Vector3 m_panelPos;

        #endregion

        #region Base Class Override Functions

        /// <summary>
        /// Duplicates the first child into a second copy and names them "…1" and "…2", so button
        /// paths for the two copies differ. It then builds both copies and parks both off-screen
        /// until the first switch delay ends.
        /// </summary>
        public CellInfoPanel( PanelManager panelManager ) : base( panelManager, GamePanelType.CellInfoPanel, null )
        {
            // The first child is the template whose layout both copies share.
            Transform root = Transform.GetChild( 0 );

            // Recorded before any copy is moved, so it keeps the layout's original position.
            m_panelPos = root.transform.localPosition;

            // Instantiates a copy of the template under this panel's object with the same position
            // and scale.
            Transform secondPanel = NGUITools.AddChild( GameObject, root.gameObject ).transform;
            secondPanel.transform.localPosition = m_panelPos;
            secondPanel.transform.localScale = root.transform.localScale;
            secondPanel.name = root.name + "2";

            // Renamed after cloning, so the copy gets the bare name plus "2" and not "12".
            root.name += "1";

            // Each copy gets this panel as its parent, so tab clicks come back here to swap
            // copies.
            m_panels[0] = new BufferedCellInfoPanel( this, root, panelManager );
            m_panels[1] = new BufferedCellInfoPanel( this, secondPanel, panelManager );

            // Both copies start fully opaque and active but 1000 units to the left, out of view,
            // until a switch moves one into place.
            ActivePanel.Transform.GetComponent<UIWidget>().alpha = 1.0f;
            ActivePanel.GameObject.SetActive( true );
            ActivePanel.Transform.localPosition = Vector3.left * 1000.0f;
            InactivePanel.Transform.GetComponent<UIWidget>().alpha = 1.0f;
            InactivePanel.GameObject.SetActive( true );
            InactivePanel.Transform.localPosition = Vector3.left * 1000.0f;
        }

        #endregion

        /// <summary>
        /// Only the active copy is marked. The inactive copy rebuilds anyway the next time it
        /// receives Setup.
        /// </summary>
        public void RealmChanged()
        {
            ActivePanel.RealmChanged();
        }

        /// <summary>
        /// The glow goes to the active copy's work-force node.
        /// </summary>
        public void HighlightWorkers()
        {
            ActivePanel.HighlightWorkers();
        }

        /// <summary>
        /// Clears the highlight on both copies, then sets it on the active copy only. A stale
        /// highlight cannot stay on the hidden copy across swaps. The return value comes from the
        /// final call.
        /// </summary>
        public bool HighlightButton( string buttonPath, bool highlight )
        {
            GamePanelManager.UIManager.TryHighlightButton( ActivePanel.Transform.name + "/" + buttonPath, false );
            GamePanelManager.UIManager.TryHighlightButton( InactivePanel.Transform.name + "/" + buttonPath, false );
            // Paths start with the copy's object name, which is why the two copies were given
            // distinct names.
            return GamePanelManager.UIManager.TryHighlightButton( ActivePanel.Transform.name + "/" + buttonPath, highlight );
        }

        #region Class Internal Functions

        #region External API

        /// <summary>
        /// A new selection swaps to the other copy. The view state is read from the shown copy
        /// before any swap, so the copy shown next keeps it.
        /// </summary>
        public void Setup( SelectionItem selectionItem )
        {
            bool maximize = ActivePanel.Maximized;

            // Compared by reference. Passing the same selection again refreshes the active copy
            // without a swap.
            if ( selectionItem != m_selectionItem )
            {
                m_selectionItem = selectionItem;
                SwitchPanels();
            }

            // Called after any swap, so it sets up the newly active copy with the layout read from
            // the copy shown before.
            ActivePanel.Setup( selectionItem, maximize );
        }

        #endregion

        /// <summary>
        /// Counts down the switch delay, and at zero parks the inactive copy off-screen and moves
        /// the active copy into place. It then steps only the active copy.
        /// </summary>
        public override void PanelFrameStepUpdate( float deltaTime )
        {
            base.PanelFrameStepUpdate( deltaTime );

            // The counter is positive only during the frames right after a switch.
            if ( m_showPanelSwitchDelay > 0 )
            {
                if ( --m_showPanelSwitchDelay <= 0 )
                {
                    // The copy shown until now goes off-screen at the same moment the new copy
                    // comes on, so there is no frame where both or neither are in view.
                    InactivePanel.Transform.localPosition = Vector3.left * 1000.0f;
                    ActivePanel.Transform.localPosition = m_panelPos;
                    // Forces the parent UIPanel to refresh its widgets right after the move.
                    ActivePanel.Transform.parent.GetComponent<UIPanel>().UpdateWidgets( true );
                }
            }

            // The inactive copy is not stepped, so its rebuild flags wait until it becomes active
            // again.
            ActivePanel.PanelFrameStepUpdate( deltaTime );
        }

        /// <summary>
        /// Index 0 or 1; m_panelIndex never leaves that range because SwitchPanels takes it modulo
        /// 2.
        /// </summary>
        private BufferedCellInfoPanel ActivePanel
        {
            get { return m_panels[m_panelIndex]; }
        }

        /// <summary>
        /// XOR with 1 gives the other copy: 0 → 1 and 1 → 0.
        /// </summary>
        private BufferedCellInfoPanel InactivePanel
        {
            get { return m_panels[m_panelIndex ^ 1]; }
        }

        /// <summary>
        /// Swaps copies and sets up the new active copy minimized with the selection of the copy
        /// shown before. The old copy stays in view during the switch delay while the new one
        /// builds off-screen.
        /// </summary>
        private void Minimize()
        {
            SwitchPanels();
            ActivePanel.Setup( InactivePanel.SelectionItem, false );
        }

        /// <summary>
        /// Same as Minimize but the new copy opens maximized.
        /// </summary>
        private void Maximize()
        {
            SwitchPanels();
            ActivePanel.Setup( InactivePanel.SelectionItem, true );
        }

        /// <summary>
        /// Makes the other copy active and restarts the delay. The new copy is moved into view only
        /// after the delay frames pass in PanelFrameStepUpdate.
        /// </summary>
        private void SwitchPanels()
        {
            // Increment then modulo 2 toggles between 0 and 1: 0 gives 1, and 1 gives 2 % 2 = 0.
            m_panelIndex = ( ++m_panelIndex )%2;
            // Restarting the delay on every call means quick repeated swaps keep the newest copy
            // off-screen until two frames pass without a further swap.
            m_showPanelSwitchDelay = ShowPanelSwitchDelay;
        }
#endregion
    }
}
