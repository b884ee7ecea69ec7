/*
 * Android shop that runs Google Play purchases through GooglePlayInterface and the game server. A
 * purchase starts with StartTransaction asking the server for a payload, continues in
 * OnPayloadReceived which opens the store purchase, and after consumption Update sends the saved
 * purchase data and signature to the server once. OnServerCompletedTransaction ends the cycle by
 * clearing the saved record and the waiting flag and returning the state to Idle.
 */
using KingdomsRealm;
using UnityEngine;
using System.Text;
using System;

namespace KingdomsClient
{
    public class AndroidClientShop : ClientShop
    {
        /// <summary>
        /// Set after a saved purchase is sent to the server so Update does not resend it every
        /// frame; cleared in FinalizeTransaction.
        /// </summary>
        private bool m_waitingForServer;
        /// <summary>
        /// Item chosen in StartTransaction whose server payload has not arrived yet; None when no
        /// request is outstanding.
        /// </summary>
        private ShopItemType m_itemWaitingPayload = ShopItemType.None;

        public AndroidClientShop(ClientRealm clientRealm) : base(clientRealm)
        {
            State = ShopState.Unavailable;
            GooglePlayInterface.Initialise();
        }

        public override string ClientShopInfo
        {
            get
            {
                return string.Empty;
            }
        }

        public override bool Available
        {
            get { return GooglePlayInterface.NetworkAvailable(); }
        }

        public override bool Ready
        {
            get { return GooglePlayInterface.CanBuyProductsNow(); }
        }

        public override bool Busy
        {
            get { return GooglePlayInterface.HasPendingTransaction; }
        }

        public override bool ShowBusyIcon
        {
            get { return Busy; }
        }

        public override void Update(float deltaTime)
        {
            // Are we playing the game?
            if (m_clientRealm.ClientRealmState != null && m_clientRealm.ClientRealmState.RealmMode == RealmModeType.Normal)
            {
                // Is the billing interface up and running, with no pending inventory request?
                if (GooglePlayInterface.BillingSupported && !GooglePlayInterface.HasInventoryRequest)
                {
                    // Do we have no inventory?
                    if (GooglePlayInterface.Products == null)
                    {
                        // Then ask for one
                        GooglePlayInterface.RequestInventory();
                    }
                    else
                    {
                        // Do we have a purchase waiting to be authorized on the server?
                        if (!m_waitingForServer && GooglePlayInterface.HasPendingConsume)
                        {
                            // Then pass the relevant information back to the server
                            string[] consumeInfo = GooglePlayInterface.LastConsumedSKU.Split(';');
                            // The split relies on the productId;purchaseData;signature layout
                            // written by ConsumePurchase. The purchase data is Base64-encoded
                            // because Base64 output contains no ';', so it cannot add fields to
                            // the ';'-separated message.
                            string data = Convert.ToBase64String(Encoding.UTF8.GetBytes(consumeInfo[1]));
                            string signature = consumeInfo[2];
                            m_clientRealm.SendClientMessage(RealmClientOrderType.ShopTransactionAuthorizationResult + ";" + data + ";" + signature);
                            m_waitingForServer = true;                                
                        }
                    }
                }
            }
        }

        public override void FinalizeTransaction()
        {
            GooglePlayInterface.FinishTransaction();
            m_waitingForServer = false;
        }

        public override void OnPayloadReceived(string payload)
        {
            if (m_itemWaitingPayload != ShopItemType.None)
            {
                // The ShopItemType value is used as a position in Products, which follows ms_skus
                // order after an inventory query.
                GooglePlayInterface.StartTransaction(GooglePlayInterface.Products[(int)m_itemWaitingPayload].ID, payload);
                m_itemWaitingPayload = ShopItemType.None;
            }
        }

        public override void OnServerCompletedTransaction(ClientRealmState realmState, ShopTransactionResult result)
        {
            // Clears the saved purchase and m_waitingForServer before the realm is told the
            // transaction finished.
            FinalizeTransaction();
            realmState.IssueTransactionFinishedOrder();
            State = ShopState.Idle;
        }

        public override string GetItemCostString(ClientRealmState realmState, ShopItemType itemType, string costFormatString)
        {
            int index = (int)itemType;
            // Falls back to "Unavailable" when no inventory exists yet or the index is past its
            // end, e.g. index 3 with 3 products.
            return GooglePlayInterface.Products != null && GooglePlayInterface.Products.Count > index ? GooglePlayInterface.Products[index].Cost : "Unavailable";
        }

        public override void StartTransaction(ShopItemType itemType, string itemName)
        {
            // Only one payload request may be outstanding; a second call before OnPayloadReceived
            // changes nothing.
            if (m_itemWaitingPayload == ShopItemType.None)
            {
                State = ShopState.Waiting;
                m_itemWaitingPayload = itemType;
                m_clientRealm.SendClientMessage("StartShopTransaction");
            }
            else
            {
                // should not happen
            }
        }
    }
}
