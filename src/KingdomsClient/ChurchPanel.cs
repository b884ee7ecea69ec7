/*
 * Offers up to three church artifacts, one per column of three consecutive power slots. Each
 * option shows the artifact of the first still-locked power in its column. Every update recomputes
 * the options, hides columns with nothing left to unlock, and highlights the selected option. It
 * shows the artifact and power details only while a selection exists. Confirm asks the realm state
 * to unlock the chosen power on the church cell passed to Setup.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient {
	
	public class ChurchPanel : GamePanel {
		
		/// <summary>
		/// Three options times three powers per column, so slots 0 to 8 are covered.
		/// </summary>
		private const int OptionsCount = 3;
		private const int ChurchPowersPerColumn = 3;
		private readonly UIButton[] m_optionButtons = new UIButton[OptionsCount];
		private readonly UISprite[] m_optionSprites = new UISprite[OptionsCount];
		private readonly UISprite[] m_optionBorderSprites = new UISprite[OptionsCount];
		
		/// <summary>
		/// -1 means no option is selected; OptionClicked sets it and Setup resets it.
		/// </summary>
		private int m_currentOptionIndex = -1;
		private KingdomsRealm.GridCell m_currentCell;
		/// <summary>
		/// Artifact of the selected column, captured when the option was clicked; None means there
		/// is nothing to show or confirm.
		/// </summary>
		ArtifactType m_currentArtifact;
		
		private readonly UILabel m_optionName;
		private readonly UILabel m_optionFlavor;
		private readonly UILabel m_powerName;
		private readonly UILabel m_powerFlavor;
		private readonly UISprite m_powerSprite;
		private readonly UIButton m_confirmButton;
		private readonly UIGridExtended m_optionsGrid;
		
		public ChurchPanel(PanelManager panelManager) : base(panelManager, GamePanelType.ChurchPanel) {
			Transform t = TransformHelpers.FindIncludingInactive(Transform, "Title");
			var titleLabel = t.GetComponent<UILabel>();
			titleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Church_Title);
			Transform[] transforms = {
				TransformHelpers.FindIncludingInactive(Transform, "Option1"),
				TransformHelpers.FindIncludingInactive(Transform, "Option2"),
				TransformHelpers.FindIncludingInactive(Transform, "Option3")
			};

			m_optionsGrid = TransformHelpers.FindIncludingInactive(Transform, "1Thumbs").GetComponent<UIGridExtended>();
			m_optionsGrid.animateSmoothly = false;

			// Every option routes clicks to OptionClicked, which tells them apart by game object
			// name.
			for (int i = 0; i < OptionsCount; i++) {
				m_optionButtons[i] = transforms[i].GetComponent<UIButton>();
				m_optionSprites[i] = TransformHelpers.FindIncludingInactive(transforms[i], "Icon").GetComponent<UISprite>();
				m_optionBorderSprites[i] = transforms[i].GetComponent<UISprite>();
				UIButtonClick buttonClickScript = transforms[i].GetComponent<UIButtonClick>();
				buttonClickScript.OnClicked = OptionClicked;
			}
			
			m_optionName = TransformHelpers.FindIncludingInactive(Transform, "1NameLabel").GetComponent<UILabel>();
			m_optionFlavor = TransformHelpers.FindIncludingInactive(Transform, "2FlavorTextLabel").GetComponent<UILabel>();
			m_powerName = TransformHelpers.FindIncludingInactive(Transform, "3PowerNameLabel").GetComponent<UILabel>();
			m_powerFlavor = TransformHelpers.FindIncludingInactive(Transform, "6PowerFlavorTextLabel").GetComponent<UILabel>();
			m_powerSprite = TransformHelpers.FindIncludingInactive(Transform, "5PowerSprite").GetComponent<UISprite>();
			
			GameObject cancel = TransformHelpers.FindIncludingInactive(Transform, "Cancel").gameObject;
			GameObject confirm = TransformHelpers.FindIncludingInactive(Transform, "Confirm").gameObject;
			m_confirmButton = confirm.GetComponent<UIButton>();
			UIButtonClick cancelClick = cancel.GetComponent<UIButtonClick>();
			cancelClick.OnClicked = OnCancel;
			UIButtonClick confirmClick = confirm.GetComponent<UIButtonClick>();
			confirmClick.OnClicked = OnConfirmed;
		}
		
		/// <summary>
		/// Resets the selection for the new cell and draws once with a zero delta, so the panel is
		/// correct before the first frame update.
		/// </summary>
		public void Setup(KingdomsRealm.GridCell cell)
		{
			m_currentCell = cell;
			m_currentOptionIndex = -1;
			m_currentArtifact = ArtifactType.None;
			PanelFrameStepUpdate(0f);
		}

		public override void PanelFrameStepUpdate(float deltaTime) {
			base.PanelFrameStepUpdate(deltaTime);
			
			// Recomputed each update, so an option vanishes once all powers in its column are
			// unlocked.
			ArtifactType[] artifacts = {
				GetCurrentArtifactForColumn(0),
				GetCurrentArtifactForColumn(1),
				GetCurrentArtifactForColumn(2),
			};
			
			for (int i = 0; i < OptionsCount; i++) {
				if (artifacts[i] == ArtifactType.None) {
					NGUITools.SetActive(m_optionButtons[i].gameObject, false);
				} else {
					m_optionSprites[i].spriteName = ArtifactTypeInfo.GetArtifactSpriteName(artifacts[i]);
					NGUITools.SetActive(m_optionButtons[i].gameObject, true);
				}
				
				// Only the selected option is highlighted, and only if it held an artifact when
				// clicked.
				if (m_currentOptionIndex == i && m_currentArtifact != ArtifactType.None) {
					NGUITools.SetActive(TransformHelpers.FindIncludingInactive(m_optionButtons[i].transform, "Highlight").gameObject, true);
				} else {
					NGUITools.SetActive(TransformHelpers.FindIncludingInactive(m_optionButtons[i].transform, "Highlight").gameObject, false);
				}
				
				m_optionButtons[i].isEnabled = true;
			}
			
			// Lays out the grid again after options were shown or hidden.
			m_optionsGrid.Reposition();
			
			if (m_currentOptionIndex >= 0 && m_currentArtifact != ArtifactType.None) {
				PowerType power = ArtifactTypeInfo.GetPowerType(m_currentArtifact);
				m_optionName.text = LanguageManager.GetLocalizedString(ArtifactTypeInfo.GetArtifactNameStringID(m_currentArtifact));
				m_optionFlavor.text = LanguageManager.GetLocalizedString(ArtifactTypeInfo.GetArtifactFlavourStringID(m_currentArtifact));
				
				m_powerName.text = GamePanelManager.GetPowerName(power);
				m_powerFlavor.text = GamePanelManager.GetPowerDescriptionText(power);
				m_powerSprite.spriteName = PowerTypeInfo.GetRealmPowerSpriteName(power);
				
				NGUITools.SetActive(m_optionFlavor.gameObject, true);
				NGUITools.SetActive(m_powerName.gameObject, true);
				NGUITools.SetActive(m_powerFlavor.gameObject, true);
				NGUITools.SetActive(m_powerSprite.gameObject, true);
				NGUITools.SetActive(m_confirmButton.gameObject, true);
			} else {
				HideInfo();
			}
		}
		
		/// <summary>
		/// Scans the column's slots in order and returns the artifact of the first power that is
		/// not yet unlocked, so an option moves along its column as powers unlock. Column 1 checks
		/// slots 3, 4 and 5: if slot 3 is unlocked and slot 4 is not, slot 4's artifact is
		/// returned. None means every power in the column is unlocked.
		/// </summary>
		private ArtifactType GetCurrentArtifactForColumn(int column) {
			int startingSlot = ChurchPowersPerColumn * column;
			int finishSlot = startingSlot + (ChurchPowersPerColumn - 1);
			for (int i = startingSlot; i <= finishSlot; i++) {
				PowerType powerType = m_clientRealm.BattleSystemSettings.GetPowerType(i);
				if (!ClientRealmState.MilitaryConfig.IsPowerUnlocked(powerType)) {
					return PowerTypeInfo.GetArtifactType(powerType);
				}
			}
			return ArtifactType.None;
		}
		
		/// <summary>
		/// Shows a prompt in place of the name and hides every detail widget, Confirm included, so
		/// nothing can be confirmed without a selection.
		/// </summary>
		private void HideInfo()
		{
			m_optionName.text = LanguageManager.GetLocalizedString(LocalizedStringID.Church_ChooseArtifact);
			
			NGUITools.SetActive(m_optionFlavor.gameObject, false);
			NGUITools.SetActive(m_powerName.gameObject, false);
			NGUITools.SetActive(m_powerFlavor.gameObject, false);
			NGUITools.SetActive(m_powerSprite.gameObject, false);
			NGUITools.SetActive(m_confirmButton.gameObject, false);
		}
		
		private void OnCancel(GameObject button)
		{
			GamePanelManager.HideCurrentPanel(false);
		}
		
		/// <summary>
		/// The panel closes whether or not an artifact was selected.
		/// </summary>
		private void OnConfirmed(GameObject button)
		{
			if (m_currentArtifact != ArtifactType.None) {
				ClientRealmState.IssueUnlockPowerType(m_currentCell, ArtifactTypeInfo.GetPowerType(m_currentArtifact));
			}
			GamePanelManager.HideCurrentPanel(false);
		}
		
		/// <summary>
		/// Only the three known names change the index. Nothing is redrawn here, so the selection
		/// appears on the next PanelFrameStepUpdate call.
		/// </summary>
		private void OptionClicked(GameObject button) {
			switch(button.name) {
			case "Option1":
				m_currentOptionIndex = 0;
				break;
			case "Option2":
				m_currentOptionIndex = 1;
				break;
			case "Option3":
				m_currentOptionIndex = 2;
				break;
			}
			m_currentArtifact = GetCurrentArtifactForColumn(m_currentOptionIndex);
		}
	}
}
