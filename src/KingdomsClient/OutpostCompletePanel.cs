/*
 * Announces a finished outpost. Show fills the description with the map name and the top player's
 * name, and the score line with that player's action count. With no outpost details loaded it
 * falls back to map 0, a fixed literal name and a count of 0. When details exist, Show asks the
 * realm's DynamicTextureManager for crest and portrait textures, whose callbacks render into the
 * panel's UITextures. Hide clears those UITextures and destroys the textures, so each Show/Hide
 * pair creates and releases one set. Confirm closes the panel and sends the client back to
 * Britain.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class OutpostCompletePanel : GamePanel
    {
        /// <summary>
        /// Texture handles are created in Show and released in Hide. They stay null while the panel
        /// is hidden or when Show found no outpost details.
        /// </summary>
        private DynamicTexture m_crestTexture;
        private DynamicTexture m_portraitTexture;

        public OutpostCompletePanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.OutpostCompletePanel, null)
        {
            SetTitle(LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Title_Complete));
            InitialiseButton("Confirm", OnConfirmClicked);
            InitialiseLabel("TitleBase/Title", LocalizedStringID.Outpost_Place_1st);
        }

        /// <summary>
        /// Returning true keeps the panel open until Confirm is pressed.
        /// </summary>
        public override bool UserMustClose { get { return true; } }

        public override void Show(bool fade = false)
        {
            base.Show(fade);
            var outpostDetails = ClientRealmState.VikingOutpostDetails;
            // Without details, map setup 0 supplies the map name, so MapSetups must hold at least
            // one entry.
            var mapIndex = outpostDetails != null ? outpostDetails.MapIndex : 0;
            var topPlayerDetails = outpostDetails != null ? outpostDetails.TopOutpostDetails : null;
            var playerName = topPlayerDetails != null ? topPlayerDetails.Name : "MATILDA";
            var mapName = ClientRealmState.BattleSystemSettings.OutpostSettings.MapSetups[mapIndex].MapName;
            InitialiseLabel("Text", string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_PathfinderComplete), mapName, playerName));
            var shipmentsMade = topPlayerDetails != null ? topPlayerDetails.ActionCount : 0;
            // The texture callbacks read VikingOutpostDetails without a null check, so they are
            // only registered when it exists.
            if (outpostDetails != null)
            {
                m_crestTexture = m_clientRealm.DynamicTextureManager.CreateTexture(CreateCrestImage);
                m_portraitTexture = m_clientRealm.DynamicTextureManager.CreateTexture(CreatePortraitImage);
            }

            InitialiseLabel("Details/Name", playerName);
            InitialiseLabel("ActionDesc", string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_Score), shipmentsMade));
        }

        public override void Hide(bool fade = false)
        {
            base.Hide(fade);

            // Each UITexture's mainTexture is cleared before its texture is destroyed, so the
            // widget no longer points at a released texture.
            if (m_portraitTexture != null)
            {
                var portraitTexture = TransformHelpers.FindIncludingInactive(Transform, "PortraitImage").GetComponent<UITexture>();
                portraitTexture.mainTexture = null;
                m_clientRealm.DynamicTextureManager.DestroyTexture(m_portraitTexture);
                m_portraitTexture = null;
            }

            if (m_crestTexture != null)
            {
                var crestTexture = TransformHelpers.FindIncludingInactive(Transform, "CrestImage").GetComponent<UITexture>();
                crestTexture.mainTexture = null;
                m_clientRealm.DynamicTextureManager.DestroyTexture(m_crestTexture);
                m_crestTexture = null;
            }
        }

        /// <summary>
        /// Texture callback that sizes a render texture to the PortraitImage widget and assigns it
        /// before drawing. It leaves the texture blank when there is no top player.
        /// </summary>
        private RenderTexture CreatePortraitImage()
        {
            var portraitTexture = TransformHelpers.FindIncludingInactive(Transform, "PortraitImage").GetComponent<UITexture>();
            var renderTexture = PortraitGenerator.CreateRenderTexture(portraitTexture.width, portraitTexture.height);
            portraitTexture.mainTexture = renderTexture;

            var player = ClientRealmState.VikingOutpostDetails.TopOutpostDetails;
            if (player != null)
            {
                var attribs = ClientRealmState.VikingOutpostDetails.TopOutpostDetails.PortraitAttributes;
                PortraitGenerator.RenderPortrait(attribs, renderTexture);
            }
            return renderTexture;
        }

        /// <summary>
        /// Follows the same pattern as CreatePortraitImage for the crest, drawn as a round shield
        /// from the top player's crest attributes.
        /// </summary>
        private RenderTexture CreateCrestImage()
        {
            var temp = TransformHelpers.FindIncludingInactive(Transform, "CrestImage");
            var crestTexture = temp.GetComponent<UITexture>();
            var crestRenderTextureComponent = CrestGenerator.CreateRenderTexture(crestTexture.width, crestTexture.height);
            crestTexture.mainTexture = crestRenderTextureComponent;

            var player = ClientRealmState.VikingOutpostDetails.TopOutpostDetails;
            if (player != null)
            {
                var attributes = player.CrestAttributes;
                CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, attributes, crestRenderTextureComponent, true);
            }
            return crestRenderTextureComponent;
        }

        /// <summary>
        /// Closes the panel before ReturnToBritain is called.
        /// </summary>
        private void OnConfirmClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.ReturnToBritain();
        }
    }
}
