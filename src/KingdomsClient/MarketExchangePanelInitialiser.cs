/*
 * Keeps a client market structure and hands it to MarketExchangePanel.Setup when the panel is
 * initialised, always returning true.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class MarketExchangePanelInitialiser : GamePanelInitialiser
	{
		private readonly ClientMarketStructure m_market;

		public MarketExchangePanelInitialiser(ClientMarketStructure market)
		{
			m_market = market;
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as MarketExchangePanel).Setup(m_market);
			return true;
		}
	}
}
