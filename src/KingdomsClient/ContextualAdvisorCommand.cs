/*
 * Base for one advisor step. Execute returns true when the advisor should stop at this page and
 * wait instead of running the next one.
 */
namespace KingdomsClient
{
    public abstract class ContextualAdvisorCommand
    {
        protected const bool WaitForReturnEvent = true;
        protected const bool DontWaitForReturnEvent = false;

        protected ContextualAdvisorCommand()
        {
        }

        public abstract bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent);
    }
}
