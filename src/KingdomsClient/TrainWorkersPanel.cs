/*
 * Lets the player convert a castle's assigned workers into trained units in fixed batches of
 * WorkerTrainingCount. Setup binds the panel to a castle cell and clears the selection. The More
 * and Less buttons move m_trainCount in whole batches, and each frame PanelFrameStepUpdate
 * recomputes button states and labels from that count. Train sends the order through
 * ClientRealmState and closes the panel.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class TrainWorkersPanel : GamePanel
    {
        private const int WorkerTrainingCount = 10;

        private readonly UILabel m_inAmountLabel;
        private readonly UIButton m_lessButton;
        private readonly UIButton m_moreButton;
        private readonly UILabel m_outAmountLabel;
        private readonly UILabel m_peasantCountLabel;
        private readonly UIButton m_trainButton;
        private KingdomsRealm.GridCell m_castleCell;
        /// <summary>
        /// Workers selected for training, always a multiple of WorkerTrainingCount between 0 and
        /// the largest such multiple not above WorkersAssigned.
        /// </summary>
        private int m_trainCount;

        public TrainWorkersPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.TrainWorkersPanel)
        {
            m_inAmountLabel = TransformHelpers.FindIncludingInactive(Transform, "InAmountLabel").GetComponent<UILabel>();
            m_outAmountLabel = TransformHelpers.FindIncludingInactive(Transform, "OutAmountLabel").GetComponent<UILabel>();
            m_peasantCountLabel = TransformHelpers.FindIncludingInactive(Transform, "PeasantCount").GetComponent<UILabel>();

            TransformHelpers.FindIncludingInactive(Transform, "Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.TrainPeasants_Title);
            TransformHelpers.FindIncludingInactive(Transform, "WorkersAvailableText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.TrainPeasants_Header_AvailablePeasants);
            TransformHelpers.FindIncludingInactive(Transform, "SelectText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.TrainPeasants_Header_SelectPeasants);
            TransformHelpers.FindIncludingInactive(Transform, "ReceiveText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.TrainPeasants_Header_YouReceive);
            TransformHelpers.FindIncludingInactive(Transform, "TrainLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.TrainPeasants_Action_Train);

            m_trainButton = TransformHelpers.FindIncludingInactive(Transform, "TrainButton").GetComponent<UIButton>();
            var trainClick = m_trainButton.GetComponent<UIButtonClick>();
            trainClick.OnClicked = OnTrainClicked;
            // Each disabled-click handler explains why the button is inactive instead of acting.
            trainClick.OnClickedDisabled = OnTrainClickedDisabled;
            m_lessButton = TransformHelpers.FindIncludingInactive(Transform, "LessButton").GetComponent<UIButton>();
            var lessClick = m_lessButton.GetComponent<UIButtonClick>();
            lessClick.OnClicked = OnLessClicked;
            lessClick.OnClickedDisabled = OnLessClickedDisabled;
            m_moreButton = TransformHelpers.FindIncludingInactive(Transform, "MoreButton").GetComponent<UIButton>();
            var moreClick = m_moreButton.GetComponent<UIButtonClick>();
            moreClick.OnClicked = OnMoreClicked;
            moreClick.OnClickedDisabled = OnMoreClickedDisabled;
            TransformHelpers.FindIncludingInactive(Transform, "Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

            if (Client.IsSmallScreen)
            {
                TransformHelpers.FindIncludingInactive(Transform, "TrainWorkersPanel").localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalTrainWorkersPanelScale;
            }
        }

        /// <summary>
        /// Must be called before the panel does anything: frame updates are skipped while
        /// m_castleCell is null.
        /// </summary>
        public void Setup(KingdomsRealm.GridCell castleCell)
        {
            m_castleCell = castleCell;
            m_trainCount = 0;
            // The full assigned count is shown here, and the next frame replaces it with the
            // workers left after the selection.
            m_peasantCountLabel.text = m_castleCell.WorkersAssigned.ToString();
            m_inAmountLabel.text = m_outAmountLabel.text = "0";
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            if (m_castleCell == null)
            {
                return;
            }
            // If the bound cell is no longer a castle, the panel closes itself rather than
            // offering training there.
            if (!m_castleCell.IsCastle)
            {
                GamePanelManager.HideCurrentPanel();
                return;
            }

            m_trainButton.isEnabled = m_trainCount > 0;
            m_lessButton.isEnabled = m_trainCount > 0;
            var workerCount = m_castleCell.WorkersAssigned - m_trainCount;
            // More stays enabled only while another full batch remains. For example, with 27
            // assigned and 20 selected, 7 remain, so More is disabled.
            m_moreButton.isEnabled = workerCount >= WorkerTrainingCount;
            m_peasantCountLabel.text = workerCount.ToString();
            m_inAmountLabel.text = m_trainCount.ToString();
            // Integer division gives one trained unit per batch, e.g. 30 selected → 3.
            m_outAmountLabel.text = (m_trainCount / WorkerTrainingCount).ToString();
        }

        private void OnLessClicked(GameObject button)
        {
            // Clamped at 0, although the button is only enabled when m_trainCount > 0.
            m_trainCount = Mathf.Max(0, m_trainCount - WorkerTrainingCount);
        }

        private void OnLessClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.TrainPeasants_Message_CantSetLower);
        }

        private void OnMoreClicked(GameObject button)
        {
            // Caps the selection at the largest batch multiple that fits. With 27 assigned the
            // remainder is 7, so maxTrain is 20, and clicking More at 20 stays at 20.
            var remainder = m_castleCell.WorkersAssigned % WorkerTrainingCount;
            var maxTrain = m_castleCell.WorkersAssigned - remainder;
            m_trainCount = Mathf.Min(maxTrain, m_trainCount + WorkerTrainingCount);
        }

        private void OnMoreClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.TrainPeasants_Message_InsufficientPeasants);
        }

        private void OnTrainClicked(GameObject button)
        {
            // The order is sent before the count is reset, so it carries the selected amount.
            ClientRealmState.IssueTrainWorkersOrder(m_castleCell, m_trainCount);

            // Cleared so that reopening the panel without a new Setup does not resend the old
            // selection.
            m_trainCount = 0;
            HideCurrentPanel();
        }

        private void OnTrainClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.TrainPeasants_Message_InsufficientPeasants);
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
