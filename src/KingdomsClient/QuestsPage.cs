/*
 * Base class for quest tab pages. It holds the page's root object, which starts as the panel root
 * until a subclass retargets it. It exposes the panel's language manager and realm state. Each
 * frame while the page is active, it compares the subclass's packed StateValue with the last value
 * seen and rebuilds the display when they differ.
 */
using UnityEngine;

namespace KingdomsClient
{
    public abstract class QuestsPage
    {  
        protected GameObject m_gameObject;
        /// <summary>
        /// This starts at 0, the same value subclasses return when their quest is missing, so that
        /// case triggers no rebuild.
        /// </summary>
        private ulong m_lastStateValue;
        private readonly QuestsInfoPanel m_questPanel;        
        
        protected abstract ulong StateValue { get; }
        protected abstract void BuildDisplay();

        protected QuestsPage( QuestsInfoPanel questPanel )
        {
            m_questPanel = questPanel;
            // This default holds only until a subclass constructor reassigns m_gameObject to its
            // own page object.
            m_gameObject = m_questPanel.GameObject;
        }

        public virtual void Show( bool show )
        {
            m_gameObject.SetActive( show );
        }

        public virtual void FrameStepUpdate()
        {
            // Active reads activeSelf on the page root, so hidden pages do no polling, and
            // m_lastStateValue keeps its old value while the page is hidden.
            if( !Active ) return;

            bool refresh = UpdateQuestStates();
            if( refresh )
            {
                BuildDisplay();
            }
        }

        protected bool Active { get { return m_gameObject.activeSelf; } }
        protected Transform Transform { get { return m_gameObject.transform; } }
        protected LanguageManager LanguageManager { get { return m_questPanel.LanguageManager; } }
        protected ClientRealmState ClientRealmState { get { return m_questPanel.ClientRealmState; } }
    
        protected void SetBasicObjectiveText( int objectiveIndex, string text, bool complete, bool showPips = true )
        {
            var objectiveProgress = Transform.FindIncludingInactive( "Objective" + ( objectiveIndex + 1 ) );
            objectiveProgress.GetComponent<UILabel>().text = text;
            objectiveProgress.transform.FindIncludingInactive( "Check" ).gameObject.SetActive( showPips );
            // The Tick appears only when pips are shown and the objective is complete. The Check
            // follows showPips alone.
            objectiveProgress.transform.FindIncludingInactive( "Tick" ).gameObject.SetActive( showPips && complete );

            // NOTE: need this to fix clipping problem on first display
            var separator = Transform.FindIncludingInactive( "Separator" ).gameObject;
            separator.SetActive( true );
        }

        private bool UpdateQuestStates()
        {
            var newValue = StateValue;
            // The new value is stored even when it is unchanged, so each change triggers exactly
            // one rebuild.
            bool refresh = m_lastStateValue != newValue;
            m_lastStateValue = newValue;
            return refresh;
        }
    }
}
