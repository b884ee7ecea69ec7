/*
 * Sets the AppsFlyer key and app ID before reporting the launch, then passes the AppsFlyer UID to
 * the ClientRealm component on the main camera.
 */
using KingdomsClient;
using UnityEngine;

public static class AppsFlyerInterface
{
    public static void Initialise()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");        
        AppsFlyer.trackAppLaunch();

        string uid = AppsFlyer.getAppsFlyerUID();
        ClientRealm realm = Camera.main.GetComponent<ClientRealm>();
        realm.SetUserDeviceIdentifier(uid);
    }

    public static void DeviceIdentifierReceivedCallback(string s)
    {
    }
}
