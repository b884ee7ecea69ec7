/*
 * Stores advisor text or a quest name label and a hide-dismiss flag. It hands both to any panel
 * that implements IAdvisorPanel, with a constant false third argument.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class AdvisorPanelInitialiser : GamePanelInitialiser
	{
		private readonly bool m_hideDismiss;
		private readonly string m_textOrQuestNameLabel;

		public AdvisorPanelInitialiser(string textOrQuestNameLabel, bool hideDismiss)
		{
			m_hideDismiss = hideDismiss;
			m_textOrQuestNameLabel = textOrQuestNameLabel;
		}

		public override bool Initialise(GamePanel panel)
		{
			(panel as IAdvisorPanel).Setup(m_textOrQuestNameLabel, m_hideDismiss, false);
			return true;
		}
	}
}
