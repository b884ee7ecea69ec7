/*
 * Shows the buy-in screen for the next Viking outpost, with one section each for Longship,
 * SmallFleet and LargeFleet. Each section is a child transform named after its ShipsCostType
 * value, so enum index i, its name and ShipCosts[i] all point at the same section. The constructor
 * writes the fixed titles once. Show fills in the gold costs and rewards for the current map.
 * Every frame, SetButtonStates enables only the buy buttons the player can afford, and only while
 * no ticket is held or pending. A buy click issues the order, marks the ticket locally and returns
 * to the outposts panel.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class JoinOutpostPanel : GamePanel
	{
		/// <summary>
		/// Set when a buy order is sent and cleared once VikingOutpostDetails.HasTicket is seen. It
		/// keeps the buy buttons disabled in the gap before the realm state confirms the ticket.
		/// </summary>
		private bool m_issuedBuyOrder;

		private readonly UIButton m_longshipButton;
		private readonly UIButton m_smallFleetButton;
		private readonly UIButton m_largeFleetButton;

		public JoinOutpostPanel(GamePanelManager panelManager) :
			base(panelManager, GamePanelType.JoinOutpostPanel)
		{
			SetTitle(LocalizedStringID.Outpost_Header_NextOutpost);

			LocalizedStringID[] sectionTitles = new[]
			{
				LocalizedStringID.Outpost_Header_Longship,
				LocalizedStringID.Outpost_Header_SmallFleet,
				LocalizedStringID.Outpost_Header_LargeFleet
			};
			// Casting i to ShipsCostType and taking its name finds the matching section transform,
			// so 0 gives "Longship". The loop relies on sectionTitles being in the same order as
			// the enum.
			for (int i = 0; i < 3; i++)
			{
				BattleSystemSetup.OutpostSetup.ShipsCostType shipType = (BattleSystemSetup.OutpostSetup.ShipsCostType)i;
				string shipTypeName = shipType.ToString();

				Transform section = TransformHelpers.FindIncludingInactive(Transform, shipTypeName);
				UILabel sectionTitle = TransformHelpers.FindIncludingInactive(section, "TitleBase/Title").GetComponent<UILabel>();
				sectionTitle.text = LanguageManager.GetLocalizedString(sectionTitles[i]);

				// Set the 5 static texts.
				for (int j = 0; j < 5; j++)
				{
					// j from 0 to 4 covers the five reward tiers. SetSectionRewardMultiplierTitles
					// uses each value both as a child name under "Rewards/" and as an index into
					// its own title array.
					BattleSystemSetup.OutpostSetup.RewardMultiplierType multiplier = (BattleSystemSetup.OutpostSetup.RewardMultiplierType)j;

					SetSectionRewardMultiplierTitles(section, multiplier);
				}
			}

			InitialiseButton(
				"Back", ReturnToVikingOutpostsPanel);
			// The last argument is a callback bound to this button's ship type. When invoked, it
			// shows the insufficient-gold message for that ship's cost.
			m_longshipButton = InitialiseButton(
				"Longship/BuyButton", OnBuyLongboatClicked, (button) => OnBuyClickedDisabled(button, BattleSystemSetup.OutpostSetup.ShipsCostType.Longship));
			m_smallFleetButton = InitialiseButton(
				"SmallFleet/BuyButton", OnBuySmallFleetClicked, (button) => OnBuyClickedDisabled(button, BattleSystemSetup.OutpostSetup.ShipsCostType.SmallFleet));
			m_largeFleetButton = InitialiseButton(
				"LargeFleet/BuyButton", OnBuyLargeFleetClicked, (button) => OnBuyClickedDisabled(button, BattleSystemSetup.OutpostSetup.ShipsCostType.LargeFleet));
		}

		public override void Show(bool fade = false)
		{
			base.Show(fade);
			// Costs depend on the map index held in the realm state, so they are refilled every
			// time the panel is shown, after the base Show.
			this.Setup();
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// Runs every frame, so the buttons follow changes in gold and ticket state without
			// waiting for an event.
			this.SetButtonStates();
		}

		private void Setup()
		{
			// Reads VikingOutpostDetails.MapIndex directly. Setup therefore expects the outpost
			// details to be present whenever the panel is shown.
			BattleSystemSetup.OutpostSetup outpostSetup = this.ClientRealmState.BattleSystemSettings.OutpostSettings;
			int mapIndex = this.ClientRealmState.VikingOutpostDetails.MapIndex;

			// Get the map setup.
			BattleSystemSetup.OutpostSetup.OutpostMapSetup mapSetup = outpostSetup.MapSetups[mapIndex];

			// Populate the 3 sections.
			for (int i = 0; i < 3; i++)
			{
				BattleSystemSetup.OutpostSetup.ShipsCostType shipType = (BattleSystemSetup.OutpostSetup.ShipsCostType) i;
				string shipTypeName = shipType.ToString();
				Transform section = TransformHelpers.FindIncludingInactive(this.Transform, shipTypeName);
				// ShipCosts is indexed by ShipsCostType, matching the section found from the same
				// i.
				int sectionCost = mapSetup.ShipCosts[i];
				this.PopulateShipSection(section, sectionCost, outpostSetup.RewardPercentages);
			}
		}

		private void PopulateShipSection(Transform section, int sectionCost, int[] rewardPercentages)
		{
			for (int i = 0; i < 5; i++)
			{
				// The percentage is turned into a factor, and the cast to int drops the fraction.
				// For example, a cost of 333 at 25 gives 0.25 and 83.25, shown as "83 <Gold2>". A
				// cost of 200 at 150 gives 300.
				float multiplier = (float)rewardPercentages[i] / 100.0f;
				int value = (int)((float)sectionCost * multiplier);

				BattleSystemSetup.OutpostSetup.RewardMultiplierType rewardMultiplierType = 
					(BattleSystemSetup.OutpostSetup.RewardMultiplierType) i;
				string rewardMultiplierName = rewardMultiplierType.ToString();

				Transform multiplierSection = 
					TransformHelpers.FindIncludingInactive(section, rewardMultiplierName);

				// The amount label is expected to be the first child of each reward-tier
				// transform.
				UILabel value_Label = multiplierSection.transform.GetChild(0).GetComponent<UILabel>();
				value_Label.text = value + " <Gold2>";
			}

			// The cost of entry.
			Transform entryCost_Section = TransformHelpers.FindIncludingInactive(section, "BuyButton/Label");
			UILabel entryCost_Label = entryCost_Section.GetComponent<UILabel>();
			// The buy button label holds the localized "buy" text, with the entry cost in gold on
			// a second line.
			entryCost_Label.text =
				this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Action_Buy) + 
			    "\n" + sectionCost + " <GOLD>";
		}

		private void SetButtonStates()
		{
			// Have we ordered to buy a ticket?
			bool boughtTicket =
				m_issuedBuyOrder ||
				this.ClientRealmState.VikingOutpostDetails != null &&
			    this.ClientRealmState.VikingOutpostDetails.HasTicket;

			// Have we bought a ticket?
			if (this.ClientRealmState.VikingOutpostDetails != null &&
			    this.ClientRealmState.VikingOutpostDetails.HasTicket)
			{
				// Once the realm state reports the ticket, the local flag is no longer needed.
				// From then on, HasTicket alone decides.
				m_issuedBuyOrder = false;
			}

			// If we already have a ticket we can't buy another one.
			if (this.ClientRealmState.VikingOutpostDetails == null || boughtTicket)
			{
				// With no outpost details there is no map index to price against, so every button
				// is disabled and the cost lookup below is skipped.
				m_longshipButton.isEnabled
					= m_smallFleetButton.isEnabled
					= m_largeFleetButton.isEnabled
						= false;
				return;
			}

			// Get the map setup.
			int mapIndex = this.ClientRealmState.VikingOutpostDetails.MapIndex;
			BattleSystemSetup.OutpostSetup outpostSetup = this.ClientRealmState.BattleSystemSettings.OutpostSettings;
			BattleSystemSetup.OutpostSetup.OutpostMapSetup mapSetup = outpostSetup.MapSetups[mapIndex];

			// Determine whether we can afford the ship section or not.
			m_longshipButton.isEnabled = 
				this.ClientRealmState.CanAfford(new KingdomsRealm.ConstructionCost(
					ResourceType.Gold,
					mapSetup.ShipCosts[(int) BattleSystemSetup.OutpostSetup.ShipsCostType.Longship])
				);
			m_smallFleetButton.isEnabled = 
				this.ClientRealmState.CanAfford(new KingdomsRealm.ConstructionCost(
					ResourceType.Gold, 
					mapSetup.ShipCosts[(int) BattleSystemSetup.OutpostSetup.ShipsCostType.SmallFleet])
				);
			m_largeFleetButton.isEnabled = 
				this.ClientRealmState.CanAfford(new KingdomsRealm.ConstructionCost(
					ResourceType.Gold, 
					mapSetup.ShipCosts[(int) BattleSystemSetup.OutpostSetup.ShipsCostType.LargeFleet])
				);
		}

		private void SetSectionRewardMultiplierTitles(Transform section, BattleSystemSetup.OutpostSetup.RewardMultiplierType multiplier)
		{
			// The shared "Rewards" header is written on every call, so it is set five times per
			// section from the constructor loop.
			UILabel rewardTitle = TransformHelpers.FindIncludingInactive(section, "RewardsBase/Title").GetComponent<UILabel>();
			rewardTitle.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Header_Rewards);

			LocalizedStringID[] rewardTitles = new[]
			{
				LocalizedStringID.Outpost_Position_First,
				LocalizedStringID.Outpost_Position_Second,
				LocalizedStringID.Outpost_Position_Third,
				LocalizedStringID.Outpost_Position_Top10,
				LocalizedStringID.Outpost_Position_Top35
			};

			UILabel multiplier_Title = TransformHelpers.FindIncludingInactive(section, "Rewards/" + multiplier.ToString()).GetComponent<UILabel>();
			multiplier_Title.text = this.LanguageManager.GetLocalizedString(rewardTitles[(int) multiplier]);
		}

		private void OnBuyLongboatClicked(GameObject button)
		{
			m_issuedBuyOrder = true;
			this.ClientRealmState.IssueVikingOutpostBuyInOrder((int) BattleSystemSetup.OutpostSetup.ShipsCostType.Longship);
			// HasTicket is set locally right after the order is issued. The buttons stay disabled
			// even before the realm state is refreshed.
			this.ClientRealmState.VikingOutpostDetails.HasTicket = true;

			this.ReturnToVikingOutpostsPanel();
		}

		private void OnBuySmallFleetClicked(GameObject button)
		{
			m_issuedBuyOrder = true;
			this.ClientRealmState.IssueVikingOutpostBuyInOrder((int)BattleSystemSetup.OutpostSetup.ShipsCostType.SmallFleet);
			this.ClientRealmState.VikingOutpostDetails.HasTicket = true;

			this.ReturnToVikingOutpostsPanel();
		}

		private void OnBuyLargeFleetClicked(GameObject button)
		{
			m_issuedBuyOrder = true;
			this.ClientRealmState.IssueVikingOutpostBuyInOrder((int)BattleSystemSetup.OutpostSetup.ShipsCostType.LargeFleet);
			this.ClientRealmState.VikingOutpostDetails.HasTicket = true;

			this.ReturnToVikingOutpostsPanel();
		}

		private void OnBuyClickedDisabled(GameObject button, BattleSystemSetup.OutpostSetup.ShipsCostType shipType)
		{
			// Looks up the same map cost that SetButtonStates checks, so the message quotes the
			// exact gold amount that blocked the purchase.
			int mapIndex = this.ClientRealmState.VikingOutpostDetails.MapIndex;
			BattleSystemSetup.OutpostSetup outpostSetup = this.ClientRealmState.BattleSystemSettings.OutpostSettings;
			BattleSystemSetup.OutpostSetup.OutpostMapSetup mapSetup = outpostSetup.MapSetups[mapIndex];

			int cost = mapSetup.ShipCosts[(int) shipType];

			this.ShowInsufficientResourcesMessage(button, new KingdomsRealm.ConstructionCost(ResourceType.Gold, cost), false, false);
		}

		/// <summary>
		/// The optional button parameter lets this method serve as a button callback as well as a
		/// direct call. It hides the current panel before asking for the outposts panel.
		/// </summary>
		private void ReturnToVikingOutpostsPanel(GameObject button = null)
		{
			this.GamePanelManager.HideCurrentPanel(false);
			this.GamePanelManager.TryShowPanel(GamePanelType.VikingOutpostsPanel);
		}
	}
}
