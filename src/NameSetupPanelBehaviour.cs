/*
 * Passes the input's enter event to the name setup panel, which assigns itself here when
 * constructed.
 */
using UnityEngine;

public class NameSetupPanelBehaviour : MonoBehaviour
{
    public KingdomsClient.NameSetupPanel NameSetupPanel;

    public void OnEnterUIInput()
    {
        if (NameSetupPanel != null)
        {
            NameSetupPanel.OnNameEntered();
        }
    }
}
