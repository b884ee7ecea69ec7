/*
 * Keeps the CompletedBattleInfo for a finished battle and hands it to PostBattlePanel.Setup when
 * the panel is initialised.
 */
namespace KingdomsClient
{
	public class PostBattlePanelInitialiser : GamePanelInitialiser
	{
		private readonly CompletedBattleInfo m_completedBattleInfo;

		public PostBattlePanelInitialiser(CompletedBattleInfo completedBattleInfo)
		{
			m_completedBattleInfo = completedBattleInfo;
		}

		public override bool Initialise(GamePanel panel)
		{
			(panel as PostBattlePanel).Setup(m_completedBattleInfo);
			return true;
		}
	}
}
