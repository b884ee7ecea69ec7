/*
 * Holds an ordered list of agreement selection types and, on initialisation, passes it to
 * AcceptConditionsPanel.Setup with a fixed false first argument.
 */
using UnityEngine;
using System.Collections.Generic;
namespace KingdomsClient
{
	public class AcceptConditionsPanelInitialiser : GamePanelInitialiser
	{
		private readonly List<TermsOfServicePanel.TermsOfServiceSelectionType> m_agreementOrder;

		public AcceptConditionsPanelInitialiser(List<TermsOfServicePanel.TermsOfServiceSelectionType> agreementOrder)
		{
			m_agreementOrder = agreementOrder;
		}

		/// <summary>
		/// The panel must be an AcceptConditionsPanel, or the as-cast yields null and Setup throws.
		/// </summary>
		public override bool Initialise(GamePanel panel)
		{
			(panel as AcceptConditionsPanel).Setup(false, m_agreementOrder);
			return true;
		}
	}
}
