/*
 * Runs two client services: in-app purchases and player mail. IAPs opens purchasing by validating
 * the configured product ids with the store layer. BuyIAP then registers a Transaction that the
 * store event handlers move to a final state, and a polled action sequence reports that outcome.
 * Entitlement receipts go to the game server for validation, and the server reply confirms the
 * store receipt and may grant and track the purchase. Mail wraps a messaging client for fetching,
 * marking read and deleting, each waiting for the connection, and keeps unread and pending
 * counters that hold back new fetches.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.ACustomerSupport;
using System.Text;

using Zenmetor.ContractKiller3.Model;
using System;
using Zenmetor.Localization;
using System.Linq;
using static AJavaTools;

namespace Services
{
    /// <summary>
    /// State here is shared between store callbacks and action sequences. iapsState decides which
    /// events are handled, activeTransactions links store callbacks to the BuyIAP sequence polling
    /// them, and productsBeingValidatedOnServer keeps a product's receipt from being sent to the
    /// server again while its validation is outstanding.
    /// </summary>
    public class IAPs : Service
    {
        #region Logger
        /// <summary>
        /// Logger singleton for this service; the name set in its constructor tags each Logger.Info
        /// and Logger.Error call made from IAPs.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
                : base()
            {
                SetLoggerName("GlobalLogger.IAPs");
            }
        }

        #endregion
        /// <summary>
        /// BeginIAPs sets OPENING, moves to OPENED once validation succeeds, and sets CLOSED if it
        /// did not. Purchase events other than restored receipts are dropped unless OPENED, and
        /// BuyIAP throws unless OPENED.
        /// </summary>
        public enum IAPsState
        {
            CLOSED,
            OPENING,
            OPENED
        }
        
        public IAPsState iapsState;

        /// <summary>
        /// Declaration order matters: BeginIAPs waits for validationState &gt; STARTED, so both
        /// SUCCESSED and FAILED end that wait. ValidateProducts restarts only from NONE or FAILED.
        /// </summary>
        private enum IAPsValiding
        {
            NONE,
            STARTED,
            SUCCESSED,
            FAILED
        }

        IAPsValiding validationState;

        /// <summary>
        /// Holds the lazy query assigned in ValidateProducts, so the reference data is read again
        /// each time it is enumerated, for the id array and for the not-validated check.
        /// </summary>
        IEnumerable<string> productsInConfig = new List<string>();
        /// <summary>
        /// BuyIAP adds an entry after its initial delay and removes it when reporting the outcome;
        /// store callbacks look entries up by product id, taking the first match.
        /// </summary>
        List<Transaction> activeTransactions = new List<Transaction>();
        private List<string> productsBeingValidatedOnServer = new List<string>();
        private GameAction buyIAPOperationSequence;
        private GameAction beginIAPsOperationSequence;

        /// <summary>
        /// A new Transaction starts as PROCESSING, the enum's default value. The store handlers set
        /// COMPLETE, FAILED or CANCELED, which are the states BuyIAP's trigger waits for.
        /// </summary>
        private class Transaction
        {
            public enum State
            {
                PROCESSING,
                COMPLETE,
                CANCELED,
                FAILED
            }


            public State state;
            public string productId;
            public string transactionId;
            public string result_receipt;
            public int result_errorCode;
            public string result_errorMessage;
        }

        #region Android commercial pass request and confirmation process
        /// <summary>
        /// Confirms and forgets the receipt that OnReceiptReceived stored for this sku; an sku
        /// without a stored receipt does nothing. From ValidateOnServerAndGrantIAP it runs inside
        /// the server reply, so the store confirmation comes after the game server has answered.
        /// </summary>
        public void ConfirmAndroidReceipt(string sku)
        {
            Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs args;
            // TryGetValue leaves args null for an unknown sku, which the null check below relies
            // on.
            Env.androidreceipt.TryGetValue(sku, out args);
            if (args != null)
            {
                ADebug.Log("DDD: ConfirmAndroidReceipt " + sku);
                args.Receipt.Confirm();
                Env.androidreceipt.Remove(sku);
            }
        }
        #endregion

        /// <summary>
        /// The event args are stored by sku before the state check, so the receipt can still be
        /// confirmed later even when this event is dropped. Restored receipts are handled in any
        /// state; receipts of other origins only while OPENED.
        /// </summary>
        public void OnReceiptReceived(object sender, ReceiptReceivedEventArgs e)
        {
            Receipt receipt = e.Receipt;
            string productId = receipt.Sku;
            Zenmetor.Plugins.AInAppPurchase.ItemType itemType = receipt.Type;
            Env.androidreceipt.Add(productId, e);

            if (e.ResponseOrigin != ResponseOrigin.Restored && iapsState != IAPsState.OPENED)
            {
                Logger.Error("IAPS: Can handle IAPs events only in opened state");
                return;
            }

            // Flag test: any type that includes the Entitlement bit is processed, and every other
            // type is only logged.
            if ((itemType & ItemType.Entitlement) != 0)
            {
                // Completing the waiting transaction lets BuyIAP's trigger fire. A receipt with no
                // matching active transaction still goes on to server validation below.
                Transaction transaciton = FindActiveTransactionForProduct(productId);
                if (transaciton != null)
                {
                    transaciton.state = Transaction.State.COMPLETE;
                    transaciton.result_receipt = CreatePendingReceiptInfo(receipt);
                    transaciton.transactionId = receipt.Token;
                }

                // Products already awaiting a server reply are skipped.
                // FinalizeServerValidationForProduct or Restart removes the entry again.
                if (!productsBeingValidatedOnServer.Contains(productId))
                {
                    ValidateOnServerAndGrantIAP(productId, receipt.Token, CreatePendingReceiptInfo(receipt), e);
                }
            }
            else
            {
                string error = string.Format("Unexpected item type (sku={0}, type={1})", productId, receipt.Type);
                UnityEngine.Debug.LogError(error);
            }
        }

        /// <summary>
        /// Marks the matching transaction FAILED so BuyIAP reports failure. Events arriving outside
        /// OPENED, or with no active transaction for the sku, are logged and dropped.
        /// </summary>
        public void OnPurchaseFailed(object sender, ReceiptReceivedEventArgs e)
        {
            if (iapsState != IAPsState.OPENED)
            {
                Logger.Error("IAPS: Can handle IAPs events only in opened state");
                return;
            }
            Transaction transaction = FindActiveTransactionForProduct(e.Sku);
            if (transaction == null)
            {
                Logger.Error("IAPS: UNHANDLED FAILED TRANSACTION FOUND. SKIPPING.");
                return;
            }

            transaction.state = Transaction.State.FAILED;
        }

        /// <summary>
        /// Same flow as OnPurchaseFailed, but sets CANCELED so BuyIAP calls its cancel callback.
        /// </summary>
        public void OnPurchaseCancelled(object sender, ReceiptReceivedEventArgs e)
        {
            if (iapsState != IAPsState.OPENED)
            {
                Logger.Error("IAPS: Can handle IAPs events only in opened state");
                return;
            }
            Transaction transaction = FindActiveTransactionForProduct(e.Sku);
            if (transaction == null)
            {
                Logger.Error("IAPS: UNHANDLED CANCELED TRANSACTION FOUND. SKIPPING. ProductId");
                return;
            }
            transaction.state = Transaction.State.CANCELED;
        }

        public void OnPurchasePending(object sender, PurchasePendingEventArgs e)
        {
            if (e.ResponseOrigin == ResponseOrigin.Retry)
            {

            }
        }

        /// <summary>
        /// Only on builds where IsBuildGoogle() is true does the receipt data become a string: its
        /// ASCII bytes encoded as base64. For example, data "ab" gives bytes 97 and 98, which
        /// encode to "YWI=". On other builds the result is empty. The string becomes the ticket
        /// sent to the server.
        /// </summary>
        string CreatePendingReceiptInfo(Receipt receipt)
        {
            string res = string.Empty;
            if (AJavaTools.Properties.IsBuildGoogle())
            {
                byte[] encodedBytes = Encoding.ASCII.GetBytes(receipt.Data);
                res = System.Convert.ToBase64String(encodedBytes);
            }
            return res;
        }
        /// <summary>
        /// Maps sku to price string, filled by OnStoreItemsReceived and exposed read-only through
        /// ItemsRecieved.
        /// </summary>
        private Dictionary<string, string> _itemsRecieved = new Dictionary<string, string>();
        public Dictionary<string, string> ItemsRecieved { get { return _itemsRecieved; } }
        /// <summary>
        /// Asks the store about every product in the reference data; the answer arrives
        /// asynchronously in OnStoreItemsReceived.
        /// </summary>
        public void QueryStoreItems()
        {
            var skus = new List<string>();
            skus = Env.play.reference.GetAll<IAPRef>().Select(iap => iap.product_id).ToList();
            AIAP_Wrapper.Instance.QueryStoreItems(skus);
        }
        /// <summary>
        /// Only a Completed response adds prices; any other status leaves the dictionary unchanged.
        /// </summary>
        public void OnStoreItemsReceived(object sender, Zenmetor.Plugins.AInAppPurchase.StoreItemsReceivedEventArgs e)
        {
            Debug.Log("DDD: OnStoreItemsReceived");
            if (e.Status == Zenmetor.Plugins.AInAppPurchase.ResponseStatus.Completed)
            {
                IList<Zenmetor.Plugins.AInAppPurchase.ItemDescription> recievedItems = e.Items;
                foreach (var item in recievedItems)
                {
                    _itemsRecieved.Add(item.Sku, item.Price);
                }
                IList<string> requestedSkus = e.RequestedSkus;
            }
            else
            {
            }
        }
        /// <summary>
        /// ReceiptReceived is subscribed before owned items are queried, so receipts returned by
        /// that query can reach OnReceiptReceived. All store and validation handlers are attached
        /// before the store-item query and product validation start.
        /// </summary>
        public override void StartUp()
        {
            base.StartUp();

            Logger.Info("IAPS: Starting service");
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.ReceiptReceived += this.OnReceiptReceived;
            AIAP_Wrapper.Instance.QueryOwnedItems();
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseFailed += this.OnPurchaseFailed;
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseCancelled += this.OnPurchaseCancelled;
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchasePending += this.OnPurchasePending;

            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.StoreItemsReceived += this.OnStoreItemsReceived;
            Zenmetor.IAP.onProductsValidated += this.Handle_IAPProductsValidationResult;

            this.QueryStoreItems();
            ValidateProducts();
        }

        /// <summary>
        /// Starts validation only from NONE or FAILED, so calls while STARTED or after SUCCESSED do
        /// nothing, and BeginIAPs can call it on every open. The configured ids are logged and
        /// handed to the store layer, whose answer arrives in Handle_IAPProductsValidationResult.
        /// </summary>
        private void ValidateProducts()
        {
            if (validationState == IAPsValiding.NONE || validationState == IAPsValiding.FAILED)
            {
                Logger.Info("IAPS: Validating products:");
                this.validationState = IAPsValiding.STARTED;
                productsInConfig = Env.play.reference.GetAll<IAPRef>().Select(iap => iap.Get_product_id());
                foreach (string itemConfig in productsInConfig)
                {
                    Logger.Info("    {0}", itemConfig);
                }
                Zenmetor.IAP.ValidateProducts(productsInConfig.ToArray());
            }
        }
        /// <summary>
        /// Every result is handled as a success, whatever listChanged holds, and this is what ends
        /// BeginIAPs's wait.
        /// </summary>
        private void Handle_IAPProductsValidationResult(bool listChanged)
        {
            ADebug.Log("DDD: IAPs.Handle_IAPProductsValidationResult");
            Handle_IAPProductsValidationSucessfull();
        }

        private void Handle_IAPProductsValidationFailed()
        {
            Logger.Info("IAPS: Validating products FAILED");
            validationState = IAPsValiding.FAILED;
        }

        /// <summary>
        /// Except yields the configured ids that are missing from the validated list. For example,
        /// config {a, b, c} with validated {a, c} logs b. Missing products are only logged, and the
        /// state stays SUCCESSED.
        /// </summary>
        private void Handle_IAPProductsValidationSucessfull()
        {
            Logger.Info("IAPS: Validating products SUCCESSED");
            validationState = IAPsValiding.SUCCESSED;


            IEnumerable<string> productsValidated = Zenmetor.IAP.validatedProducts.Select(iap => iap.productIdentifier);
            List<string> productsNotValidated = productsInConfig.Except(productsValidated).ToList();
            if (productsNotValidated.Count > 0)
            {
                Logger.Error("IAPS: These IAP products weren't validated: {0}", productsNotValidated.JoinToString());
            }
        }

        /// <summary>
        /// Any earlier begin sequence is terminated, then a new one runs. It validates, waits until
        /// validation leaves STARTED, and opens store processing on success. It then waits 0.1 s of
        /// real time and calls onIAPsReady, or sets CLOSED and calls onIAPsFailed. OPENED is set,
        /// and StartProcessing called, only if the state is still OPENING when validation ends.
        /// </summary>
        public void BeginIAPs(System.Action onIAPsReady, System.Action onIAPsFailed)
        {
            if (beginIAPsOperationSequence != null)
            {
                beginIAPsOperationSequence.Terminate();
            }

            // Set before the sequence starts, so store events other than restored receipts are
            // dropped until validation succeeds.
            iapsState = IAPsState.OPENING;
            beginIAPsOperationSequence = new ActionSequence(
                new ActionCall(ValidateProducts),
                new ActionTrigger(() => validationState > IAPsValiding.STARTED),
                new ActionCall(delegate ()
                {
                    if (validationState == IAPsValiding.SUCCESSED && iapsState == IAPsState.OPENING)
                    {
                        iapsState = IAPsState.OPENED;
                        Logger.Info("IAPS: StartProcessing()");
						Zenmetor.IAP.StartProcessing();
                    }
                }),
                new ActionDelayRealtimeSec(0.1f), //iOS fix, transactions
                new ActionCall(delegate ()
                {
                    if (validationState == IAPsValiding.SUCCESSED)
                    {
                        onIAPsReady.InvokeEvent();
                    }
                    else
                    {
                        // Any outcome other than success closes IAPs, so BuyIAP throws until a
                        // later BeginIAPs succeeds.
                        iapsState = IAPsState.CLOSED;
                        onIAPsFailed.InvokeEvent();
                    }
                }));
            beginIAPsOperationSequence.Start();


        }

        /// <summary>
        /// Terminates the begin and buy sequences without changing iapsState or the active
        /// transactions; Restart is what clears transactions.
        /// </summary>
        public void EndIAPs()
        {
            if (beginIAPsOperationSequence != null)
            {
                beginIAPsOperationSequence.Terminate();
            }
            if (buyIAPOperationSequence != null)
            {
                buyIAPOperationSequence.Terminate();
            }
        }

        /// <summary>
        /// Returns the first validated product with the same id, or null when validation has not
        /// returned that product.
        /// </summary>
        public Zenmetor.IAP.Product GetProductInfo(Zenmetor.ContractKiller3.Model.IAPRef iap)
        {
			return Zenmetor.IAP.validatedProducts.FirstOrDefault((p) => (p.productIdentifier == iap.Get_product_id()));
        }

        /// <summary>
        /// Returns the first transaction whose id equals productId with an exact, case-sensitive
        /// comparison, or null.
        /// </summary>
        private Transaction FindActiveTransactionForProduct(string productId)
        {
            Transaction transaction = activeTransactions.FirstOrDefault((Transaction t) => { return t.productId == productId; });
            return transaction;
        }

        /// <summary>
        /// Runs the normal open sequence with the same callback for ready and failed, so the caller
        /// continues either way.
        /// </summary>
        public void RestoreLostTransactionsIfAny(System.Action action)
        {
            BeginIAPs(action, action);
        }

        //onIAPCanceled also triggered for deferred products
        public void BuyIAP(IAPRef iap, System.Action onIAPComplete, System.Action onIAPCanceled, System.Action<int, string> onIAPTransactionFailed)
        {
            // Only one buy sequence runs at a time: a new call terminates the previous one before
            // checking the state.
            if (buyIAPOperationSequence != null)
            {
                buyIAPOperationSequence.Terminate();
            }
            // Throws instead of queuing the purchase, so callers need a successful BeginIAPs
            // first.
            if (iapsState != IAPsState.OPENED)
            {
                throw new Exception("IAPS: Cannot process iaps purchase in illegal IAPs state.");
            }

            string productId = iap.Get_product_id();
            Transaction newActiveTransaction = new Transaction
            {
                productId = productId
            };
            Logger.Info("IAPS: Transaction started: " + productId);

            // Waits 1 s of real time, registers the transaction, requests the purchase, then polls
            // until a handler sets a final state. Because registration happens only after the
            // delay, a callback for this product that arrives earlier finds no transaction.
            buyIAPOperationSequence = new ActionSequence(
                new ActionDelayRealtimeSec(1f),
                new ActionCall(delegate
                {
                    activeTransactions.Add(newActiveTransaction);
                }),
                new ActionCall(delegate
                {
                    // Requested as Consumable with the id lowercased. The outcome arrives later
                    // through OnReceiptReceived, OnPurchaseFailed or OnPurchaseCancelled.
                    Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.RequestPurchase(productId.ToLower(), Zenmetor.Plugins.AInAppPurchase.ItemType.Consumable, null);
                }),
                new ActionTrigger(() => (newActiveTransaction.state == Transaction.State.COMPLETE || newActiveTransaction.state == Transaction.State.FAILED || newActiveTransaction.state == Transaction.State.CANCELED)),
                new ActionCall(delegate
                {
                    // Each branch removes the transaction before calling back. COMPLETE reflects
                    // store completion only, since granting happens in the server validation
                    // reply. A cancel also notifies the tracking service, and a failure passes the
                    // stored error code and message.
                    switch(newActiveTransaction.state)
                    {
                        case Transaction.State.COMPLETE:
                            Logger.Info("IAPS: Successfull transaction: " + productId);
                            activeTransactions.Remove(newActiveTransaction);
                            onIAPComplete.InvokeEvent();
                            break;
                        case Transaction.State.CANCELED:
                            activeTransactions.Remove(newActiveTransaction);
                            Logger.Info("IAPS: Canceled transaction: " + productId);
                            onIAPCanceled.InvokeEvent();
                            Env.playhaven.IAPCanceled();
                            break;
                        case Transaction.State.FAILED:
                            activeTransactions.Remove(newActiveTransaction);
                            Logger.Info("IAPS: Failed transaction: " + productId);
                            onIAPTransactionFailed.InvokeEvent(newActiveTransaction.result_errorCode, newActiveTransaction.result_errorMessage);
                            break;
                    }
                }));
            buyIAPOperationSequence.Start();
        }

        /// <summary>
        /// An id missing from the reference data is logged and reported as an error to tracking,
        /// and no server call is made. A known id is marked in-flight and its receipt ticket is
        /// sent to the game server. The reply confirms the stored store receipt in every case. It
        /// grants and finalizes only when the server sets shouldFinalize or IsBuildGoogle() is
        /// false; otherwise the id stays in-flight and later receipts for it are skipped.
        /// </summary>
        void ValidateOnServerAndGrantIAP(string productId, string transactionId, string receipt, ReceiptReceivedEventArgs androidReceipt)
        {
            IAPRef iap = Env.play.reference.GetAll<IAPRef>().FirstOrDefault((IAPRef i) => { return i.Get_product_id() == productId; });

            if (iap != null)
            {
                productsBeingValidatedOnServer.Add(productId);
                Env.cgs.SendCmd_validateIAP(
                    productId,
                    new Zenmetor.ContractKiller3.Game.Server.Cmd_validateIAP.Request.Parameters()
                    {
                        ticket = receipt,
                        productId = productId,
                    }, (response) =>
                    {
                        ConfirmAndroidReceipt(productId);

                        if (response.shouldFinalize || !AJavaTools.Properties.IsBuildGoogle())
                        {
                            // Finalizing first clears the in-flight mark, so a later receipt for
                            // the same product is validated again.
                            FinalizeServerValidationForProduct(productId);
                            LoggerSingleton<GlobalLogger>.Error("IAPS: Purchase was succesfully validated and granted to player. ProductId = " + productId);
                            decimal price;
                            string currency;
                            // The price is the reference default in USD, not the store price, and
                            // the same value feeds the revenue tracking below.
                            GetPriceAndCurrency(iap, productId, out price, out currency);
                            Env.adx.Purchase(price, currency);

                            Env.nanigans.Purchase(productId, iap.Get_default_price());

                            var iapContext = new Analytics.IAPContext();
                            iapContext.iap = iap;
                            iapContext.origin = Analytics.IAPContext.Origin.STORE;
                            
                            // Both the validation end and the purchase record receive the
                            // reference entry, with the analytics origin set to STORE.
                            Env.play.EndValidationIAP(iap, iapContext);

                            Env.play.AddPurchaisedIAP(iap);

                            CustomerSupport.TrackRevenueInUsd(productId, price);
                        }
                    });

            }
            else
            {
                LoggerSingleton<GlobalLogger>.Error("ERROR: Cannot find IAP in reference for unhandled transaction. ProductId = " + productId);
                Env.playhaven.SendIapTrackingRequest(productId, Zenmetor.PlayHavenInterface.PurchaseResult.Error);
            }
        }

        /// <summary>
        /// Ignores productId and always returns the reference default price cast to decimal with
        /// currency "USD".
        /// </summary>
        public static void GetPriceAndCurrency(IAPRef iap, string productId, out decimal price, out string currency)
        {
        	price = (decimal)iap.Get_default_price();
        	currency = "USD";
        }

        public override void Update()
        {
            base.Update();

            if (srvState == SrvState.Running)
            {
            }
        }

        /// <summary>
        /// Clears in-flight server validations, stops store processing, drops every active
        /// transaction and terminates both sequences. iapsState and validationState are not reset
        /// here.
        /// </summary>
        public void Restart()
        {
            productsBeingValidatedOnServer.Clear();
            Zenmetor.IAP.StopProcessing();
            activeTransactions.Clear();
            EndIAPs();
        }

        /// <summary>
        /// Finalizes the store transaction and clears the in-flight mark, so the next receipt for
        /// this product is sent to the server.
        /// </summary>
        public void FinalizeServerValidationForProduct(string productId)
        {
            Zenmetor.IAP.FinalizeTransaction(productId);
            productsBeingValidatedOnServer.Remove(productId);

        }

        /// <summary>
        /// Created only when a sale is detected; salePrice holds the store price.
        /// </summary>
        public class SaleState
        {
            public float salePrice = 0;
        }

        /// <summary>
        /// Returns null unless validation succeeded and the store price, cast to float, differs
        /// exactly from the reference default. For example, default 4.99 with store 2.99 gives
        /// salePrice 2.99, while store 4.99 gives null. A higher store price also counts as a sale.
        /// </summary>
        public SaleState GetIAPSaleState(IAPRef iap)
        {
            if (validationState != IAPsValiding.SUCCESSED)
            {
                return null;
            }

            Zenmetor.IAP.Product product = Zenmetor.IAP.validatedProducts.FirstOrDefault((p) => (p.productIdentifier == iap.Get_product_id()));
            if (product != null && (float)product.price != iap.Get_default_price())
            {
                SaleState res = new SaleState();
                res.salePrice = (float)product.price;
                return res;
            }

            return null;
        }

    }


    /// <summary>
    /// Two guards coordinate requests: _markedAsReadMailsInQueue counts mark-as-read requests still
    /// waiting for a reply, and _receiveMailInProgress is true while a fetch runs. GetMail is
    /// refused while either is set, so a fetch never overlaps a pending read mark.
    /// </summary>
    public class Mail : Service
    {
        #region Logger
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
                : base()
            {
                SetLoggerName("GlobalLogger.Mail");
            }
        }
        #endregion

        /// <summary>
        /// Used as the count for the single fetch from offset 0, so mail beyond this number is not
        /// returned.
        /// </summary>
        private const int MESSAGES_COUNT = 1000;

        private bool _receiveMailInProgress;
        private long _unreadMailCount;
        
        public event Action OnUnreadMailCountChanged;

        public Mail() : base()
        {

        }

        private int _markedAsReadMailsInQueue = 0;
        /// <summary>
        /// The setter raises OnUnreadMailCountChanged only when the value changes but logs every
        /// assignment. Incoming messages add one, and successful messaging-client read marks
        /// subtract one.
        /// </summary>
        public long UnreadMailCount
        {
            get
            {
                return _unreadMailCount;
            }
            private set
            {
                bool changed = value != _unreadMailCount;
                _unreadMailCount = value;
                if (changed)
                {
                    this.OnUnreadMailCountChanged.InvokeEvent();
                }
                Logger.Info("Unread mail count changed, value = {0}", _unreadMailCount);
            }
        }

        public bool IsReadyToGetMail()
        {
            return _markedAsReadMailsInQueue == 0 && !_receiveMailInProgress;
        }
        /// <summary>
        /// Methods gets messages from telbeto and try to sync local data with server.
        /// </summary>
        /// <param name="onMailReceived">On success callback.</param>
        /// <param name="onMailRecieveFailed">On fail callback.</param>
        public void GetMail(Action<List<zenmetor.Telbeto.MailMessage>> onMailReceived, Action onMailRecieveFailed, bool unreadMessagesOnly = false)
        {
            // When not ready, the method returns silently and neither callback is called.
            if (!IsReadyToGetMail())
            {
                return;
            }

            ReceiveMail(onMailReceived, onMailRecieveFailed, unreadMessagesOnly);
        }

        public void MarkMailAsReadCGS(string id, Action OnComplete)
        {
            MarkMailAsReadCGS(new List<string>() { id }, OnComplete);
        }
        /// <summary>
        /// A null or empty list completes at once with no server call. Otherwise the pending
        /// counter rises and falls again only in the server reply, which blocks GetMail until then.
        /// This path leaves UnreadMailCount unchanged.
        /// </summary>
        public void MarkMailAsReadCGS(List<string> ids, Action OnComplete = null)
        {
            if (ids == null || ids.Count == 0)
            {
                if (OnComplete != null)
                {
                    OnComplete();
                }
                return;
            }
            _markedAsReadMailsInQueue++;
            Env.cgs.SendCmd_markMailMessagesAsRead(new Zenmetor.ContractKiller3.Game.Server.Cmd_markMailMessagesAsRead.Request.Parameters()
            {
                idContainer = new Zenmetor.ContractKiller3.Game.Server.Cmd_markMailMessagesAsRead.MailIdsContainer()
                {
                    ids = ids,
                }
            },
            delegate (Zenmetor.ContractKiller3.Game.Server.Cmd_markMailMessagesAsRead.Response s)
            {
                _markedAsReadMailsInQueue--;
                if (OnComplete != null)
                {
                    OnComplete();
                }
            });
        }

        /// <summary>
        /// The request counts as pending. On success, both the pending counter and UnreadMailCount
        /// drop by one before onComplete runs. On failure only the pending counter drops, and
        /// onComplete is not called.
        /// </summary>
        public void MarkAsReadTelbeTo(string id, Action onComplete = null)
        {
            _markedAsReadMailsInQueue++;
            MarkMailAsRead(id, () =>
            {
                _markedAsReadMailsInQueue--;
                UnreadMailCount--;
                onComplete.InvokeEvent();
            }, () =>
            {
                _markedAsReadMailsInQueue--;
            });
        }

        /// <summary>
        /// Waits for the messaging connection, then deletes. A failure is only logged, onComplete
        /// is not called, and the unread count is not changed.
        /// </summary>
        public void DeleteMailTelbeTo(string id, Action onComplete = null)
        {
            new ActionSequence(
                    new ActionTrigger(() => Env.telbeto.IsConnectionEstablished()),
                    new ActionCall(() => DeleteTelbeToMail(id, 
                        (zenmetor.Telbeto.DeleteMailResponse response) =>
                        {
                            onComplete.InvokeEvent();
                        },
                        () =>
                        {
                            Logger.Error("DeleteMailTelbeTo() failed");
                        })
                    ))
                .Start();
        }

        /// <summary>
        /// Forgets pending read marks so they no longer block GetMail; a receive still in progress
        /// still blocks it.
        /// </summary>
        public void Reset()
        {
            _markedAsReadMailsInQueue = 0;
        }

        /// <summary>
        /// The pending counter is cleared before the base start-up and the message subscription.
        /// </summary>
        public override void StartUp()
        {
            _markedAsReadMailsInQueue = 0;
            base.StartUp();

            SubscribeToMailMessages();
        }

        /// <summary>
        /// Removes the same handler that StartUp added, before the base shutdown.
        /// </summary>
        public override void ShutDown()
        {
            this.Unsubscribe();
            base.ShutDown();
        }

        /// <summary>
        /// Every pushed message raises the unread count by one. "Attack" and "Defense" messages
        /// carry JSON bodies decoded into different types, and both feed a win flag into the PvP
        /// result rules (body.data.Win versus body.hadWin). Messages with any other subject are
        /// only counted.
        /// </summary>
        protected void OnMailMessage(zenmetor.Telbeto.MailMessageNotification mailMessageNotification)
        {
            Logger.Info("New message received");
            
            var message = mailMessageNotification.message;
            if (message.fromPlayerInfo != null)
            {
                Logger.Info(message.fromPlayerInfo.ToString());
            }
            Logger.Info(message.body.ToString());
            this.UnreadMailCount++;
            if (message.subject == "Attack")
            {
                var body = Zenmetor.JSON.JSONCodec.Decode<Zenmetor.ContractKiller3.Game.Server.AttackBody>(message.body);
                Env.play.rules.RegisterPVPResult(body.data.Win);
            }
            else if (message.subject == "Defense")
            {
                var body = Zenmetor.JSON.JSONCodec.Decode<Zenmetor.ContractKiller3.Game.Server.DefenseBody>(message.body);
                Env.play.rules.RegisterPVPResult(body.hadWin);
            }

        }

        /// <summary>
        /// The in-progress flag is set before waiting for the connection, so GetMail stays blocked
        /// during that wait too. Both reply paths clear the flag only after their callback runs, so
        /// a GetMail made from inside the callback is refused. onMailReceived is invoked directly
        /// and must not be null.
        /// </summary>
        private void ReceiveMail(Action<List<zenmetor.Telbeto.MailMessage>> onMailReceived, Action onMailRecieveFailed, bool unreadMessagesOnly)
        {
            
            _receiveMailInProgress = true;
            new ActionSequence(
                    new ActionTrigger(() => Env.telbeto.IsConnectionEstablished()),
                    new ActionCall(() => GetTelbeToMail(
                        (zenmetor.Telbeto.GetMailResponse response) =>
                        {
                            Logger.Info("GetMail() succeeded, messages count = {0}", response.messages.Count);
                            foreach (var m in response.messages)
                            {
                                Logger.Info("    {0} ({1})", m.id, m.isRead ? "read" : "unread");
                            }
                            onMailReceived(response.messages);
                            _receiveMailInProgress = false;
                        },
                        () =>
                        {
                            Logger.Error("GetMail() failed");
                            if (onMailRecieveFailed != null)
                            {
                                onMailRecieveFailed();
                            }
                            _receiveMailInProgress = false;
                        }, unreadMessagesOnly))
                    )
                .Start();
        }

        /// <summary>
        /// Routes the client's reply to onSucceed with the response, or to onFail, using the
        /// timeout configured for the mail operation.
        /// </summary>
        protected virtual void GetTelbeToInboxStatus(Action<zenmetor.Telbeto.GetInboxStatusResponse> onSucceed, Action onFail)
        {
            zenmetor.Telbeto.Telbeto.Instance.GetInboxStatus(
                (msg) =>
                {
                    if (!msg.failed)
                    {
                        onSucceed.InvokeEvent(msg.response);
                    }
                    else
                    {
                        onFail.InvokeEvent();
                    }
                },
                Env.netflow.GetOperationTimeout(OperationCode.TelbeToMail));
        }

        /// <summary>
        /// Requests up to MESSAGES_COUNT messages from offset 0, optionally unread only, with the
        /// mail operation timeout.
        /// </summary>
        protected virtual void GetTelbeToMail(Action<zenmetor.Telbeto.GetMailResponse> onSucceed, Action onFail, bool unreadMessagesOnly)
        {
            zenmetor.Telbeto.Telbeto.Instance.GetMail(
                0, MESSAGES_COUNT, unreadMessagesOnly,
                (msg) =>
                {
                    if (!msg.failed)
                    {
                        onSucceed.InvokeEvent(msg.response);
                    }
                    else
                    {
                        onFail.InvokeEvent();
                    }
                },
                Env.netflow.GetOperationTimeout(OperationCode.TelbeToMail));
        }
        
        /// <summary>
        /// These client calls are virtual, so a subclass can override them with other transports.
        /// </summary>
        protected virtual void SubscribeToMailMessages()
        {
            zenmetor.Telbeto.Telbeto.Instance.AddMailMessageCallback(this.OnMailMessage);
        }

        protected virtual void Unsubscribe()
        {
            zenmetor.Telbeto.Telbeto.Instance.RemoveMailMessageCallback(this.OnMailMessage);
        }

        /// <summary>
        /// Unlike the fetch calls, delete and mark-read pass no timeout to the client.
        /// </summary>
        protected virtual void DeleteTelbeToMail(string id, Action<zenmetor.Telbeto.DeleteMailResponse> onSucceed, Action onFail)
        {
            zenmetor.Telbeto.Telbeto.Instance.DeleteMail(id,
                (msg) =>
                {
                    if (!msg.failed)
                    {
                        onSucceed.InvokeEvent(msg.response);
                    }
                    else
                    {
                        onFail.InvokeEvent();
                    }
                });
        }

        protected virtual void MarkTelbeToMailAsRead(string id, Action<zenmetor.Telbeto.MarkMailAsReadResponse> onSucceed, Action onFail)
        {
            zenmetor.Telbeto.Telbeto.Instance.MarkMailAsRead(id,
                (msg) =>
                {
                    if (!msg.failed)
                    {
                        onSucceed.InvokeEvent(msg.response);
                    }
                    else
                    {
                        onFail.InvokeEvent();
                    }
                });
        }

        /// <summary>
        /// Waits for the connection before sending. On failure, onFail runs before the error is
        /// logged.
        /// </summary>
        private void MarkMailAsRead(string id, Action onComplete, Action onFail)
        {
            new ActionSequence(
                    new ActionTrigger(() => Env.telbeto.IsConnectionEstablished()),
                    new ActionCall(() => MarkTelbeToMailAsRead(id,
                        (zenmetor.Telbeto.MarkMailAsReadResponse response) =>
                        {
                            onComplete.InvokeEvent();
                        },
                        () =>
                        {
                            onFail.InvokeEvent();
                            Logger.Error("MarkMailAsRead() failed");
                        }))
                    )
                .Start();
        }
    }
}
