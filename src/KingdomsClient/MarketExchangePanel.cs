/*
 * Runs the market resource-exchange panel, handing the exchange work to a ResourceExchangeLayout
 * with the same four source and target resources. Each frame the layout is updated with a bulleted
 * info text built from the active markets' exchange bonus and skilled-worker bonus. The panel
 * closes itself after a realm update if no active markets remain, or when Exit is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class MarketExchangePanel : GamePanel
	{
		private static readonly ResourceType[] SourceResources = new[]
		{
			ResourceType.Silver, ResourceType.Food, ResourceType.Stone, ResourceType.Wood
		};

		private static readonly ResourceType[] TargetResources = new[]
		{
			ResourceType.Silver, ResourceType.Food, ResourceType.Stone, ResourceType.Wood
		};

		private readonly ResourceExchangeLayout m_exchangeLayout;

		public MarketExchangePanel(PanelManager panelManager) :
			base(panelManager, GamePanelType.MarketExchangePanel)
		{
			m_exchangeLayout = new ResourceExchangeLayout(
				this,
				MarketExchangePanel.SourceResources,
				MarketExchangePanel.TargetResources,
				LocalizedStringID.Market_Header_ChooseExchange);
			TransformHelpers.FindIncludingInactive(
				this.Transform, "HeaderTitle").GetComponent<UILabel>().text =
				this.LanguageManager.GetLocalizedString(LocalizedStringID.Market_Title_Exchange);
			TransformHelpers.FindIncludingInactive(
				this.Transform, "InfoTitle").GetComponent<UILabel>().text =
				this.LanguageManager.GetLocalizedString(LocalizedStringID.Market_Header_SelectAmount);
			TransformHelpers.FindIncludingInactive(
				this.Transform, "ExchangeButtonLabel").GetComponent<UILabel>().text =
				Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Exchange_ConfirmExchange);

			InitialiseButton(
				"Exit", this.OnExitClicked);
		}

		public override void PostRealmDeserialization(int ackID)
		{
			// Runs after each realm update, so the panel closes as soon as the last active market
			// is gone.
			if (ClientRealmState.ActiveMarkets.Count <= 0)
			{
				GamePanelManager.HideCurrentPanel(false);
			}
		}

		public void Setup(ClientMarketStructure market)
		{
			// Resets the resource selection, then runs one update with zero elapsed time so the
			// info text is filled before the first frame.
			m_exchangeLayout.TrySetInitialResourceSelection(false);
			this.PanelFrameStepUpdate(0);
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// Returns early while the layout field is unassigned, so the base update still runs.
			if (m_exchangeLayout == null)
			{
				return;
			}

			m_exchangeLayout.FrameStepUpdate(this.DynamicInfoText);
		}

		/// <summary>
		/// Builds the text again on each access from the current markets. The first bullet passes
		/// the exchange-rate percentage as format argument 0 and the market count as argument 1,
		/// for example 15 and 3.
		/// </summary>
		private string DynamicInfoText
		{
			get
			{
				List<KingdomsRealm.GridCell> markets = this.ClientRealmState.ActiveMarkets;
				bool isSilver = m_exchangeLayout.SourceResource == ResourceType.Gold;
				int skillWorkerCount = this.ClientRealmState.GlobalMarketsSkilledWorkerCount(markets);
				int bonusPercent = this.ClientRealmState.MarketCountExchangeRatePercentage(
					markets, m_exchangeLayout.SourceResource, false);
				string bonusText = "<BULLET> " + string.Format(
					LanguageManager.GetLocalizedString(isSilver ? LocalizedStringID.Exchange_HaveMarketsSilver : LocalizedStringID.Exchange_HaveMarkets),
					bonusPercent, markets.Count);
				int perfectWorkerBonus = this.ClientRealmState.MarketExchangeFullSkilledWorkersBonusPercent(markets);
				// The skilled-worker line is added only when that bonus is positive, as a second
				// bullet after a newline.
				if (perfectWorkerBonus > 0)
				{
					bonusText += "\n<BULLET> " + string.Format(
						Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Exchange_SkilledWorkers),
						perfectWorkerBonus, skillWorkerCount);
				}
				return bonusText;
			}
		}

		private void OnExitClicked(GameObject button)
		{
			this.GamePanelManager.HideCurrentPanel(false);
		}
	}
}
