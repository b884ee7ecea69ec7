/*
 * Panel for a raider or invader event: either an army appearing, or the completion of its looting.
 * Setup picks the title, image, header and text from two flags, raider versus invader and looting
 * versus not. A looting event shows a resource grid and hides Locate; any other event shows
 * Locate, which pans the camera to the event's cell. After each realm update, a non-looting
 * event's panel closes itself once its cell is no longer a raider or invader camp. Setup must run
 * before Locate or that check reads m_event.
 */
using UnityEngine;

public class RaidersInvadersPanel : KingdomsClient.GamePanel
{
	/// <summary>
	/// Duration, in seconds, passed to the camera pan when Locate is clicked.
	/// </summary>
	private const float LocateSeconds = 1;
	private RaiderInvaderEvent m_event;
	private readonly UIButton m_locateButton;

	public RaidersInvadersPanel(KingdomsClient.PanelManager panelManager)
		: base(panelManager, KingdomsClient.GamePanelType.RaidersInvadersPanel, null)
	{
		KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Confirm").GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnConfirmClicked;

		m_locateButton = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "LocateButton").GetComponent<UIButton>();
		KingdomsClient.TransformHelpers.FindIncludingInactive(m_locateButton.transform, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_Locate);
		m_locateButton.GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnLocateClicked;
	}

	public void Setup(RaiderInvaderEvent raiderInvaderEvent)
	{
		m_event = raiderInvaderEvent;

		var isRaider = raiderInvaderEvent.IsRaider;
		var isLooting = m_event.EventType == RaiderInvaderEventType.CompletesLooting;

		// Four titles: looting completion or appearance, each for raiders or invaders.
		LocalizedStringID localizedStringId = isLooting ? (isRaider ? LocalizedStringID.Events_LootRaidersTitle : LocalizedStringID.Events_LootInvadersTitle) : (isRaider ? LocalizedStringID.RaiderEvent_Title : LocalizedStringID.InvaderEvent_Title);
		SetTitle(localizedStringId);

		KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Image").GetComponent<UISprite>().spriteName = isRaider ? "RE_enemy_raiders" : "RE_enemy_invaders";

		var infoPanelTransform = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Info");

		var headerLabel = KingdomsClient.TransformHelpers.FindIncludingInactive(KingdomsClient.TransformHelpers.FindIncludingInactive(infoPanelTransform, "Header"), "Label").GetComponent<UILabel>();
		// Looting uses a fixed header ID, passed by its enum name; otherwise the army name itself
		// is used as the localization key.
		string locStr = isLooting ? (isRaider ? LocalizedStringID.RaiderLoot_Header.ToString() : LocalizedStringID.InvaderLoot_Header.ToString()) : raiderInvaderEvent.ArmyName;
		headerLabel.text = LanguageManager.GetLocalizedString(locStr);

		var textLabel = KingdomsClient.TransformHelpers.FindIncludingInactive(infoPanelTransform, "Text").GetComponent<UILabel>();
		// Non-looting text passes the event's loot percent as the format argument of the localized
		// info string.
		string text = isLooting ? LanguageManager.GetLocalizedString(isRaider ? LocalizedStringID.Events_LootRaidersDescription : LocalizedStringID.Events_LootInvadersDescription) : string.Format(LanguageManager.GetLocalizedString(isRaider ? LocalizedStringID.RaiderEvent_Info : LocalizedStringID.InvaderEvent_Info), raiderInvaderEvent.LootPercent);
		textLabel.text = text;

		var bottomSection = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "BottomSection");
		KingdomsClient.TransformHelpers.FindIncludingInactive(bottomSection, "LocateButton").gameObject.SetActive(!isLooting);

		var lootGrid = KingdomsClient.TransformHelpers.FindIncludingInactive(bottomSection, "Grid");
		lootGrid.gameObject.SetActive(isLooting);

		if (isLooting)
		{
			// Every grid entry is first activated and set to "0", so resources missing from this
			// loot show zero rather than a value left from an earlier event.
			foreach (Transform t in lootGrid.transform)
			{
				NGUITools.SetActive(t.gameObject, true);
				KingdomsClient.TransformHelpers.FindIncludingInactive(t, "Label").GetComponent<UILabel>().text = "0";
			}

			// The cast assumes every CompletesLooting event is a
			// RaiderInvaderCompleteLootingEvent; any other type throws here.
			var loot = ((RaiderInvaderCompleteLootingEvent)raiderInvaderEvent).Loot;
			foreach (var keyValue in loot.Items)
			{
				// Each loot key's name must match a child of the grid holding a Label.
				var resouceTransform = KingdomsClient.TransformHelpers.FindIncludingInactive(lootGrid, keyValue.Key.ToString());
				KingdomsClient.TransformHelpers.FindIncludingInactive(resouceTransform, "Label").GetComponent<UILabel>().text = keyValue.Value.ToString();
			}

			lootGrid.GetComponent<UIGridExtended>().Reposition();
		}
	}

	public override void PostRealmDeserialization(int ackID)
	{
		// Only non-looting events whose cell no longer hosts a camp close the panel. A null event
		// or cell leaves it open.
		if (m_event != null && null != m_event.GridCell
            && m_event.EventType != RaiderInvaderEventType.CompletesLooting
			&& !m_event.GridCell.IsRaiderCamp 
			&& !m_event.GridCell.IsInvaderCamp)
		{
			GamePanelManager.HideCurrentPanel();
		}
	}

	private void OnLocateClicked(GameObject button)
	{
		// The event's cell is cast to the client cell type to get its position for the camera pan.
		ClientRealmState.TryPanCamera(((KingdomsClient.ClientGridCell)m_event.GridCell).Position, LocateSeconds);
		GamePanelManager.HideCurrentPanel();
	}

	private void OnConfirmClicked(GameObject button)
	{
		GamePanelManager.HideCurrentPanel();
	}
}
