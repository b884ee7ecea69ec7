/*
 * Shows a confirm-or-cancel dialog for disbanding a unit or destroying a crafting item, with a
 * preview of either a unit or a piece of equipment. The constructor looks up every widget once.
 * The two Setup overloads then fill the title, message, button text and preview from an
 * initialiser object. Unit previews, including crafting items that are military units, go through
 * a shared helper that shows the unit section and hides the equipment section. Other crafting
 * items fill the equipment section instead. Each Setup call replaces the confirm and cancel click
 * handlers with the initialiser's callbacks.
 */
using System;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class AdvanceConfirmationPanel : GamePanel
    {
        /// <summary>
        /// Widgets of the unit preview: the section root, which is toggled as a whole, plus the
        /// name, rank and portrait.
        /// </summary>
        private class UnitSection
        {
            public Transform Transform;
            public UILabel NameLabel;
            public UILabel RankLabel;
            public UISprite PortraitSprite;
        }

        /// <summary>
        /// Widgets of the equipment preview, which is shown instead of the unit preview for
        /// crafting items that are not military units.
        /// </summary>
        private class EquipmentSection
        {
            public Transform Transform;
            public UILabel NameLabel;
            public UISprite IconSprite;
        }

        private readonly UnitSection m_unitSection;
        private readonly EquipmentSection m_equipmentSection;
        private readonly UILabel m_titleLabel;
        private readonly UILabel m_messageLabel;
        private readonly UILabel m_confirmButtonLabel;
        private readonly Transform m_confirmTransform;
        private readonly Transform m_cancelTransform;

        /// <summary>
        /// Widgets are found by child name with FindIncludingInactive, so sections that are
        /// currently hidden are still found. Both buttons are looked up under the "Buttons" child,
        /// and the confirm button's text label sits under the confirm button.
        /// </summary>
        public AdvanceConfirmationPanel( PanelManager panelManager ) : base( panelManager, GamePanelType.AdvanceConfirmationPanel )
        {
            m_titleLabel = GetTitleLabel();
            m_messageLabel = Transform.FindIncludingInactive( "Message" ).GetComponent<UILabel>();
            m_unitSection = new UnitSection
            {
                Transform = Transform.FindIncludingInactive( "Unit" ),
                NameLabel = Transform.FindIncludingInactive( "UnitNameLabel" ).GetComponent<UILabel>(),
                PortraitSprite = Transform.FindIncludingInactive( "UnitSprite" ).GetComponent<UISprite>(),
                RankLabel = Transform.FindIncludingInactive( "UnitRankLabel" ).GetComponent<UILabel>(),
            };

            m_equipmentSection = new EquipmentSection
            {
                Transform = Transform.FindIncludingInactive( "Equipment" ),
                NameLabel = Transform.FindIncludingInactive( "EquipmentLabel" ).GetComponent<UILabel>(),
                IconSprite = Transform.FindIncludingInactive( "IconSprite" ).GetComponent<UISprite>()
            };

            Transform buttonsTransform = Transform.FindIncludingInactive( "Buttons" );

            m_cancelTransform = buttonsTransform.FindIncludingInactive( "Cancel" );
            m_confirmTransform = buttonsTransform.FindIncludingInactive( "Confirm" );
            m_confirmButtonLabel = m_confirmTransform.FindIncludingInactive( "Label" ).GetComponent<UILabel>();
        }

        /// <summary>
        /// Disbanding passes the initialiser's own unit rank through to the shared unit layout.
        /// </summary>
        public void Setup( ConfirmDisbandUnitPanelInitialiser initialiser )
        {
            SetupUnitConfirmationPanel( initialiser.Title, initialiser.Message, initialiser.ButtonText, initialiser.UnitType, initialiser.UnitRank, initialiser.OnAccept, initialiser.OnCancel );
        }

        public void Setup(ConfirmDestroyCraftingItemPanelInitialiser initialiser)
        {
            // Military-unit crafting items reuse the unit layout. ItemIndex is cast directly to
            // UnitType, and -1 is passed as the rank.
            if (initialiser.CraftingItem.Type == CraftingItemType.MilitaryUnit)
            {
                SetupUnitConfirmationPanel(initialiser.Title, initialiser.Message, initialiser.ButtonText, (UnitType)initialiser.CraftingItem.ItemIndex, -1, initialiser.OnAccept, initialiser.OnCancel);
            }
            else
            {
                // The equipment path mirrors the unit helper: it shows the equipment section and
                // hides the unit section.
                NGUITools.SetActive( m_unitSection.Transform.gameObject, false );
                NGUITools.SetActive( m_equipmentSection.Transform.gameObject, true );
                m_titleLabel.text = initialiser.Title;
                m_messageLabel.text = initialiser.Message;
                m_confirmButtonLabel.text = initialiser.ButtonText;

                // The name's string ID comes from the item's type and index together.
                m_equipmentSection.NameLabel.text = LanguageManager.GetLocalizedString( CraftingItem.GetNameID( initialiser.CraftingItem.Type, initialiser.CraftingItem.ItemIndex ) );

				string spriteName = null;
				// The icon depends on the item type. A type not listed here leaves spriteName
				// null, and that null is assigned to the sprite.
				switch ( initialiser.CraftingItem.Type )
				{
					case CraftingItemType.Troopsequipments:
						spriteName = EquipmentItemTypeInfo.GetEquipmentSpriteName( CraftingItem.GetEquipmentType( initialiser.CraftingItem.ItemIndex ) );
						break;

					case CraftingItemType.Medals:
						spriteName = EquipmentItemTypeInfo.GetEquipmentItemSpriteName( CraftingItem.GetMedalType( initialiser.CraftingItem.ItemIndex ) );
						break;

					case CraftingItemType.BattleConsumable:
						spriteName = EquipmentItemTypeInfo.GetCraftingBraceletSpriteName();
						break;
				}
				m_equipmentSection.IconSprite.spriteName = spriteName;

                // Assignment replaces, rather than adds to, any handler left over from an earlier
                // Setup.
                m_confirmTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = initialiser.OnAccept;
                m_cancelTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = initialiser.OnCancel;

                // Runs the per-frame update once straight away, with zero elapsed time, so the
                // panel is refreshed without waiting for the next frame.
                PanelFrameStepUpdate( 0 );
            }
        }

        private void SetupUnitConfirmationPanel(string title, string message,string buttonText, UnitType unitType, int unitRank, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel)
        {
            NGUITools.SetActive(m_unitSection.Transform.gameObject, true);
            NGUITools.SetActive(m_equipmentSection.Transform.gameObject, false);
            m_titleLabel.text = title;
            m_messageLabel.text = message;
            m_confirmButtonLabel.text = buttonText;

            // UnitType.None hides the unit section as well. Since the equipment section was just
            // hidden, no preview is shown at all.
            if (unitType != UnitType.None)
            {
                m_unitSection.NameLabel.text = ClientRealmState.GetUnitNameString(unitType);
                // The "<Star>" token is passed to the rank formatter together with the type and
                // rank, including the -1 rank used for crafting items.
                m_unitSection.RankLabel.text = UIArmyLayout.GetRankString(unitType, unitRank, "<Star>");

                m_unitSection.PortraitSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType);
            }
            else
            {
                NGUITools.SetActive(m_unitSection.Transform.gameObject, false);
            }

            m_confirmTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = onAccept;
            m_cancelTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = onCancel;

            PanelFrameStepUpdate(0);
        }
    }
}
