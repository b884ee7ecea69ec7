/*
 * Quest page that shows the active battle quest as a localized title plus up to four objective
 * rows. Show displays the page only when a battle quest exists and builds the rows at that moment.
 * After that, the base class's per-frame update compares the packed StateValue with the last one
 * it saw and calls BuildDisplay again only when the value changes.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class BattleQuestsPage : QuestsPage
    {
        private readonly GameObject m_title;

        public BattleQuestsPage( QuestsInfoPanel questInfoPanel )
            : base( questInfoPanel )
        {
            // The base constructor points m_gameObject at the panel root. Reassigning it here
            // narrows Show, Active and Transform to the "BattleQuestPage" subtree, so every later
            // Find in this constructor searches inside that page.
            m_gameObject = Transform.FindIncludingInactive( "BattleQuestPage" ).gameObject;

            var tabButton = Transform.FindIncludingInactive( "BattleQuestButton" ).gameObject;
            tabButton.transform.FindIncludingInactive( "Label" ).GetComponent<UILabel>().text =
                LanguageManager.GetLocalizedString( LocalizedStringID.Unlock_Header_BattleQuests );
            // Clicking this tab button goes to the panel's handler, which opens the quest battle
            // panel rather than switching tabs.
            tabButton.GetComponent<UIButtonClick>().OnClicked = questInfoPanel.OnBattleQuestButtonClicked;

            m_title = Transform.FindIncludingInactive( "Title" ).gameObject;
        }

        public override void Show( bool show )
        {
            // The page stays hidden when there is no battle quest, and BuildDisplay runs only
            // when show is true and a quest is present.
            base.Show( show && ClientRealmState.ActiveBattleQuest != null );
            if( show && ClientRealmState.ActiveBattleQuest != null )
            {
                BuildDisplay();
            }
        }

        protected override void BuildDisplay()
        {            
            // set title
            m_title.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString( ClientRealmState.ActiveBattleQuest.Name );

            // i is declared outside the loop so the second loop continues from the first unused
            // row and hides the rest. Example: with 2 objectives, Objective1 and Objective2 are
            // filled and shown, and Objective3 and Objective4 are hidden.
            int o = 0;
            int i = 0;
            for( ; i < ClientRealmState.ActiveBattleQuest.Objectives.Length; ++i )
            {
                var objective = ClientRealmState.ActiveBattleQuest.Objectives[i];
                // The progress suffix appears only for multi-step objectives. Counter 3 with
                // TargetCount 5 gives " 3/5", while TargetCount 1 gives no suffix.
                string countString = objective.TargetCount > 1 ? " " + objective.Counter + "/" + objective.TargetCount : string.Empty;
                string instructionString = LanguageManager.GetLocalizedString( objective.Instruction );                                    
                string text = instructionString + countString;
                SetBasicObjectiveText( o++, text, objective.Complete );

                // activate                
                UIWidget objectiveWidget = Transform.FindIncludingInactive( "Objective" + ( i + 1 ) ).GetComponent<UIWidget>();
                NGUIHelpers.SetActive( objectiveWidget.gameObject, true );
            }
            for( ; i < 4; ++i )
            {
                UIWidget objectiveWidget = Transform.FindIncludingInactive( "Objective" + ( i + 1 ) ).GetComponent<UIWidget>();
                NGUIHelpers.SetActive( objectiveWidget.gameObject, false );
            }
        }
        
        protected override ulong StateValue
        {
            get
            {
                if( ClientRealmState.ActiveBattleQuest == null ) return 0;

                // Packs the objective count into bits 48 and up, completed objectives into bits 32
                // and up, the summed targets into bits 16 and up, and the summed counters into the
                // low bits. Example: 2 objectives, 1 complete, targets 5+1 and counters 3+1 give
                // (2<<48)|(1<<32)|(6<<16)|4. The value is only compared for change and is never
                // decoded.
                ulong stateValue = (ulong)ClientRealmState.ActiveBattleQuest.Objectives.Length << 48;
                ulong cc = 0;
                ulong ct = 0;
                ulong tt = 0;
                foreach( var objective in ClientRealmState.ActiveBattleQuest.Objectives )
                {
                    if( objective.Complete )
                    {
                        ++cc;                        
                    }

                    tt += (ulong)objective.TargetCount;
                    ct += (ulong)objective.Counter;
                }
                stateValue |= cc << 32;
                stateValue |= tt << 16;
                stateValue |= ct;

                return stateValue;
            }
        }
    }
}
