/*
 * Quest page for the active master objective, showing a title and a demands description built by
 * MasterHelpers. It is displayed only while such an objective exists. It is rebuilt when the
 * packed StateValue that the base class polls each frame changes.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class MasterQuestsPage : QuestsPage
    {
        private readonly GameObject m_title;

        public MasterQuestsPage( QuestsInfoPanel questInfoPanel )
            : base( questInfoPanel )
        {
            // This replaces the panel-root default set by the base constructor, so Transform and
            // the Finds that follow search under "MasterQuestPage".
            m_gameObject = Transform.FindIncludingInactive( "MasterQuestPage" ).gameObject;

            var tabButton = m_gameObject.transform.FindIncludingInactive( "MasterQuestButton" ).gameObject;
            tabButton.transform.FindIncludingInactive( "Label" ).GetComponent<UILabel>().text =
                LanguageManager.GetLocalizedString( LocalizedStringID.Masters_Title );
            tabButton.GetComponent<UIButtonClick>().OnClicked = questInfoPanel.OnMasterQuestButtonClicked;

            m_title = Transform.FindIncludingInactive( "Title" ).gameObject;
        }

        public override void Show( bool show )
        {
            // One flag feeds both calls, so the page is never shown without its content being
            // built.
            bool active = show && ClientRealmState.ActiveMasterObjective != null;
            base.Show( active );
            if( active )
            {
                BuildDisplay();
            }
        }

        protected override void BuildDisplay()
        {
            // set title            
            m_title.GetComponent<UILabel>().text = MasterHelpers.GetMasterTitleString( ClientRealmState.ActiveMasterObjective.MasterType, LanguageManager );

            // create description            
            string description = MasterHelpers.GetDemandsDescription( ClientRealmState.ActiveMasterObjective, LanguageManager );
            GameObject objective = Transform.FindIncludingInactive( "Objective" ).gameObject;
            objective.GetComponent<UILabel>().text = description;
        }

        protected override ulong StateValue
        {
            get
            {
                if( ClientRealmState.ActiveMasterObjective == null ) return 0;

                // Bit layout: MasterType from bit 49, the completion flag at bit 48,
                // ObjectiveCount from bit 32, ProgressCount1 from bit 16, and ProgressCount2 in
                // the low bits. Example: complete, 3 objectives, progress 1 and 2 give the type
                // bits | (1<<48) | (3<<32) | (1<<16) | 2.
                ulong stateValue = (ulong)ClientRealmState.ActiveMasterObjective.MasterType << 49;
                stateValue |= (ClientRealmState.ActiveMasterObjective.IsComplete ? (ulong)1 : 0) << 48;
                stateValue |= (ulong)ClientRealmState.ActiveMasterObjective.ObjectiveCount << 32;
                stateValue |= (ulong)ClientRealmState.ActiveMasterObjective.ProgressCount1 << 16;
                stateValue |= (ulong)ClientRealmState.ActiveMasterObjective.ProgressCount2;

                return stateValue;
            }
        }
    }
}
