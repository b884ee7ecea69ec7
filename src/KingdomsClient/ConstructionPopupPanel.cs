/*
 * Builds and drives a popup that shows the resource and time cost of building, upgrading or buying
 * something on the realm grid, plus an optional expandable section listing neighbour bonuses.
 * Callers open it through one of the public Show overloads or ShowBetween. Each of these resets
 * the type fields, fills in labels and icons, picks the confirm button text and then shows the
 * panel. Every frame, PanelFrameStepUpdate re-evaluates whether the confirm button is enabled,
 * refreshes the bonus section and repositions the popup against the source cell. Confirming passes
 * the shown cell or mobile type, as an int, to the stored callback and hides the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KingdomsRealm;
using Vector3 = UnityEngine.Vector3;
using Color = UnityEngine.Color;

namespace KingdomsClient {
	public class ConstructionPopupPanel : GamePanel {
		/// <summary>
		/// Receives either a MobileType or a GridCellType cast to int, depending on which one the
		/// panel was opened for.
		/// </summary>
		public delegate void BuildClickedCallback(int gridCellOrMobileType);
		/// <summary>
		/// Polled every frame while a ShowBetween popup is active, and the value it writes out
		/// becomes the confirm button's enabled state.
		/// </summary>
		public delegate void IsActionEnabled(out bool enabled);

		/// <summary>
		/// Expanded and collapsed heights of the background. The bonus section counts as open
		/// exactly when the height equals BackgroundHeightOpen.
		/// </summary>
		const int BackgroundHeightOpen = 400;
		const int BackgroundHeightClosed = 230;

		/// <summary>
		/// Neighbours that contributed to the bonus when the bonus text was last built. Null forces
		/// the text to be rebuilt on the next check.
		/// </summary>
		HashSet<GridCell> m_previousBonusNeighbours;
		
		public GridCellType CellType { get; set; }
		private MobileType MobileType { get; set; }
		/// <summary>
		/// Cell used for construction checks, with ClientRealmState.SelectedCell as the fallback
		/// when it is null.
		/// </summary>
		ClientGridCell m_cellProxy;

		private BuildClickedCallback m_clickedCallback, m_clickedCallbackWhenDisabled;
		private int m_direction;
		private bool m_allowOffscreen;
		private ClientGridCell m_sourceCell, m_targetCell;
		private IsActionEnabled m_isActionEnabled;
		private ConstructionCost m_providedCost;

		private readonly int m_backgroundWidth;
		private readonly UIWidget m_background;
		private readonly UILabel m_nameLabel, m_resource1Label, m_resource2Label, m_timeLabel, m_bonusesLabel;
		private readonly UISprite m_resource1Icon, m_resource2Icon, m_timeIcon;
		private readonly UIButton m_buildButton, m_bonusButton;
		private readonly UIButtonClick m_buildButtonClick;
		private readonly UIGridExtended m_iconGrid;
		/// <summary>
		/// Remembered expanded or collapsed choice, shared by every instance and kept across shows,
		/// so the bonus section reopens the way the player last left it.
		/// </summary>
		private static bool ms_startOpen = false;

		public ConstructionPopupPanel(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.ConstructionPopupPanel) {
			m_background			= TransformHelpers.FindIncludingInactive(Transform, "Background").GetComponent<UIWidget>();
			m_nameLabel 			= GetLabel("Title");
			m_resource1Label		= GetLabel("Resource1Label");
			m_resource2Label		= GetLabel("Resource2Label");
			m_timeLabel 			= GetLabel("TimeLabel");
			m_resource1Icon			= GetSprite("Resource1Icon");
			m_resource2Icon			= GetSprite("Resource2Icon");
			m_timeIcon				= GetSprite("TimeIcon");
			m_buildButtonClick		= TransformHelpers.FindIncludingInactive(Transform, "ActionConfirm").GetComponent<UIButtonClick>();
			m_buildButton			= TransformHelpers.FindIncludingInactive(Transform, "ActionConfirm").GetComponent<UIButton>();
			// Full popup width, the sum of the left and right parts, used to keep the popup on
			// screen in PopupPosition.
			m_backgroundWidth		= TransformHelpers.FindIncludingInactive(Transform, "LeftPart").GetComponent <UIWidget>().width 
										+ TransformHelpers.FindIncludingInactive(Transform, "RightPart").GetComponent<UIWidget>().width;
			m_iconGrid				= TransformHelpers.FindIncludingInactive(Transform, "IconGrid").GetComponent<UIGridExtended>();
			m_bonusesLabel 			= TransformHelpers.FindIncludingInactive(Transform, "Bonuses").GetComponent<UILabel>();
			m_bonusButton 			= TransformHelpers.FindIncludingInactive(Transform, "BonusButton").GetComponent<UIButton>();
			m_bonusButton.GetComponent<UIButtonClick>().OnClicked = OnToggleBonusSection;

			// The bonus button may need enlarging on small screens to enable it to be pressed more reliably
			if (Client.IsSmallScreen) {
				var box = m_bonusButton.GetComponent<BoxCollider>();
				if (box != null) {
					// Enlarges the hit area, not the drawn button.
					box.size *= Client.DisplaySettings.SmallScreenSettings.AdditionalConstructionBonusesScale;
				}
			}


			m_buildButtonClick.OnClicked = OnConfirmClicked;
			m_buildButtonClick.OnClickedDisabled = OnBuildClickedWhenDisabled;
		}

		/// <summary>
		/// The cost and base.Hide are only touched when the panel is not already hidden. The bonus
		/// button highlight is cleared on every call.
		/// </summary>
		public override void Hide(bool fade = false) {
			if (m_state != StateType.Hidden) {
				m_providedCost = null;
				base.Hide(fade);
			}

			if (m_bonusButton != null) {
				ClientRealmState.UIManager.HighlightWidget(m_bonusButton.gameObject, false);
			}
		}
		/// <summary>
		/// Opens the popup for a single cell. The cost comes from m_providedCost or the realm's
		/// construction cost, and positioning follows the source cell.
		/// </summary>
		public void Show(ClientGridCell sourceCell, GridCellType cellType, BuildClickedCallback clickedCallback, bool allowOffscreen = false, int direction = 0, ClientGridCell cellProxy = null) {
			m_sourceCell = sourceCell;
			m_targetCell = null;
			CellType = GridCellType.None;
			MobileType = MobileType.None;
			Show(Vector2.zero, cellType, clickedCallback, allowOffscreen, direction, cellProxy);
			SetPosition();
		}

		/// <summary>
		/// Variant anchored midway between two cells. A supplied cost replaces the realm's
		/// construction cost until the next Hide.
		/// </summary>
		public void Show(ClientGridCell sourceCell, ClientGridCell targetCell, GridCellType cellType, BuildClickedCallback clickedCallback, bool allowOffscreen = false, int direction = 0, ClientGridCell cellProxy = null, ConstructionCost cost=null) {
			m_sourceCell = sourceCell;
			m_targetCell = targetCell;
			CellType = GridCellType.None;
			MobileType = MobileType.None;
			m_providedCost = cost;
			Show(Vector2.zero, cellType, clickedCallback, allowOffscreen, direction, cellProxy);
			SetPosition();
		}

		/// <summary>
		/// Opens the popup for buying a mobile type. The source cell becomes the proxy used by
		/// CanConstructVia, and the bonus section is not offered.
		/// </summary>
		public void Show(ClientGridCell sourceCell, MobileType mobileType, BuildClickedCallback clickedCallback) {
			m_sourceCell = sourceCell;
			m_targetCell = null;
			m_previousBonusNeighbours = null;
			CellType = GridCellType.None;
			MobileType = MobileType.None;
			m_isActionEnabled = null;

			m_cellProxy = sourceCell;
			MobileType = mobileType;
			CellType = GridCellType.None;
			m_clickedCallback = clickedCallback;
			m_direction = 0;
			m_allowOffscreen = true;

			// The mobile cost is read directly; there is no upgrade path for mobiles.
			ConstructionCost costs = ClientRealmState.GetConstructionCost((MobileType)mobileType);
			SetupTextAndIcons(costs, mobileType);

			m_buildButtonClick.SetLocalizedButtonName(LocalizedStringID.Action_Confirmation);

			SetPosition();

			ShowExpandButton(false);

			Show();
		}

		/// <summary>
		/// Generic two-cell action with a caller-supplied title, cost, duration and enabled check.
		/// The enabled delegate takes priority over every other enabled rule in
		/// PanelFrameStepUpdate.
		/// </summary>
		public void ShowBetween(ClientGridCell sourceCell, ClientGridCell targetCell, 
			LocalizedStringID titleLabel, ConstructionCost cost, int seconds, LocalizedStringID actionLabel, 
			IsActionEnabled isActionEnabled, BuildClickedCallback clickedCallback) {

			m_sourceCell = sourceCell;
			m_targetCell = targetCell;
			CellType = GridCellType.None;
			MobileType = MobileType.None;

			m_isActionEnabled = isActionEnabled;

			// Collects the non-zero resource amounts in ResourceType order. The cost must have at
			// least one positive amount, because the first pair is read unconditionally below.
			// Only the first two pairs are shown.
			var resourcePairs = new List<KeyValuePair<IconType, int>>();
			for (int i = 0; i < (int)ResourceType.Count; i++) {
				int amount = cost.Amount((ResourceType)i);
				if (cost.Amount((ResourceType)i) > 0) {
					resourcePairs.Add(new KeyValuePair<IconType, int>(IconTypeInfo.GetIconType((ResourceType)i), amount));
				}
			}

			Setup(titleLabel,
				resourcePairs[0].Key, resourcePairs[0].Value,
				resourcePairs.Count > 1 ? resourcePairs[1].Key : IconType.None,
				resourcePairs.Count > 1 ? resourcePairs[1].Value : 0, seconds);

			m_buildButtonClick.SetLocalizedButtonName(actionLabel);

			// Runs one update with the new enabled delegate before showing, so the button state is
			// already correct on the first visible frame.
			PanelFrameStepUpdate(0f);
			SetPosition();

			m_clickedCallback = clickedCallback;
			// Clears any disabled-click handler, so clicking the disabled button in this mode does
			// nothing.
			m_clickedCallbackWhenDisabled = null;
			m_direction = 0;
			m_allowOffscreen = true;

			ShowExpandButton(false);

			Show();
		}

		public override void PanelFrameStepUpdate(float deltaTime) {
			base.PanelFrameStepUpdate(deltaTime);

			// The enabled checks and bonus refresh run only while the panel object is active.
			// Repositioning happens regardless.
			if (NGUITools.GetActive(GameObject)) {
				if (m_isActionEnabled != null) {
					bool enabled;
					m_isActionEnabled(out enabled);
					m_buildButton.isEnabled = enabled;
				}
				else if (CellType != GridCellType.None) {
					// Upgrade is judged against the selected cell. Construction is judged against
					// the proxy cell, or the selected cell if there is none, in the stored
					// direction.
					var upgrade = ShownForUpgrade && ClientRealmState.CanUpgrade(ClientRealmState.SelectedCell);
					var construct = !ShownForUpgrade && ClientRealmState.CanConstruct(m_cellProxy ?? ClientRealmState.SelectedCell, CellType, m_direction);
					var disabled = m_uiManager.IsButtonDisabled(m_buildButton.gameObject);

					// Because && binds tighter than ||, an affordable upgrade enables the button
					// even when the UI manager has marked it disabled. The disabled flag only
					// blocks new construction.
					m_buildButton.isEnabled = (!disabled && construct || upgrade);
				}
				else {
					// Mobile purchases need the button not disabled, enough resources and a valid
					// proxy cell, all at once.
					m_buildButton.isEnabled = !m_uiManager.IsButtonDisabled(m_buildButton.gameObject) 
						&& ClientRealmState.CanAfford(MobileType)
						&& ClientRealmState.CanConstructVia(m_cellProxy, MobileType);
				}
				UpdateBonusSection();
			}

			UpdatePosition();
		}

		public void SetPosition() {
			// Rows above the limit place the popup at the panel origin and hide the bottom arrow.
			// Town types switch at a lower row: at Y = 24 a town goes above, while other types are
			// anchored at PopupPosition.
			int townLimit = GridCellTypeInfo.IsTown(CellType) ? 23 : 25;
			bool placeAbove = m_sourceCell.Y > townLimit;
			NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, "BottomArrow").gameObject, !placeAbove);
			if (placeAbove)
				Transform.localPosition = Vector3.zero;
			else
				Transform.localPosition = PopupPosition;
		}

		private bool IsShowingBetweenCells {
			get { return m_sourceCell != null && m_targetCell != null; }
		}

		/// <summary>
		/// Flips between the two heights and saves the result in ms_startOpen. The button argument
		/// is null when called from ShowExpandButton, and then no highlight is cleared.
		/// </summary>
		private void OnToggleBonusSection(GameObject button) {
			if (m_background.height == BackgroundHeightOpen) {
				m_background.height = BackgroundHeightClosed;
			}
			else {
				m_background.height = BackgroundHeightOpen;
			}

			bool visibleItemsHidden = m_background.height == BackgroundHeightOpen;
			NGUITools.SetActive(m_bonusesLabel.gameObject, visibleItemsHidden);

			UpdateBonusSection();

			ms_startOpen = (m_background.height == BackgroundHeightOpen);

			if (button != null) {
				ClientRealmState.UIManager.HighlightWidget(button, false);
			}
		}

		/// <summary>
		/// The same four cell types that private Show treats as a plain confirmation. Neighbour
		/// bonuses are not shown for them.
		/// </summary>
		public bool IsConfirmAction {
			get { return CellType == GridCellType.Path || CellType == GridCellType.Raising || CellType == GridCellType.Lowering || CellType == GridCellType.Clearing; }
		}

		/// <summary>
		/// Bonus icons are suppressed for upgrades, confirm-only actions and two-cell popups.
		/// ShowNeighbourBonuses only redraws when the set of contributing neighbours changes.
		/// </summary>
		private void UpdateBonusSection() {
			ShowNeighbourBonuses(!ShownForUpgrade && !IsConfirmAction && !IsShowingBetweenCells);

			bool showBonus = m_background.height == BackgroundHeightOpen;
			NGUITools.SetActive(m_bonusesLabel.gameObject, showBonus);
			if (showBonus) {
				string trimmedText = m_bonusesLabel.text.Trim();
				// The intermediate value makes the final assignment a change even when the trimmed
				// text equals the current text.
				m_bonusesLabel.text = trimmedText + " ";
				m_bonusesLabel.text = trimmedText;
			}

			UISprite img = TransformHelpers.FindIncludingInactive(m_bonusButton.transform, "Arrow").GetComponent<UISprite>();
			img.spriteName = showBonus ? "RE_arrow_contract" : "RE_arrow_expand";

			UIWidget background = TransformHelpers.FindIncludingInactive(Transform, "Background").GetComponent<UIWidget>();
			// The background height may have just changed, so its collider is resized to match.
			background.ResizeCollider();
		}

		private Vector3 PopupPosition {
			get {
				// For a two-cell popup, the anchor is the midpoint of both cell centres; otherwise
				// it is the source cell centre.
				Vector3 npos = m_targetCell != null
					? Vector3.Lerp(m_sourceCell.NGUIPosition(UIAnchor.Side.Center), m_targetCell.NGUIPosition(UIAnchor.Side.Center), 0.5f)
					: m_sourceCell.NGUIPosition(UIAnchor.Side.Center);

				float parentScale = Transform.parent.localScale.x;
				int height = TransformHelpers.FindIncludingInactive(Transform, "Background").GetComponent<UIWidget>().height;
				// Lifts the popup by half the extra height so it grows upward from its bottom
				// edge. Open: (400 - 230) / 2 = 85 units, scaled. Closed: 0. The result is divided
				// by the parent scale to convert it into local space.
				Vector3 posforbg = (npos
					+ new Vector3(0, ((height - BackgroundHeightClosed) / 2f) * parentScale * m_uiManager.ScaleAspect, 0)) 
					/ parentScale;

				if (!m_allowOffscreen) {
					// Clamps x so the whole popup width fits on screen. With a width of 300 and a
					// screen 1000 wide, x stays within -350..350.
					posforbg.x = Mathf.Max(0.5f * (m_backgroundWidth - Screen.width), posforbg.x);
					posforbg.x = Mathf.Min(0.5f * (Screen.width - m_backgroundWidth), posforbg.x);
				}

				// The z value of 10 is set explicitly rather than carried over from the cell
				// position.
				return new Vector3(posforbg.x / m_uiManager.ScaleAspect, posforbg.y / m_uiManager.ScaleAspect, 10);
			}
		}

		/// <summary>
		/// True when the shown type matches the selected cell's own type and that cell has an
		/// upgrade cost, meaning the popup offers an upgrade rather than a new build.
		/// </summary>
		public bool ShownForUpgrade {
			get { return CellType != GridCellType.None
				&& ClientRealmState.SelectedCell != null
				&& ClientRealmState.SelectedCell.CellType == CellType
				&& ClientRealmState.HasUpgradeCost(ClientRealmState.SelectedCell); }
		}

		private void Show(Vector2 position, GridCellType cellType, BuildClickedCallback clickedCallback, bool allowOffscreen = false, int direction = 0, ClientGridCell cellProxy = null) {
			// Clearing the cached neighbours forces the bonus text to be rebuilt for the new type.
			m_previousBonusNeighbours = null;
			
			CellType = GridCellType.None;
			MobileType = MobileType.None;
			m_isActionEnabled = null;

			m_cellProxy = cellProxy;
			CellType = cellType;
			MobileType = MobileType.None;
			m_clickedCallback = clickedCallback;
			m_direction = direction;
			// The allowOffscreen argument is not read here; the field is set to true.
			m_allowOffscreen = true;

			// Upgrade cost depends on the selected cell's current tier. Otherwise a
			// caller-supplied cost takes priority over the realm's construction cost.
			ConstructionCost costs = ShownForUpgrade ? 
				ClientRealmState.GetUpgradeCost(CellType, ClientRealmState.SelectedCell.Tier)
				: m_providedCost ?? ClientRealmState.GetConstructionCost(CellType);
			SetupTextAndIcons(costs, MobileType.None);

			LocalizedStringID actionTextID;
			bool confirmAction = cellType == GridCellType.Path || cellType == GridCellType.Raising || cellType == GridCellType.Lowering || cellType == GridCellType.Clearing;

			// Buildable cells with no bonus should just have the bonus section hidden
			bool overrideHideBonusArrow = !ShownForUpgrade;
			if (overrideHideBonusArrow) {
				var cell = ClientRealmState.SelectedCell;
				// Bonus details are evaluated for the selected cell, not the proxy cell.
				var bonusDetails = new NeighbousBonusDetails(cell, CellType);
				if (bonusDetails.BonusType == NeighboursBonusType.None) {
					overrideHideBonusArrow = false;
				}
			}
			ShowExpandButton(overrideHideBonusArrow);

			if (ShownForUpgrade) {
				actionTextID = LocalizedStringID.Structure_Action_Upgrade;
			}
			else if (confirmAction) {
				actionTextID = LocalizedStringID.Action_Confirmation;
			} else {
				actionTextID = LocalizedStringID.Structure_Build;
			}

			m_buildButtonClick.SetLocalizedButtonName(actionTextID);

			// Sets the button state and bonus section before the panel becomes visible. The game
			// action is raised only afterwards.
			PanelFrameStepUpdate(0f);
			base.Show();

			if (CellType != GridCellType.None) {
				// Reports the popup to the realm state, with the cell type taking precedence over
				// the mobile type.
				ClientRealmState.HandleGameAction(new ClientGameActionConstructionPopup(CellType));
			}
			else if (MobileType != MobileType.None) {
				ClientRealmState.HandleGameAction(new ClientGameActionConstructionPopup(MobileType));
			}
		}

		private void ShowExpandButton(bool show) {
			// During a tutorial the bonus section always starts collapsed, and the remembered
			// choice is overwritten.
			if (ClientRealmState.TutorialActive) ms_startOpen = false;

			// Hiding the button also collapses the section. Showing it toggles only when the
			// current height disagrees with ms_startOpen.
			if (!show && m_background.height == BackgroundHeightOpen) {
				m_background.height = BackgroundHeightClosed;
			}
			else if (show && ms_startOpen != (m_background.height == BackgroundHeightOpen)) {
				OnToggleBonusSection(null);
			}

			NGUITools.SetActive(m_bonusButton.gameObject, show);
		}

		private void UpdatePosition() {
			if (m_sourceCell != null)
				SetPosition();
		}

		/// <summary>
		/// Does nothing without a callback. Otherwise it sends the mobile type if one is set, or
		/// else the cell type, plays the matching sound and hides the panel.
		/// </summary>
		private void OnConfirmClicked(GameObject button) {
			if (m_clickedCallback == null)
				return;

			bool hasMobileType = MobileType != MobileType.None;
			m_clickedCallback((int)(hasMobileType ? MobileType : (MobileType)CellType));
			if (hasMobileType) {
				SoundEngine.TriggerUISound("realm_ui_action_build_mobile_confirm");
			}
			else if (ShownForUpgrade) {
				SoundEngine.TriggerUISound("realm_ui_action_upgrade_confirm"); 
			}
			else {
				SoundEngine.TriggerUISound("realm_ui_action_build_confirm");
			}

			Hide();
		}

		/// <summary>
		/// Reports only the cell type, and only when a disabled-click handler exists.
		/// </summary>
		private void OnBuildClickedWhenDisabled(GameObject button) {
			if (m_clickedCallbackWhenDisabled != null) {
				m_clickedCallbackWhenDisabled((int)CellType);
			}
		}

		/// <summary>
		/// The title comes from the selected cell's name for upgrades, from the cell type for
		/// builds, or from one of two purchase strings for mobiles, where anything other than
		/// Cattle shows the sheep text.
		/// </summary>
		private void SetupTextAndIcons(ConstructionCost cost, KingdomsRealm.MobileType mobileType) {
			if (mobileType == MobileType.None) {
				m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(ShownForUpgrade
				   ? ClientGridCell.GetLocalizedNameID(ClientRealmState.SelectedCell)
				   : ClientGridCell.GetLocalizedNameID(CellType));
			}
			else if (mobileType == KingdomsRealm.MobileType.Cattle) {
				m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_BuyCattle);
			}
			else {
				m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_BuySheep);
			}

			// Icons
			int resourceIndex = 0;
			for (int i = 0; i < (int)ResourceType.Count; i++) {
				// Positive amounts fill the first slot, and every later positive amount uses the
				// second slot.
				UILabel Label	= resourceIndex == 0 ? m_resource1Label : m_resource2Label;
				UISprite Icon	= resourceIndex == 0 ? m_resource1Icon : m_resource2Icon;
				int amount = cost != null ? cost.Amount((ResourceType)i) : 0;
				
				if (amount > 0) {
					NGUIHelpers.SetActive(Label.gameObject, true);
					Label.text = amount.ToString();
					// Red marks a cost the player cannot currently cover: a cost of 50 with 30 in
					// stock is shown in red.
					Label.color = (amount <= ClientRealmState.GetResourceAmount((ResourceType)i)) ? Color.white : Color.red;
					NGUIHelpers.SetActive(Icon.gameObject, true);
					Icon.spriteName = IconTypeInfo.GetIconSpriteName((ResourceType)i);
					resourceIndex++;
				}
			}

			// Time
			float seconds = 0f;
			if (mobileType == MobileType.None) {
				// When the selected cell already has this type but no upgrade cost, the time is 0,
				// and the time label is hidden and its icon greyed. An upgrade uses the time for
				// the next tier, tier + 1.
				bool upgrade = !ShownForUpgrade && ClientRealmState.SelectedCell.CellType == CellType;
				seconds = upgrade ? 0f : (ShownForUpgrade ? ClientRealmState.GetConstructionSeconds(ClientRealmState.SelectedCell.CellType, ClientRealmState.SelectedCell.Tier + 1) : ClientRealmState.GetConstructionSeconds(CellType, 0));
			}
			else {
				// Mobile purchases always show a fixed 5 seconds.
				seconds = 5f;
			}

			m_timeLabel.text = UIManager.FormatTimePartial(seconds);
			NGUIHelpers.SetActive(m_timeLabel.gameObject, seconds > 0);
			NGUIHelpers.SetActive(m_timeIcon.gameObject, true);
			m_timeIcon.color = seconds > 0 ? Color.white : Color.gray;

			// Hides the slots no positive amount reached: both when there were none, only the
			// second when there was one.
			if (resourceIndex < 2) {
				NGUIHelpers.SetActive(m_resource2Label.gameObject, false);
				NGUIHelpers.SetActive(m_resource2Icon.gameObject, false);
				if (resourceIndex < 1) {
					NGUIHelpers.SetActive(m_resource1Label.gameObject, false);
					NGUIHelpers.SetActive(m_resource1Icon.gameObject, false);
				}
			}
			m_iconGrid.Reposition();
		}

		/// <summary>
		/// Direct two-slot variant used by ShowBetween. A cost of zero or less hides its slot, and
		/// the grid is repositioned so the visible icons close up.
		/// </summary>
		private void Setup(LocalizedStringID stringID,
			IconType resourceType0, int resourceCost1,
			IconType resourceType2, int resourceCost2, int seconds) {
			m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(stringID);

			// Icons
			NGUIHelpers.SetActive(m_resource1Label.gameObject, resourceCost1 > 0);
			NGUIHelpers.SetActive(m_resource1Icon.gameObject, resourceCost1 > 0);
			if (resourceCost1 > 0) {
				m_resource1Label.text = resourceCost1.ToString();
				m_resource1Icon.spriteName = IconTypeInfo.GetIconSpriteName(resourceType0);
			}
			NGUIHelpers.SetActive(m_resource2Label.gameObject, resourceCost2 > 0);
			NGUIHelpers.SetActive(m_resource2Icon.gameObject, resourceCost2 > 0);
			if (resourceCost2 > 0) {
				m_resource2Label.text = resourceCost2.ToString();
				m_resource2Icon.spriteName = IconTypeInfo.GetIconSpriteName(resourceType2);
			}

			// Time
			NGUIHelpers.SetActive(m_timeLabel.gameObject, seconds > 0);
			if (seconds > 0) {
				m_timeLabel.text = UIManager.FormatTimePartial(seconds);
			}
			m_timeIcon.color = seconds > 0 ? Color.white : Color.gray;

			m_iconGrid.Reposition();
		}

		/// <summary>
		/// Always rebuilds the details and replaces the cache. The result is true on the first call
		/// after a show, or when the contributing neighbour sets differ in either direction. A
		/// change of order alone does not count.
		/// </summary>
		private bool HaveNeighbourBonusesChanged(ClientGridCell cell, out NeighbousBonusDetails bonusDetails) {
			bonusDetails = new NeighbousBonusDetails(cell, CellType);

			bool result = m_previousBonusNeighbours == null;
			if (m_previousBonusNeighbours != null) {
				foreach (var newNeighbour in bonusDetails.ContributingNeighbours) {

					if (!m_previousBonusNeighbours.Contains(newNeighbour)) {
						result = true;
						break;
					}
				}
				foreach (var previousNeighbour in m_previousBonusNeighbours) {
					if (!bonusDetails.ContributingNeighbours.Contains(previousNeighbour)) {
						result = true;
						break;
					}
				}
			}

			m_previousBonusNeighbours = new HashSet<GridCell>(bonusDetails.ContributingNeighbours);

			return result;
		}

		/// <summary>
		/// Called every frame through UpdateBonusSection, but leaves the icons and text untouched
		/// unless the neighbours changed or no cell is selected.
		/// </summary>
		private void ShowNeighbourBonuses(bool show) {
			var cell = ClientRealmState.SelectedCell;
			NeighbousBonusDetails bonusDetails;
			if (cell == null || !HaveNeighbourBonusesChanged(cell, out bonusDetails)) {
				return;
			}

			ClientRealmState.UIManager.ShowNeighbourBonusIcons(ClientRealmState.SelectedCell, CellType, show);

			// Without potential values there is nothing to list, so the section is hidden even if
			// it was requested.
			if (bonusDetails.PotentialValues == null) {
				show = false;
			}

			string text = string.Empty;
			if (show) {
				switch (bonusDetails.BonusType) {
					case NeighboursBonusType.MilitaryWorkerBonus:
						text += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus_Header) + "\n";
						for (int i = 0; i < bonusDetails.PotentialValues.Length; i++) {
							// Each tier line is white when it is the value currently active, and
							// grey otherwise.
							Color col = bonusDetails.ActiveValue == bonusDetails.PotentialValues[i] ? Color.white : Color.gray;
							text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus), i + 1, bonusDetails.PotentialValues[i]) + (i < bonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), col);
						}
						break;
					case NeighboursBonusType.WorkerCreationBonus:
						text += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HousingBonus_Header) + "\n";
						for (int i = 0; i < bonusDetails.PotentialValues.Length; i++) {
							Color col = bonusDetails.ActiveValue == bonusDetails.PotentialValues[i] ? Color.white : Color.gray;
							// Tier strings are looked up by key with a one-based suffix: tier
							// index 0 uses the key ending in 1.
							text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HousingBonus" + (i + 1)), bonusDetails.PotentialValues[i]) + (i < bonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), col);
						}
						break;
					case NeighboursBonusType.UnitAttackBonus:
						// The ranged wording applies when either the selected cell or the type
						// being built is an archery range.
						bool useRanged = cell.IsArcheryRange || CellType == GridCellType.ArcheryRange;
						text += LanguageManager.GetLocalizedString(useRanged ? LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_RRangedBonus_Header : LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus_Header) + "\n";
						
						var bonusKey = useRanged ? "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged" : "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus";
						for (int i = 0; i < bonusDetails.PotentialValues.Length; i++) {
							Color col = bonusDetails.ActiveValue == bonusDetails.PotentialValues[i] ? Color.white : Color.gray;
							text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(bonusKey + (i + 1)), bonusDetails.PotentialValues[i]) + (i < bonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), col);
						}
						break;
					case NeighboursBonusType.OrderCooldownBonus:
						text += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus_Header) + "\n";
						for (int i = 0; i < bonusDetails.PotentialValues.Length; i++) {
							Color col = bonusDetails.ActiveValue == bonusDetails.PotentialValues[i] ? Color.white : Color.gray;
							// The second format argument grows with the tier: 2, 4, 6 for the
							// first three lines.
							text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus), bonusDetails.PotentialValues[i], (i + 1) * 2) + (i < bonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), col);
						}
						break;
					case NeighboursBonusType.FishingBonus:
						text += LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HarbourBonus_Header) + "\n";
						for (int i = 0; i < bonusDetails.PotentialValues.Length; i++) {
							Color col = bonusDetails.ActiveValue == bonusDetails.PotentialValues[i] ? Color.white : Color.gray;
							text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HarbourBonus" + (i + 1)), bonusDetails.PotentialValues[i]) + (i < bonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), col);
						}
						break;
				}

				// When no bonus is active yet, the text is passed through the UI manager together
				// with the adjacent contributor types.
				if (bonusDetails.ActiveValue == 0) {
					var contributorTypes = NeighboursBonus.AdjacentContributorTypes(ClientRealmState.SelectedCell, CellType);
					text = UIManager.CreateHighlightedNeighbourBonusText(text, contributorTypes);
				}
			}

			NGUITools.SetActive(m_bonusesLabel.gameObject, show);
			UIWidget bg = TransformHelpers.FindIncludingInactive(Transform, "Background").GetComponent<UIWidget>();
			// Opens the section only if there is text to show and the player last left it open.
			// Otherwise it is collapsed, and ms_startOpen is left as it was.
			bg.height = show && ms_startOpen ? BackgroundHeightOpen : BackgroundHeightClosed;

			m_bonusesLabel.text = text;
		}
	}
}
