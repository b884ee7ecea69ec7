/*
 * Client-side shop base that tracks the purchase state, maps that state to UI flags and formats
 * currency symbols, together with a simulated shop used without a real store.
 * UpdateTransactionState moves State between Idle, Waiting and Busy from the transaction flags it
 * is given. The simulated shop does the same on its own: StartTransaction enters Waiting, and
 * Update counts down before sending the start order to the realm and switching to Busy.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// This is the main client-side IAP class, holding country and ip-derived currency type, and the current transaction state.
    /// </summary>
    public abstract class ClientShop : NORDAFENShop
    {
        #region Constructor etc.
        /// <summary>
        /// Symbols returned by CurrencySymbol; the dollar sign is also its default.
        /// </summary>
        private const char DollarSign = '$';
        private const char PoundSign = '£';
        private const char EuroSign = '€';
        private const char YenSign = '¥';
        protected readonly ClientRealm m_clientRealm;

        public abstract string ClientShopInfo { get; }

        public abstract void StartTransaction(ShopItemType itemType, string itemName);

        protected ClientShop(ClientRealm clientRealm)
        {
            m_clientRealm = clientRealm;
        }
        #endregion

        #region Properties etc

        public CurrencyType Currency { get; set; }

        public ShopState State { get; protected set; }

        /// <summary>
        /// Each flag below reads only State, so all of them change together whenever State is set.
        /// </summary>
        public virtual bool Available => (State != ShopState.Unavailable);

        public virtual bool Ready => (State == ShopState.Idle);

        public virtual bool Busy => (State == ShopState.Busy);

        /// <summary>
        /// Waiting, meaning a transaction is in progress but not yet authorized, is the only state
        /// that shows the busy icon.
        /// </summary>
        public virtual bool ShowBusyIcon => (State == ShopState.Waiting);

        public virtual void OnPayloadReceived(string payload) { }

        public virtual void FinalizeTransaction() { }

        public virtual void OnServerCompletedTransaction(ClientRealmState realmState, ShopTransactionResult result) { }
        #endregion
        #region Helpers
        public virtual string GetItemCostString(ClientRealmState realmState, ShopItemType item, string costFormatString)
        {
            return "No Shop: Item " + item;
        }

        /// <summary>
        /// An in-progress transaction becomes Busy when authorized and Waiting when not; anything
        /// not in progress returns to Idle. The starter-pack flag is recorded on every call.
        /// </summary>
        public void UpdateTransactionState(bool inProgress, bool authorized, bool starterPackUsed)
        {
            m_starterPackUsed = starterPackUsed;

            if (inProgress)
                State = (authorized ? ShopState.Busy : ShopState.Waiting);
            else
                State = ShopState.Idle;
        }

        /// <summary>
        /// Always builds an AndroidClientShop for the given realm.
        /// </summary>
        public static ClientShop Create(ClientRealm clientRealm, string languageCode)
        {

            var shop = new AndroidClientShop(clientRealm);

            return shop;
        }
        #endregion

        #region Timer

        public virtual void Update(float deltaTime)
        {

        }
        #endregion

        #region Static helpers
        /// <summary>
        /// Currencies not matched below fall back to the dollar sign.
        /// </summary>
        protected static string CurrencySymbol(CurrencyType currency)
        {
            char symbol = DollarSign;
            switch (currency)
            {
                case CurrencyType.USD:
                    symbol = DollarSign;
                    break;
                case CurrencyType.GBP:
                    symbol = PoundSign;
                    break;
                case CurrencyType.Eur:
                    symbol = EuroSign;
                    break;
                case CurrencyType.Yen:
                    symbol = YenSign;
                    break;
            }
            return symbol.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Simulated shop: no store is contacted, prices are made up from the item index, and a
    /// transaction starts after a fixed delay.
    /// </summary>
    internal class DummyClientShop : ClientShop
    {
        float m_waitTimeRemaining;
        ShopItemType m_waitItem;

        public DummyClientShop(ClientRealm clientRealm)
            : base(clientRealm)
        {
            State = ShopState.Idle;
        }

        public override string ClientShopInfo => "DummyShopInfo";

        public override string GetItemCostString(ClientRealmState realmState, ShopItemType itemType, string costFormatString)
        {
            var itemNumber = (int)itemType;
            // The currency cycles with the item number, and the price grows by 10 per item; for
            // example item 2 gives currency index 3 and a price of 25.
            var currencyIndex = 1 + (int)itemNumber % 4;
            CurrencyType shopCurrency = (CurrencyType)currencyIndex;
            
            // Only item indices that fall within the configured shop packages get a price string.
            if ((int)itemType < m_clientRealm.BattleSystemSettings.ShopPackages.Length)
            {
                return string.Format(costFormatString, ClientShop.CurrencySymbol(shopCurrency),
                    5 + (10*itemNumber));
            }
            return "Invalid index: " + itemType;
        }

        public override void Update(float deltaTime)
        {
            // The countdown runs only in Waiting, so it stops once the shop becomes Busy.
            if (State == ShopState.Waiting)
            {
                m_waitTimeRemaining -= deltaTime;

                if (m_waitTimeRemaining <= 0f)
                {
                    // The order is sent once, as the order type, a semicolon and the item's
                    // numeric index, and the shop then moves to Busy.
                    m_clientRealm.SendClientMessage(RealmClientOrderType.StartShopTransaction + ";" + ((int)m_waitItem), null);
                    State = ShopState.Busy;
                }
            }
        }

        public override void StartTransaction(ShopItemType itemType, string itemName)
        {
            // Each new request restarts the 3-second countdown and replaces any item still
            // waiting.
            m_waitTimeRemaining = 3f;
            m_waitItem = itemType;
            State = ShopState.Waiting;
        }
    }
}
