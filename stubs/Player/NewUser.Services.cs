// The tapper's "services" flow (--new-user services): a new player reaches the realm (a trial, the terms) and uses
// the castle's, the buildings' and the fortune teller's services by their buttons, as a lord back in his realm
// (GAMESERVER_LORDLEVEL) can pay for them: at the second town's castle (stubs/GameServer/RealmBuildings.cs), Train
// with no peasants chosen (it says why), then two groups chosen with More and trained, and an advisor bought for a
// week; the quarry upgraded; from the top panel's seasons wheel, the fortune teller's four cards read, Buy with no
// card chosen (it says why), then the winter card bought; gold exchanged for food in the finances' exchange tab,
// silver for stone at the market; a pledge made at the church, then cancelled. What the panels show is logged. On a
// new realm (no GAMESERVER_LORDLEVEL) the castle hasn't the peasants: More and Train say so, the panel stays and the
// flow goes no further. It decides nothing for the game.
using System;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddServicesTaps()
		{
			AddTrialTaps();
			Add("see the realm's menu", () => Realm != null && IsOpen(GamePanelType.RealmMenuPanel) ? Nothing : null);

			// The second town's castle: its peasants (the advisor tells of training them, once there are enough);
			// Train with none chosen says why and sends nothing; two groups chosen with More, then trained.
			Add("tap the second town's castle", () => TapCell(r => Cell(r, RealmBuildings.CastleX, RealmBuildings.CastleY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("read the advice, if any", () => ReadAdvice() ?? (Time.realtimeSinceStartup - m_tappedAt > 2f ? Nothing : null));
			Add("tap the castle's train workers button", () => Click("StructureOptionsNode", "TrainWorkersMenu"));
			AddSeen(GamePanelType.TrainWorkersPanel);
			Add("read the peasants", () => Read("TrainWorkersNode", "PeasantCount"));
			Add("tap Train with none chosen", () => ClickIn(GamePanelType.TrainWorkersPanel, "TrainButton"));
			Add("read the message", ReadMessage);
			Add("tap More", () => ClickIn(GamePanelType.TrainWorkersPanel, "MoreButton"));
			Add("tap More", () => ClickIn(GamePanelType.TrainWorkersPanel, "MoreButton"));
			Add("read the peasants chosen", () => Read("TrainWorkersNode", "InAmountLabel", "OutAmountLabel"));
			Add("tap Train", () => ClickIn(GamePanelType.TrainWorkersPanel, "TrainButton"));
			Add("see the train workers panel close", Within(5f, () => !IsOpen(GamePanelType.TrainWorkersPanel), "TrainWorkersPanel is closed", "TrainWorkersPanel did not close"));
			// Its court advisors: the buy buttons read, the week's bought.
			Add("tap the castle's advisors button", () => Click("StructureOptionsNode", "AdvisorsMenu"));
			AddSeen(GamePanelType.CourtAdvisorsPanel);
			Add("read the buy buttons", () => Read("CourtAdvisorsNode", "BuyButtons/0/Label", "BuyButtons/0/Cost", "BuyButtons/1/Label", "BuyButtons/1/Cost", "BuyButtons/2/Label", "BuyButtons/2/Cost"));
			Add("buy the advisor for a week", () => ClickIn(GamePanelType.CourtAdvisorsPanel, "1"));
			AddClose(GamePanelType.CourtAdvisorsPanel, GamePanelType.CourtAdvisorsPanel, false, "Exit");

			// The quarry upgraded from its panel.
			Add("tap the quarry", () => TapCell(r => Cell(r, NewRealm.QuarryX, NewRealm.QuarryY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the quarry's upgrade button", () => Click("StructureOptionsNode", "UpgradeBuildingMenu"));
			AddSeen(GamePanelType.UpgradeBuildingPanel);
			Add("tap Upgrade", () => ClickIn(GamePanelType.UpgradeBuildingPanel, "UpgradeButton"));
			AddHidden(GamePanelType.UpgradeBuildingPanel);

			// The fortune teller: the four cards; Buy with no card chosen says why; the winter card bought.
			Add("tap the top panel's seasons wheel", () => Click("TopNode", "SeasonsWheel"));
			AddSeen(GamePanelType.SeasonInfoPanel);
			Add("tap the seasons' set season tab", () => Click("Tab1", "Icon"));
			AddSeen(GamePanelType.SetSeasonPanel);
			Add("read the cards", () => Read("SetSeasonNode", "1Season/SeasonName", "2Season/SeasonName", "3Season/SeasonName", "4Season/SeasonName", "BuyCost"));
			Add("tap Buy with no card chosen", () => ClickIn(GamePanelType.SetSeasonPanel, "BuyButton"));
			Add("read the message", ReadMessage);
			Add("tap the fourth card", () => ClickIn(GamePanelType.SetSeasonPanel, "4Season"));
			Add("read the card chosen", () => Read("SetSeasonNode", "SeasonsTitleLabel"));
			Add("tap Buy", () => ClickIn(GamePanelType.SetSeasonPanel, "BuyButton"));
			AddHidden(GamePanelType.SetSeasonPanel);

			// The finances' exchange tab: food for two gold.
			Add("tap the realm menu's finances button", () => Click("RealmMenuNode", "FinancesButton"));
			AddSeen(GamePanelType.ShopPanel);
			Add("tap the finances' exchange tab", () => Click("Tab1", "Icon"));
			AddSeen(GamePanelType.GoldExchangePanel);
			AddExchangeTaps(GamePanelType.GoldExchangePanel, "GoldExchangeNode", "1DesiredFood");
			AddClose(GamePanelType.FinancesPanelGroupPanel, GamePanelType.GoldExchangePanel, false, "Exit");

			// The market's exchange: stone for silver.
			Add("tap the market", () => TapCell(r => Cell(r, RealmBuildings.MarketX, RealmBuildings.MarketY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the market's exchange button", () => Click("StructureOptionsNode", "ExchangeMenu"));
			AddSeen(GamePanelType.MarketExchangePanel);
			AddExchangeTaps(GamePanelType.MarketExchangePanel, "MarketExchangeNode", "2DesiredStone");
			AddClose(GamePanelType.MarketExchangePanel, GamePanelType.MarketExchangePanel, false, "Exit");

			// The church: a pledge made, then its button is the cancel, which cancels it.
			Add("tap the church", () => TapCell(r => Cell(r, RealmBuildings.ChurchX, RealmBuildings.ChurchY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the church's pledge button", () => Click("StructureOptionsNode", "PledgeMenu"));
			AddSeen(GamePanelType.ChurchPledgePanel);
			Add("read the pledge button", ReadPledgeButton);
			Add("tap Pledge", () => ClickIn(GamePanelType.ChurchPledgePanel, "PledgeButton"));
			Add("read the pledge button", ReadPledgeButton);
			Add("tap Cancel Pledge", () => ClickIn(GamePanelType.ChurchPledgePanel, "PledgeButton"));
			Add("read the pledge button", ReadPledgeButton);
			AddClose(GamePanelType.ChurchPledgePanel, GamePanelType.ChurchPledgePanel, false, "Exit");

			Add("services done", () => Nothing);
		}

		/// <summary>The desired resource tapped, one step more with More, the amounts read, then Exchange.</summary>
		void AddExchangeTaps(GamePanelType type, string node, string desired)
		{
			Add("tap " + desired, () => ClickIn(type, desired));
			Add("tap More", () => ClickIn(type, "MoreButton"));
			Add("read the exchange", () => Read(node, "ExchangeAmountLabel", "ReceivingValueLabel", "ExchangePercentageLabel"));
			Add("tap Exchange", () => ClickIn(type, "ExchangeButton"));
		}

		string m_pledgeButton;

		/// <summary>The pledge panel's button and what it shows above it (the cost, or the time the pledge has left),
		/// once the button differs from when last read.</summary>
		Action ReadPledgeButton()
		{
			GameObject panel = GameObject.Find("ChurchPledgeNode");
			if (panel == null || !panel.activeInHierarchy || Label(panel, "PledgeButton/Label").text == m_pledgeButton) return null;
			m_pledgeButton = Label(panel, "PledgeButton/Label").text;
			return Label(panel, "TimeRemainingInfo").gameObject.activeSelf ? Read("ChurchPledgeNode", "PledgeButton/Label", "PledgeCostTitle", "TimeRemainingInfo")
				: Read("ChurchPledgeNode", "PledgeButton/Label", "PledgeCostTitle");
		}
	}
}
