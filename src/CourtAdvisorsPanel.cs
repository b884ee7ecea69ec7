/*
 * Unity component that stores a single SeasonType value on its game object.
 */
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

public class CourtAdvisorsPanel : KingdomsClient.GamePanel {
	
	/// <summary>
	/// Label that shows the remaining advisor time; it is visible only while an advisor is active.
	/// </summary>
	private readonly UILabel m_advisorTimeLeft;
	
	public CourtAdvisorsPanel(KingdomsClient.GamePanelManager panelManager) : base(panelManager, KingdomsClient.GamePanelType.CourtAdvisorsPanel) {
		InitialiseLabel("Title", LocalizedStringID.Advisors_Title);
		
		InitialiseLabel("Benefits", LocalizedStringID.Advisors_Header_Benefits);
		// Indices 0 to 2 are read, one percentage per benefit line, and each is put into its own
		// localized format string.
		int[] effects = ClientRealmState.BattleSystemSettings.AdvisorEffectPercentages;
		UILabel benefitsList = InitialiseLabel("BenefitsList",
			"<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Advisors_Benefit1), effects[0]));
		benefitsList.text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Advisors_Benefit2), effects[1]);
		benefitsList.text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Advisors_Benefit3), effects[2]);
		
		
		m_advisorTimeLeft = TransformHelpers.FindIncludingInactive(Transform, "TimeLeft").GetComponent<UILabel>();
		
		// Set up the buy buttons with costs, and click handlers	
		int durationLevel = 0;
		foreach (Transform button in TransformHelpers.FindIncludingInactive(Transform, "BuyButtons")) {
			button.GetComponent<UIButtonClick>().OnClicked = OnBuyClicked;
			button.GetComponent<UIButtonClick>().OnClickedDisabled = OnBuyClickedDisabled;
			
			// Each button's name must parse as an integer. It indexes AdvisorDurations and picks
			// the singular key for 0 and the plural key above that. For example, a button named 2
			// uses Advisors_Duration_Days with the day count taken from AdvisorDurations[2].
			int duration = int.Parse(button.name);
			string durationText = "Advisors_Duration_Day" + ((duration > 0) ? "s" : string.Empty);			
			int seconds = ClientRealmState.BattleSystemSettings.AdvisorDurations[duration];
			// Integer division, so a duration that is not a whole number of days is shown rounded
			// down, e.g. 129600 seconds with a 86400-second day shows 1.
			int days = seconds / TimePeriod.Day;
			TransformHelpers.FindIncludingInactive(button, "Label").GetComponent<UILabel>().text =
				string.Format(LanguageManager.GetLocalizedString(durationText), days);	
					
			UILabel costLabel =	TransformHelpers.FindIncludingInactive(button, "Cost").GetComponent<UILabel>();
			// The shown price comes from durationLevel, which counts buttons in child order from
			// 0, not from the parsed name; level 1 maps to the gold cost type one after
			// Advisor1Day.
			int cost = AdvisorCost(durationLevel++).Amount((ResourceType.Gold));
			costLabel.text = cost.ToString();
		}
		
		TransformHelpers.FindIncludingInactive(Transform, "Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;
	}
	
	/// <summary>
	/// Draws the current state at once; PanelFrameStepUpdate repeats the same two steps on each
	/// call, so prices and timer follow live resources.
	/// </summary>
	public void Setup ()
	{
		UpdateButtons();
		UpdateTime();
	}
	
	public override void PanelFrameStepUpdate(float deltaTime ) {
		UpdateButtons();
		UpdateTime();
	}

	private void UpdateButtons()
	{
		bool hasAdvisor = ClientRealmState.HasActiveAdvisor;
		
		// hide buy buttons if there is an active advisor
		Transform buttons = TransformHelpers.FindIncludingInactive(Transform, "BuyButtons");
		NGUITools.SetActive(buttons.gameObject, !hasAdvisor);
		foreach (Transform buyButton in buttons) {
			// grey out button like with buildings whether you can't afford it
			int duration = int.Parse(buyButton.name);
			ConstructionCost cost = AdvisorCost(duration);
			bool canAfford = ClientRealmState.CanAfford(cost);
			// Enabled only with no active advisor and enough gold; clicks on a disabled button go
			// to OnBuyClickedDisabled instead.
			buyButton.GetComponent<UIButton>().isEnabled = !(hasAdvisor || !canAfford);
		}
	}
	
	private void UpdateTime() {
		// The header text follows the advisor state on every refresh, switching between time
		// remaining and duration.
		InitialiseLabel("Duration", ClientRealmState.HasActiveAdvisor ? LocalizedStringID.Advisors_Header_TimeRemaining : LocalizedStringID.Advisors_Header_Duration);
		
		// show time left on active advisor 
		bool hasAdvisor = ClientRealmState.HasActiveAdvisor;
		NGUITools.SetActive(m_advisorTimeLeft.gameObject, hasAdvisor);
		if (hasAdvisor) {
			m_advisorTimeLeft.text = UIManager.FormatTimePartial(ClientRealmState.AdvisorTimeRemaining);
		}
	}

	/// <summary>
	/// The button's name is sent as the duration level; affordability is not checked here, only by
	/// UpdateButtons disabling the button.
	/// </summary>
	private void OnBuyClicked(GameObject button) {
		int durationLevel = int.Parse(button.name);
		ClientRealmState.IssueBuyAdvisorOrder(durationLevel);
	}
	
	/// <summary>
	/// Only an unaffordable cost produces a message, so a button disabled because an advisor is
	/// active gives no feedback.
	/// </summary>
	private void OnBuyClickedDisabled(GameObject button) {
		int durationLevel = int.Parse(button.name);
		ConstructionCost cost = AdvisorCost(durationLevel);
		if (!ClientRealmState.CanAfford(cost)) {
			ShowInsufficientResourcesMessage(button, cost);	
		}
	}
	
	/// <summary>
	/// Returns a gold-only cost for the given duration level.
	/// </summary>
	private ConstructionCost AdvisorCost(int durationLevel) {
		// Cost types for the durations are taken to follow Advisor1Day consecutively; index 2
		// maps to Advisor1Day + 2.
		int baseCostType = (int)GoldCostType.Advisor1Day;
		int goldCostType = baseCostType + durationLevel;
		int cost = ClientRealmState.BattleSystemSettings.GetGoldCost((GoldCostType)goldCostType);
		return new ConstructionCost(ResourceType.Gold, cost);
	}
	
	private void OnExitClicked(GameObject button)
	{
		GamePanelManager.HideCurrentPanel(false);
	}
}
