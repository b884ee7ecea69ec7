/*
 * Lowers QualityIndex by one, stores the result as the pending new options, flags the scene for
 * reload and resets the Android framerate timer. It returns false, so the advisor runs the next
 * page straight away.
 */
namespace KingdomsClient
{
    public class ContextualAdvisorCommandLowerQuality : ContextualAdvisorCommand
    {
        public ContextualAdvisorCommandLowerQuality()
        {
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            OptionsSettings newSettings = Client.Instance.OptionsSettings;
            newSettings.QualityIndex--;

            Client.Instance.ActiveComponent.ReloadScene = true;
            Client.Instance.OptionsSettingsPendient = true;
            Client.Instance.OptionsSettingsNew = newSettings;
            realmState.ResetAndroidFramerateTimer();
            return DontWaitForReturnEvent;
        }
    }
}
