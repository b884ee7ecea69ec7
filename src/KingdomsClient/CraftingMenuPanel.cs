/*
 * Builds and runs the crafting selection menu: four collapsible sections (equipment, medals,
 * units, battle support) whose item buttons are cloned from hidden templates, a description pane
 * for the chosen item, and a Start button that hands the choice to the crafting manager. The
 * constructor wires the fixed widgets and section headers once. Setup(cell) must run each time the
 * panel is shown: it destroys the previous clones, rebuilds every section list, reapplies each
 * section's open or closed state, and clears the selection. Item clicks find their SectionItem by
 * matching the clicked object's name against the names SetupItem gave the clones.
 * PanelFrameStepUpdate keeps the Start button in step with the selection and repositions the grids
 * for ten frames after each Setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class CraftingMenuPanel : GamePanel
	{
		/// <summary>
		/// Runtime record for one cloned item button; ItemIndex is the value passed back to the
		/// crafting calls, either a per-section slot number or a UnitType value.
		/// </summary>
		class SectionItem
		{
			public UILabel Title;
			public UISprite Icon;
			public UISprite Highlight;
			public Transform Transform;
			public CraftingItemType CraftingItemType;
			public int ItemIndex;
		}

		/// <summary>
		/// Groups the widgets of one section, looked up by name under the panel; Items keeps every
		/// clone so Setup can destroy them before rebuilding.
		/// </summary>
		class SectionTemplate
		{
			public Transform ItemTemplate;
			public UIGridExtended Grid;
			public CraftingItemType CraftingItemType;
			public Transform Header;
			public Transform Content;
			public Transform VisibilityPip;
			public readonly List<Transform> Items = new List<Transform>();

			public SectionTemplate(Transform panelTransform, CraftingItemType type, string titleName, string gridName, string headerName, string pipName, string contentName)
			{
				this.CraftingItemType = type;
				this.ItemTemplate = TransformHelpers.FindIncludingInactive(panelTransform, titleName);
				this.Grid = TransformHelpers.FindIncludingInactive(panelTransform, gridName).GetComponent<UIGridExtended>();
				this.Header = TransformHelpers.FindIncludingInactive(panelTransform, headerName);
				this.VisibilityPip = TransformHelpers.FindIncludingInactive(panelTransform, pipName);
				this.Content = TransformHelpers.FindIncludingInactive(panelTransform, contentName);
			}
		}

		/// <summary>
		/// Grid cell whose structure is being crafted for; set by Setup and read when Start is
		/// pressed.
		/// </summary>
		private KingdomsRealm.GridCell _cell;
		private readonly Dictionary<CraftingItemType, SectionTemplate> _sectionTemplates;
		private readonly List<SectionItem> _equipments;
		private readonly List<SectionItem> _medals;
		private readonly List<SectionItem> _units;
		private readonly List<SectionItem> _battleSupports;
		private readonly UIGridExtended _sectionsGrid;
		private readonly UIPanel _sectionsPanel;
		private SectionItem _selectedItem;
		private readonly UILabel _selectedTitle;
		private readonly UILabel _selectedDescription;
		private readonly UIButton _startButton;
		/// <summary>
		/// Count of frames repositioned since the last Setup; repositioning stops once it reaches
		/// 10.
		/// </summary>
		private int _dirty;
		private readonly UIScrollBar _scrollBar;
		/// <summary>
		/// Open or closed state per section, set only in the constructor and by header clicks, so
		/// it survives later Setup calls.
		/// </summary>
		private readonly Dictionary<CraftingItemType, bool> _isSectionOpen;

		public CraftingMenuPanel(PanelManager panelManager)
			: base(panelManager, GamePanelType.CraftingMenuPanel)
		{
			_sectionTemplates = new Dictionary<CraftingItemType, SectionTemplate>();
			_equipments = new List<SectionItem>();
			_medals = new List<SectionItem>();
			_units = new List<SectionItem>();
			_battleSupports = new List<SectionItem>();
			_isSectionOpen = new Dictionary<CraftingItemType, bool>();

			this.InitialiseLabel("PanelTitle", LocalizedStringID.Crafting_Title_ChooseItem);
			this.InitialiseLabel("0EquipmentsLabel", LocalizedStringID.Crafting_ChooseItem_Equipment);
			this.InitialiseLabel("2MedalsLabel", LocalizedStringID.Crafting_ChooseItem_Medals);
			this.InitialiseLabel("4UnitsLabel", LocalizedStringID.Crafting_ChooseItem_UnitBanners);
			this.InitialiseLabel("6BattleSupportLabel", LocalizedStringID.Crafting_ChooseItem_BattleSupport);
			this.InitialiseButton("Exit", OnExitClicked);
			this.InitialiseButton("CraftingMenuPanel", OnBackgroundClicked);
			_selectedTitle = this.GetLabel("SelectionTitleLabel");
			_selectedDescription = this.GetLabel("SelectionDescriptionLabel");
			_sectionsGrid = TransformHelpers.FindIncludingInactive(this.Transform, "Grid").GetComponent<UIGridExtended>();
			_sectionsPanel = TransformHelpers.FindIncludingInactive(this.Transform, "Container").GetComponent<UIPanel>();
			_scrollBar = TransformHelpers.FindIncludingInactive(this.Transform, "BarBackground").GetComponent<UIScrollBar>();
			_startButton = this.InitialiseButton("Start", OnShowCraftingItemPanel, OnShowCraftingItemPanelDisabled);

			// The name arguments must match objects under the panel; the header name is also what
			// SectionHeaderClicked switches on.
			_sectionTemplates.Add(CraftingItemType.Troopsequipments, new SectionTemplate(this.Transform, CraftingItemType.Troopsequipments, "Equipment", "EquipmentsGrid", "0Equipments", "0EquipmentsPip", "1EquipmentOptions"));
			_sectionTemplates.Add(CraftingItemType.Medals, new SectionTemplate(this.Transform, CraftingItemType.Medals, "Medal", "MedalsGrid", "2Medals", "2MedalsPip", "3MedalsOptions"));
			_sectionTemplates.Add(CraftingItemType.MilitaryUnit, new SectionTemplate(this.Transform, CraftingItemType.MilitaryUnit, "Unit", "UnitsGrid", "4Units", "4UnitsPip", "5UnitsOptions"));
			_sectionTemplates.Add(CraftingItemType.BattleConsumable, new SectionTemplate(this.Transform, CraftingItemType.BattleConsumable, "BattleSupport", "BattleSupportGrid", "6BattleSupport", "6BattlePip", "7BattleSupportOptions"));
			foreach (KeyValuePair<CraftingItemType, SectionTemplate> sectionTemplate in _sectionTemplates)
			{
				// Every header shares one handler, which tells the sections apart by the clicked
				// object's name.
				sectionTemplate.Value.Header.GetComponent<UIButtonClick>().OnClicked = SectionHeaderClicked;
			}

			// Remember these states, they should be independent of who is crafting, as it's the same that the active crafting panel posses.
			for (var craftingItemTypeInt = 0; craftingItemTypeInt < 4; ++craftingItemTypeInt)
			{
				// The four keys set here must be the same ones used for _sectionTemplates, because
				// UpdateSectionVisibility indexes both dictionaries by the same key and a missing
				// key throws.
				var craftingItemType = (CraftingItemType) craftingItemTypeInt;
				_isSectionOpen[craftingItemType] = true; 
			} 
		}

		/// <summary>
		/// Rebuilds the whole menu for a cell; the clones from any earlier Setup are removed first
		/// so lists and Items do not grow across calls.
		/// </summary>
		public void Setup(KingdomsRealm.GridCell cell)
		{
			_cell = cell;
			foreach (var sectionTemplate in _sectionTemplates)
			{
				foreach (var item in sectionTemplate.Value.Items)
				{
					// Unity defers Destroy until the end of the frame, so the old clones can still
					// exist briefly while the new ones are built.
					UnityEngine.Object.Destroy(item.gameObject);
				}
				sectionTemplate.Value.Items.Clear();
				// The template stays hidden; only its clones are activated, by SetupItem.
				NGUITools.SetActive(sectionTemplate.Value.ItemTemplate.gameObject, false);
			}
			foreach (var sectionTemplate in _sectionTemplates)
			{
				// SetupSection first shows Content for a non-empty section, then
				// UpdateSectionVisibility may hide it again if the player closed that section;
				// reversing the two would ignore the stored state.
				this.SetupSection(sectionTemplate.Value);
				this.UpdateSectionVisibility(sectionTemplate.Key);
			}

			this.ResetSelection();
			if (Client.IsSmallScreen)
				this.Transform.localScale = UnityEngine.Vector3.one * (Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.CraftingMenuPanelScale : 1f);

			// Restarting the counter gives the grids another ten frames of repositioning for the
			// new clones; the direct call below does the first at once.
			_dirty = 0;
			_scrollBar.value = 0f;
			this.PanelFrameStepUpdate(0f);
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// Start is shown only while something is selected and is enabled only if that item can
			// be crafted now.
			NGUITools.SetActive(_startButton.gameObject, _selectedItem != null);
			_startButton.isEnabled = this.CanCraftSelectedItem;

			// Clipping is reassigned every frame, ending on AlphaClip.
			_sectionsPanel.clipping = UIDrawCall.Clipping.None;
			_sectionsPanel.clipping = UIDrawCall.Clipping.AlphaClip;

			// The grid gets repositioned a few times after setup to work out where things should be.
			// We really only need to re-adjust after items are enabled/disabled, but it's a little bit more fiddly.
			if (_dirty < 10)
			{
				++_dirty;
				foreach (var sectionTemplate in _sectionTemplates) 
				{
					sectionTemplate.Value.Grid.Reposition();
				}
				_sectionsGrid.Reposition();
			}
		}

		/// <summary>
		/// False with no selection; otherwise asks the realm state, passing ItemIndex through the
		/// same UnitType cast for every section type.
		/// </summary>
		bool CanCraftSelectedItem
		{
			get
			{
				if (_selectedItem == null)
					return false;

				return ClientRealmState.CanCraftItem(_selectedItem.CraftingItemType, (UnitType) _selectedItem.ItemIndex);
			}
		}

		/// <summary>
		/// Fills one section through its type-specific builder and hides the header and content
		/// when that builder added nothing; only the unit section can end up empty, since the
		/// others always add four, four and one items.
		/// </summary>
		private void SetupSection(SectionTemplate sectionTemplate)
		{
			bool isEnabled = false;
			switch (sectionTemplate.CraftingItemType)
			{
				case CraftingItemType.Troopsequipments:
					this.AddEquipmentsToSection(sectionTemplate);
					isEnabled = _equipments.Count > 0;
					break;
				case CraftingItemType.Medals:
					this.AddMedalsToSection(sectionTemplate);
					isEnabled = _medals.Count > 0;
					break;
				case CraftingItemType.MilitaryUnit:
					this.AddUnitsToSection(sectionTemplate);
					isEnabled = _units.Count > 0;
					break;
				case CraftingItemType.BattleConsumable:
					this.AddBattleSupportsToSection(sectionTemplate);
					isEnabled = _battleSupports.Count > 0;
					break;
			}
			NGUITools.SetActive(sectionTemplate.Header.gameObject, isEnabled);
			NGUITools.SetActive(sectionTemplate.Content.gameObject, isEnabled);
		}

		/// <summary>
		/// Clones the section's item template under its grid, records the clone in Items for later
		/// destruction, and finds its label and sprites; the Frame highlight starts hidden.
		/// </summary>
		private SectionItem CreateChild(SectionTemplate sectionTemplate)
		{
			var child = NGUITools.AddChild(sectionTemplate.Grid.gameObject, sectionTemplate.ItemTemplate.gameObject).transform;

			sectionTemplate.Items.Add(child);

			var template = new SectionItem();
			template.Transform = child;
			template.Title = this.GetLabel("NameLabel", child);
			template.Icon = this.GetSprite("Icon", child);
			template.Highlight = this.GetSprite("Frame", child);
			template.CraftingItemType = sectionTemplate.CraftingItemType;
			NGUITools.SetActive(template.Highlight.gameObject, false);
			return template;
		}

		/// <summary>
		/// Adds one item per slot 0 to 3; the slot number becomes ItemIndex and is turned back into
		/// an equipment type by GetItemDescription.
		/// </summary>
		private void AddEquipmentsToSection(SectionTemplate sectionTemplate)
		{
			_equipments.Clear();
			for (var i = 0; i < 4; ++i)
			{
				var child = this.CreateChild(sectionTemplate);
				var equipmentType = KingdomsRealm.CraftingItem.GetEquipmentTypeFromIndex(i);
				var name = this.LanguageManager.GetLocalizedString(EquipmentTypeInfo.GetEquipmentTypeNameID(equipmentType));
				var spriteName = EquipmentItemTypeInfo.GetEquipmentSpriteName(equipmentType);
				SetupItem(child, i, name, spriteName);
				_equipments.Add(child);
			}
		}

		/// <summary>
		/// Same pattern as the equipment section, mapping slots 0 to 3 to medal types.
		/// </summary>
		private void AddMedalsToSection(SectionTemplate sectionTemplate)
		{
			_medals.Clear();
			for (var i = 0; i < 4; ++i)
			{
				var child = this.CreateChild(sectionTemplate);
				var medalType = KingdomsRealm.CraftingItem.GetMedalType(i);
				var medalNameID = EquipmentItemTypeInfo.GetMedalNameID(medalType);
				var spriteName = EquipmentItemTypeInfo.GetEquipmentItemSpriteName(medalType);
				SetupItem(child, i, this.LanguageManager.GetLocalizedString(medalNameID), spriteName);
				_medals.Add(child);
			}
		}

		/// <summary>
		/// Scans unit type values 0 to 34 and keeps those passing all three filters; ItemIndex
		/// holds the UnitType value itself, so later casts recover the unit.
		/// </summary>
		private void AddUnitsToSection(SectionTemplate sectionTemplate)
		{
			_units.Clear();

			// Add existing unique units here 
			for (var unitTypeInt = 0; unitTypeInt < 35; ++unitTypeInt)
			{
				var unitType = (UnitType) unitTypeInt;
				if (!UnitTypeInfo.IsUserUnit(unitType))
					continue;

				if (!ClientRealmState.IsCraftableMilitaryUnit(unitType))
					continue;

				// If the unit is already crafted in ANY castle, don't show it
				if (ClientRealmState.ClientCraftingManager.IsCraftingUnit(unitType))
					continue;

				var child = this.CreateChild(sectionTemplate);
				var name = this.LanguageManager.GetLocalizedString(UnitTypeInfo.GetNameLocalizedStringID(unitType));
				var spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType, false);
				SetupItem(child, unitTypeInt, name, spriteName);
				_units.Add(child);
			}

			// Sizes the grid and its parent to four items per row: for example 6 units with an
			// item height of 100 give Ceiling(1.5) = 2 rows and a height of 200; no units give 0.
			int itemHeight = sectionTemplate.ItemTemplate.GetComponent<UIWidget>().height;
			int rowCount = (int) Math.Ceiling(_units.Count / 4f);
			int neededHeight = rowCount * itemHeight;

			sectionTemplate.Grid.transform.parent.GetComponent<UIWidget>().height = neededHeight;		
			sectionTemplate.Grid.transform.GetComponent<UIWidget>().height = neededHeight;
		}

		/// <summary>
		/// Adds the single battle support item with ItemIndex 0.
		/// </summary>
		private void AddBattleSupportsToSection(SectionTemplate sectionTemplate)
		{
			_battleSupports.Clear();
			var child = this.CreateChild(sectionTemplate);
			var name = this.LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_ChooseItem_Amulet);
			var spriteName = EquipmentItemTypeInfo.GetCraftingBraceletSpriteName();
			SetupItem(child, 0, name, spriteName);
			_battleSupports.Add(child);
		}

		private void OnBackgroundClicked(UnityEngine.GameObject button)
		{
			this.ResetSelection();
		}

		/// <summary>
		/// Toggles the stored state of the section whose header name matches, then repositions the
		/// outer grid so later sections move up or down; an unmatched name only repositions.
		/// </summary>
		private void SectionHeaderClicked(UnityEngine.GameObject button)
		{
			switch (button.name)
			{
				case "0Equipments":
					_isSectionOpen[CraftingItemType.Troopsequipments] = !_isSectionOpen[CraftingItemType.Troopsequipments];
					this.UpdateSectionVisibility(CraftingItemType.Troopsequipments);
					break;
				case "2Medals":
					_isSectionOpen[CraftingItemType.Medals] = !_isSectionOpen[CraftingItemType.Medals];
					this.UpdateSectionVisibility(CraftingItemType.Medals);
					break;
				case "4Units":
					_isSectionOpen[CraftingItemType.MilitaryUnit] = !_isSectionOpen[CraftingItemType.MilitaryUnit];
					this.UpdateSectionVisibility(CraftingItemType.MilitaryUnit);
					break;
				case "6BattleSupport":
					_isSectionOpen[CraftingItemType.BattleConsumable] = !_isSectionOpen[CraftingItemType.BattleConsumable];
					this.UpdateSectionVisibility(CraftingItemType.BattleConsumable);
					break;
			}

			_sectionsGrid.Reposition();
		}
		
		private void UpdateSectionVisibility(CraftingItemType craftingItemType)
		{
			var isSectionOpen = _isSectionOpen[craftingItemType];

			// Show / Hide Section Options
			NGUITools.SetActive(_sectionTemplates[craftingItemType].Content.gameObject, isSectionOpen);
			// Rotates the pip about the Z axis: -90 degrees when open, 90 when closed.
			_sectionTemplates[craftingItemType].VisibilityPip.rotation = UnityEngine.Quaternion.AngleAxis(isSectionOpen ? -90 : 90, UnityEngine.Vector3.forward);
		}

		/// <summary>
		/// Labels a clone, greys its icon when it cannot be crafted now, and picks its click
		/// handler by section type.
		/// </summary>
		private void SetupItem(SectionItem item, int index, string name, string spriteName)
		{
			item.Title.text = name;
			item.Icon.spriteName = spriteName;
			// Gives the clone a unique name used by the click handlers to find it: index 7 with
			// title Archer becomes "07 Archer".
			item.Transform.name = index.ToString("D2") + " " + item.Title.text;
			item.ItemIndex = index;
			var itemCanBeCrafted = this.ClientRealmState.CanCraftItem(item.CraftingItemType, (UnitType) item.ItemIndex);
			item.Icon.color = itemCanBeCrafted ? UnityEngine.Color.white : UnityEngine.Color.gray;

			var button = item.Transform.GetComponent<UIButtonClick>();
			switch (item.CraftingItemType)
			{
				case CraftingItemType.Troopsequipments:
					button.OnClicked = OnEquipmentClicked;
					break;
				case CraftingItemType.Medals:
					button.OnClicked = OnMedalClicked;
					break;
				case CraftingItemType.BattleConsumable:
					button.OnClicked = OnBattleSupportClicked;
					break;
				case CraftingItemType.MilitaryUnit:
					// Only units get a separate disabled handler; other types stay selectable even
					// when grey, and Start is then shown but disabled.
					if (itemCanBeCrafted)
						button.OnClicked = OnUnitClicked;
					else
						button.OnClicked = OnUnitClickedDisabled;
					break;
			}

			NGUITools.SetActive(item.Transform.gameObject, true);
		}

		/// <summary>
		/// Selection is shown by icon overbright, not by the Frame highlight, so clearing it means
		/// zeroing overbright on every item in all four lists.
		/// </summary>
		private void ResetSelection()
		{
			_selectedItem = null;
			foreach (var item in _equipments)
				item.Icon.overbright = 0f;
			foreach (var item in _medals)
				item.Icon.overbright = 0f;
			foreach (var item in _units)
				item.Icon.overbright = 0f;
			foreach (var item in _battleSupports)
				item.Icon.overbright = 0f;
			
			_selectedTitle.text = string.Empty;
			_selectedDescription.text = string.Empty;

			// The title was just emptied, so this always hides the selection pane.
			NGUITools.SetActive(_selectedTitle.parent.gameObject, _selectedTitle.text.Length > 0);
		}

		/// <summary>
		/// Resets first, so if no item name matches the clicked object nothing stays selected; the
		/// same holds for the other section click handlers.
		/// </summary>
		private void OnEquipmentClicked(UnityEngine.GameObject button)
		{
			this.ResetSelection();
			foreach (var item in _equipments)
			{
				if (item.Transform.name == button.name)
					_selectedItem = item;
			}
			if (_selectedItem != null)
				this.UpdateItemDescription(_selectedItem);
		}

		private void OnMedalClicked(UnityEngine.GameObject button)
		{
			this.ResetSelection();
			foreach (var item in _medals)
			{
				if (item.Transform.name == button.name)
					_selectedItem = item;
			}
			if (_selectedItem != null)
				this.UpdateItemDescription(_selectedItem);
		}

		private void OnUnitClicked(UnityEngine.GameObject button)
		{
			this.ResetSelection();
			foreach (var item in _units)
			{
				if (item.Transform.name == button.name)
					_selectedItem = item;
			}
			if (_selectedItem != null)
				this.UpdateItemDescription(_selectedItem);
		}

		private void OnUnitClickedDisabled(UnityEngine.GameObject button)
		{
			this.ClientRealmState.ShowMessage(LocalizedStringID.UnitSelection_Description_Unique, false, 0f, true);
		}

		private void OnBattleSupportClicked(UnityEngine.GameObject button)
		{
			this.ResetSelection();
			foreach (var item in _battleSupports)
			{
				if (item.Transform.name == button.name)
					_selectedItem = item;
			}
			if (_selectedItem != null)
				this.UpdateItemDescription(_selectedItem);
		}

		/// <summary>
		/// Fills the description pane, brightens the chosen icon and shows the pane whenever the
		/// title is non-empty.
		/// </summary>
		private void UpdateItemDescription(SectionItem  selectionItem)
		{
			_selectedTitle.text = selectionItem.Title.text;
			_selectedDescription.text = this.GetItemDescription(selectionItem);
			selectionItem.Icon.overbright = 1f;

			NGUITools.SetActive(_selectedTitle.parent.gameObject, _selectedTitle.text.Length > 0);
		}

		private void OnExitClicked(UnityEngine.GameObject button)
		{
			this.GamePanelManager.HideCurrentPanel(false);
		}

		/// <summary>
		/// Relies on a selection existing, which holds because Start is active only while
		/// _selectedItem is set. A blacksmith structure on the cell also gets the choice copied
		/// onto it before the crafting manager is told, then this panel closes and the crafting
		/// item panel opens for the same cell.
		/// </summary>
		private void OnShowCraftingItemPanel(UnityEngine.GameObject button)
		{
			var clientBlacksmith = _cell.Structure as ClientBlacksmithStructure;
			if (clientBlacksmith != null)
			{
				clientBlacksmith.CraftingItemType = _selectedItem.CraftingItemType;
				clientBlacksmith.ItemIndex = _selectedItem.ItemIndex;
				clientBlacksmith.LastQualityBarFlashed = -10;
			}

			this.ClientRealmState.ClientCraftingManager.SetCraftingItemToCell(_cell, _selectedItem.CraftingItemType, _selectedItem.ItemIndex);
			this.GamePanelManager.HideCurrentPanel(false);
			this.GamePanelManager.TryShowCraftingItemMenuPanel(_cell, true, CraftingItemType.None, 0);
		}

		private void OnShowCraftingItemPanelDisabled(UnityEngine.GameObject button)
		{
			this.ClientRealmState.ShowMessage(LocalizedStringID.UnitSelection_Description_Unique, false, 0f, true);
		} 

		/// <summary>
		/// Medal descriptions are format strings filled with the medal's value from the battle
		/// settings; any other type not listed returns null.
		/// </summary>
		private string GetItemDescription(SectionItem selectionItem)
		{
			switch (selectionItem.CraftingItemType)
			{
				case CraftingItemType.Troopsequipments:
					var equipmentType = KingdomsRealm.CraftingItem.GetEquipmentTypeFromIndex(selectionItem.ItemIndex);
					return this.LanguageManager.GetLocalizedString(EquipmentTypeInfo.GetEquipmentTypeDescriptionID(equipmentType));
				case CraftingItemType.Medals:
					var medalType = KingdomsRealm.CraftingItem.GetMedalType(selectionItem.ItemIndex);
					var medalValue = this.m_clientRealm.BattleSystemSettings.GetEquipmentValue(medalType);
					var medalDescription = EquipmentItemTypeInfo.GetMedalDescriptionID(medalType);
					return string.Format(this.LanguageManager.GetLocalizedString(medalDescription), medalValue);
				case CraftingItemType.MilitaryUnit:
					var unitType = (UnitType)selectionItem.ItemIndex;
					return this.LanguageManager.GetLocalizedString(UnitTypeInfo.GetDescriptionLocalizedStringID(unitType));
				case CraftingItemType.BattleConsumable:
					return this.LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_ChooseItem_Amulet_Description);
			}

			return null;
		}
	}
}
