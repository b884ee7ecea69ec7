/*
 * Outpost HUD panel that shows the local avatar's portrait and a flag with the outpost's remaining
 * time. Clicking either the avatar border or the flag opens the return-to-realm panel. The
 * portrait is requested once in the constructor through the active realm's DynamicTextureManager,
 * whose callback renders it into a 112x144 render texture. The flag text is refreshed every frame.
 */
using UnityEngine;

public class OutpostUserInfoPanel : KingdomsClient.GamePanel
{
    private readonly UILabel m_flagLabel;
    private readonly Transform m_flagTransform;
    private readonly UITexture m_portraitTexture;

    private RenderTexture m_portraitRenderedTexture = new RenderTexture(140, 180, 32);

    public OutpostUserInfoPanel(KingdomsClient.PanelManager panelManager)
        : base(panelManager, KingdomsClient.GamePanelType.OutpostUserInfoPanel)
    {
        KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "AvatarBorder").GetComponent<KingdomsClient.UIButtonClick>().OnClicked = ShowReturnToRealmPanel;
        m_portraitTexture = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "PortraitTexture").GetComponent<UITexture>();
        m_flagTransform = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Flag");
        m_flagLabel = KingdomsClient.TransformHelpers.FindIncludingInactive(m_flagTransform, "Label").GetComponent<UILabel>();
        m_flagTransform.GetComponent<KingdomsClient.UIButtonClick>().OnClicked = ShowReturnToRealmPanel;
        // The active client component must be a ClientRealm here, otherwise the cast throws.
        var realm = (KingdomsClient.ClientRealm)KingdomsClient.Client.Instance.ActiveComponent;
        realm.DynamicTextureManager.CreateTexture(CreateImageAvatar);
    }

    public override void PanelFrameStepUpdate(float deltaTime)
    {
        base.PanelFrameStepUpdate(deltaTime);

        // Formats the remaining seconds, then puts each space-separated part on its own line. It
        // reads VikingOutpostDetails without a null check.
        m_flagLabel.text = KingdomsClient.UIManager.FormatTimePartial(ClientRealmState.VikingOutpostDetails.RemainingSeconds, TimeHelpers.TimeFormat.Dynamic).Replace(" ", "\n");
    }

    private void UpdateAvatar(PortraitConfig portraitConfig)
    {
        // Replaces the render texture held in the field and assigns the same texture to the
        // portrait widget. CreateImageAvatar then returns it to the texture manager.
        m_portraitRenderedTexture = KingdomsClient.PortraitGenerator.CreateRenderTexture(112, 144);
        KingdomsClient.PortraitGenerator.RenderPortrait(portraitConfig.AttributeValues, m_portraitRenderedTexture);
        m_portraitTexture.mainTexture = m_portraitRenderedTexture;
    }

    private RenderTexture CreateImageAvatar()
    {
        UpdateAvatar(KingdomsClient.ClientRealm.AvatarPortraitConfig);
        return m_portraitRenderedTexture;
    }

    private void ShowReturnToRealmPanel(GameObject button)
    {
        GamePanelManager.TryShowPanel(KingdomsClient.GamePanelType.ReturnToRealmPanel);
    }
}
