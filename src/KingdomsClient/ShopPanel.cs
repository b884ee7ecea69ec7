/*
 * Shows the shop's purchasable packs and passes purchases to the realm's ClientShop. Show takes
 * the current shop and rebuilds one ShopItem per eligible pack; each fills its scene row and wires
 * its cost button back to BuyShopItem, which sends a metrics event and starts the transaction. On
 * each frame step, the shop's Available, Busy and ShowBusyIcon flags decide whether the item grid,
 * the unavailable or busy message, the spinning waiting icon or the exit button is shown. m_shop
 * is only set in Show, so the frame update depends on Show having run first.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ShopPanel : GamePanel
    {
        // Constructors and Destructors
        public ShopPanel( PanelManager panelManager ) : base( panelManager, GamePanelType.ShopPanel )
        {
            SetTitle( LocalizedStringID.Shop_Title );
            // Register our buttons
            m_exitButton = InitialiseButton( "Exit", OnExitClicked );

            m_waitingIcon = GetSprite( "WaitingIcon" );
            m_unavailableLabel = TransformHelpers.FindIncludingInactive( Transform, "UnavailableLabel" );
            m_itemGrid = TransformHelpers.FindIncludingInactive( Transform, "Grid" ).GetComponent<UIGrid>();
        }

        public override bool UserMustClose
        {
            get
            {
                // The panel must be closed by the user while no shop transaction result has been
                // recorded.
                return ( ClientRealmState.LastShopTransactionResult == null );
            }
        }

        public override void Show( bool fade = false )
        {
            // Fetched before CreatePurchasableItems, which reads it.
            m_shop = ClientRealmState.ClientRealm.Shop;

            base.Show( fade );

            CreatePurchasableItems();
        }

        public override void PanelFrameStepUpdate( float deltaTime )
        {
            // Hide the item grid if we're not ready or if we're awaiting answers from other players
            bool shopAvailable = m_shop.Available;
            // Items are shown only when the shop is available, not busy and not waiting on a
            // response.
            NGUITools.SetActive( m_itemGrid.gameObject, shopAvailable && !m_shop.Busy && !m_shop.ShowBusyIcon );

            // Example: if the shop is available but busy, the busy text is shown; if it is not
            // available, the unavailable text is shown whatever Busy is.
            bool isShopUnavailableLabelVisible = !shopAvailable || m_shop.Busy;
            NGUITools.SetActive( m_unavailableLabel.gameObject, isShopUnavailableLabelVisible );
            if( isShopUnavailableLabelVisible )
            {
                m_unavailableLabel.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString( shopAvailable ? LocalizedStringID.Shop_BusyInfo : LocalizedStringID.Shop_UnavailableInfo );
            }

            NGUITools.SetActive( m_waitingIcon.gameObject, m_shop.ShowBusyIcon );
            // The exit button is hidden whenever the waiting icon is shown, so the two never
            // appear together.
            NGUITools.SetActive( m_exitButton.gameObject, !m_shop.ShowBusyIcon );

            // Spin the waiting icon if we're awaiting a response
            if ( m_shop.ShowBusyIcon )
            {
                // -180 degrees per second about z gives half a turn each second, scaled by frame
                // time so the speed does not depend on frame rate.
                m_waitingIcon.transform.Rotate( 0.0f, 0.0f, -180.0f * deltaTime );
            }

            m_itemGrid.Reposition();
        }

        private void SendItemClickedForPurchase( string itemName, int itemIndex )
        {
            // Track that the player has clicked on an item in the shop to purchase
            string[] metricsParams = new[] { "Item", itemName, "ItemIndex", itemIndex.ToString()};
            // Parameters alternate name and value: "Item", the localized item name, "ItemIndex",
            // and the item type's integer value.
            ClientRealmState.SendMetrics( "ShopMetrics_ItemClickedForPurchase", metricsParams );
        }

        class ShopItem
        {
            /// <summary>
            /// Fills the scene row named after the item type with its localized name, formatted
            /// cost, gold amount and banner or bonus text, and points its cost button back at
            /// BuyShopItem.
            /// </summary>
            public ShopItem( ShopPanel parentPanel, ShopItemType itemType, ClientShop shop )
            {
                m_shop = shop;
                m_itemType = itemType;
                m_parentPanel = parentPanel;
                m_transform = TransformHelpers.FindIncludingInactive( parentPanel.Transform, itemType.ToString() );
                TransformHelpers.FindIncludingInactive( m_transform, "Name" ).GetComponent<UILabel>().text = parentPanel.LanguageManager.GetLocalizedString( "Shop_Item_" + itemType );
                // OnClicked is assigned rather than added, so rebuilding the items on each Show
                // replaces the button's handler instead of stacking handlers.
                TransformHelpers.FindIncludingInactive( m_transform, "CostButton" ).GetComponent<UIButtonClick>().OnClicked = OnBuyClicked;

                string costFormat = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Miscellaneous_CostFormat);
                m_costLabel = TransformHelpers.FindIncludingInactive( m_transform, "Cost" ).GetComponent<UILabel>();
                m_costLabel.text = m_shop.GetItemCostString( parentPanel.ClientRealmState, itemType, costFormat );

                BattleSystemSetup battleSystemSetup = parentPanel.ClientRealmState.BattleSystemSettings;
                // ShopPackages is indexed by the item type's integer value, so its order must
                // follow ShopItemType.
                BattleSystemSetup.ShopPackageSetup shopPackageSetup = battleSystemSetup.ShopPackages[ (int)itemType ];

                int goldAmount = shopPackageSetup.GoldAmount;
                TransformHelpers.FindIncludingInactive( m_transform, "GoldValue" ).GetComponent<UILabel>().text = goldAmount.ToString();

                // Set the text for the banners
                TrySetLabel( "BestValueBanner", LocalizedStringID.Shop_BestValue, parentPanel.LanguageManager );
                TrySetLabel( "OneTimeBanner", LocalizedStringID.Shop_OneTimeOffer, parentPanel.LanguageManager );

                if( itemType == ShopItemType.StarterPack )
                {
                    // Show advisor bonus for starter pack
                    int advisorDaysDuration = battleSystemSetup.AdvisorDurations[ (int)AdvisorEffectType.Military ] / TimePeriod.Day;
                    int advisorBonus = battleSystemSetup.GetAdvisorEffectPercent( AdvisorEffectType.Military );
                    string advisorFormat = parentPanel.LanguageManager.GetLocalizedString( LocalizedStringID.Shop_AdvisorBonus );
                    string advisorBonusText = string.Format( advisorFormat, advisorDaysDuration, advisorBonus );
                    // Here the label is looked up under BonusSection by the name "Advisor" rather
                    // than the default "Label".
                    TrySetLabel( "BonusSection", advisorBonusText, "Advisor" );

                    // Show silver bonus for starter pack
                    string silverFormat = parentPanel.LanguageManager.GetLocalizedString( LocalizedStringID.Shop_FreeSilver );
                    string silverBonusText = string.Format( silverFormat, 350 );
                    TrySetLabel( "SilverSection", silverBonusText, "SilverValue" );
                }
                else
                {
                    // Show extra gold for other packs
                    string extraGold = parentPanel.LanguageManager.GetLocalizedString( "Shop_ExtraGold_" + itemType );
                    TrySetLabel( "BonusSection", extraGold );
                }
            }

            /// <summary>
            /// Resolves the string ID through the language manager, then defers to the string
            /// overload.
            /// </summary>
            private void TrySetLabel( string labelParentName, LocalizedStringID stringID, LanguageManager languageManager, string labelName = "Label" )
            {
                TrySetLabel( labelParentName, languageManager.GetLocalizedString( stringID ), labelName );
            }

            private void TrySetLabel( string labelParentName, string labelText, string labelName = "Label")
            {
                Transform bannerParentTransform = TransformHelpers.FindIncludingInactive( m_transform, labelParentName );
                if ( bannerParentTransform != null )
                {
                    UILabel bannerLabel = TransformHelpers.FindIncludingInactive(bannerParentTransform, labelName).GetComponent<UILabel>();
                    bannerLabel.text = labelText;
                }
            }

            // When a buy button is clicked on
            private void OnBuyClicked( GameObject buyButton )
            {
                // The name is localized again at click time and passed on for both the metrics
                // event and the transaction.
                string itemName = m_parentPanel.LanguageManager.GetLocalizedString("Shop_Item_" + m_itemType);
                m_parentPanel.BuyShopItem( m_itemType, itemName );
            }

            private readonly Transform m_transform;
            private readonly ClientShop m_shop;
            private readonly ShopItemType m_itemType;
            private readonly UILabel m_costLabel;
            private readonly ShopPanel m_parentPanel;
        }

        // Event methods
        private void OnExitClicked( GameObject button )
        {
            GamePanelManager.HideCurrentPanel( false );
        }

        private void CreatePurchasableItems()
        {
            // Old ShopItems are dropped, and each Show builds the list again from the shop's
            // current starter-pack state.
            m_shopItems.Clear();

            bool hasPurchasedStartpack = m_shop.HasPurchasedStarterPack;

            for ( int shopItemType = 0; shopItemType < (int)ShopItemType.Count; ++shopItemType )
            {
                ShopItemType asShopItemType = (ShopItemType)shopItemType;

                if ( ShopItemTypeInfo.IsSteamDLCPack( asShopItemType ) )
                {
                    // Steam DLC packs are showns in the UI only when we know that the user is eligible for them
                    // They're also purchased through Steam's UI and not our own
                    // We have separate UI code that deals with these items
                    continue;
                }

                // The starter pack and GoldPack4 swap places: until the starter pack is bought
                // only it is shown, and after that only GoldPack4 is.
                if ( ( shopItemType == (int)ShopItemType.StarterPack && hasPurchasedStartpack ) || 
                    ( shopItemType == (int)ShopItemType.GoldPack4 && !hasPurchasedStartpack ) )
                {
                    NGUITools.SetActive( TransformHelpers.FindIncludingInactive( Transform, asShopItemType.ToString() ).gameObject, false );
                    continue;
                }

                m_shopItems.Add( new ShopItem( this, (ShopItemType)shopItemType, m_shop ) );
                NGUITools.SetActive( TransformHelpers.FindIncludingInactive( Transform, asShopItemType.ToString() ).gameObject, true );
            }

            m_itemGrid.Reposition();
        }

        private void BuyShopItem( ShopItemType itemType, string itemName )
        {
            if ( !m_shop.Ready )
            {
                // This is just precautionary, because if the shop is becomes unavailable then the buttons are set unavailable by the servers answer to requests
                return;
            }

            // The metrics event is sent before the transaction starts.
            SendItemClickedForPurchase( itemName, (int)itemType );

            m_shop.StartTransaction( itemType, itemName );
        }

        /// <summary>
        /// Rebuilt by CreatePurchasableItems on each Show.
        /// </summary>
        readonly List<ShopItem> m_shopItems = new List<ShopItem>();
        readonly UIGrid m_itemGrid;
        readonly UIButton m_exitButton;
        readonly UISprite m_waitingIcon;
        readonly Transform m_unavailableLabel;
        private ClientShop m_shop;
    }
}
