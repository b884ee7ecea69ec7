/*
 * Groups inspector-editable scale factors, offsets and spacing for small screens, stored as a
 * nested field of ClientDisplaySetup.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Unity serializes a plain class field only when the class is marked Serializable, which lets
    /// these values be edited and saved with the component.
    /// </summary>
    [Serializable]
    public class SmallScreenSettings
    {
        public float ModalPanelsYOffsetAvoidingTopPanel = -20.0f;
        /// <summary>
        /// The initializers are only defaults; values saved in a scene or prefab override them.
        /// </summary>
        public Vector2 TopPanelPixelOffset = new Vector2(60.0f, 0.0f);
        public float LoginStartScreenScale = 1.5f;
        public float RegistrationToggleScale = 1.5f;
        public float BattleUIGlobalScale = 1.5f;
        public float MessageBarScale = 1.2f;


        /// <summary>
        /// Scales are multipliers: 1.15 enlarges by 15 percent, and values below 1 such as 0.985
        /// shrink.
        /// </summary>
        public float ModalPanelsScale = 1.15f;
        public float NonModalPanelsScale = 1.2f;
        public float AdditionalTopPanelScale = 1.2f;
        public float AdditionalGameMenuScale = 1.4f;
        public float AdditionalGameOptionsScale = 1.5f;
        public float AdditionalConstructionPopupScale = 1.5f;
        public float AdditionalConstructionBonusesScale = 1.5f;
        /// <summary>
        /// An integer, unlike the scale fields around it.
        /// </summary>
        public int AdditionalOptionsMenusButtonSpacing = 40;
        public float AdditionalConstructionMenuScale = 0.985f;
        public float AdditionalSetupRemoveButtonScale = 1.5f;
        public float AdditionalMainPanelButtonsColliderScale = 1.5f;
        public float AdditionalTrainWorkersPanelScale = 1.5f;

        public float AdditionalSeasonsWheelScale = 0.9f;
        /// <summary>
        /// Vector2 values are two-component offsets or positions rather than multipliers.
        /// </summary>
        public Vector2 SeasonsWheelPosition = new Vector2(-416f, 4f);

        public float LargeAdvisorYOffset = -30f;
        public Vector2 VerySmallAdvisorOffset = new Vector2(-375f, 20f);
        public float AdditionalAdvisorScale = 1.2f;
        public float AdditionalTOSHeadersScale = 2f;

        public float CellIconScale = 1.5f;
        public float CellProgressBarScale = 1.5f;

        public float DailyRewardPanelScale = 0.9f;

        public float CraftingMenuPanelScale = 0.9f;
    }
}
