/*
 * Connects a game component to native login, analytics, in-app purchase, migration, support and
 * rating bindings, and turns their callbacks into engine events and awaitable tasks. Native code
 * calls static methods with only a numeric instance id, and the static instances map turns that id
 * back into the component that registered it in OnCreate. OnStart checks availability, subscribes
 * to world and native auth events, starts ListenToCrm without awaiting it, then runs Setup; OnStop
 * undoes those subscriptions. Purchases flow from the store component through product
 * initialization, which fills skProducts, to BuyProduct, which tags each request with an id and
 * waits for the matching callback. Login goes through loginTask and either refreshes the token or
 * logs in afresh, depending on LastResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Ixtarex.Engine;
using Ixtarex.Templates;
using Ixtarex.Util;

using Newtonsoft.Json.Linq;

using MonoTouch;

namespace Ixtarex.NicePlaySDK
{
    [Component("NicePlay", false)]
    public class NicePlayComponent : Component
    {
        /// <summary>
        /// Immutable outcome of a login or token refresh, shared by both paths. The implicit bool
        /// conversion makes a result usable directly in a condition, as Login does with `if
        /// (result)`.
        /// </summary>
        public struct LoginResult
        {
            /// <summary>
            /// Being default(LoginResult), Failure has IsSuccess false and a null UID, token, error
            /// code and error text.
            /// </summary>
            public static LoginResult Failure = default(LoginResult);

            public LoginResult(bool isSuccess, string gameUID = null, string token = null, string errorText = null, int? errorCode = null)
            {
                IsSuccess = isSuccess;
                GameUID = gameUID;
                Token = token;
                ErrorCode = errorCode;
                ErrorText = errorText;
            }

            /// <summary>
            /// Success needs Status to read exactly "1". A null object, a missing Status (read as
            /// "") or any other value gives Failure, which carries no error code or text. For
            /// example, {"Status":"1","NPGameUID":"abc"} gives a success with GameUID "abc" and a
            /// null Token.
            /// </summary>
            internal static LoginResult FromJObject(JObject result)
            {
                if (result != null && result.SafeGetString("Status", "") == "1")
                {
                    return new LoginResult(true, gameUID: result.SafeGetString("NPGameUID", null), token: result.SafeGetString("Token", null));
                }
                else
                {
                    return Failure;
                }
            }

            public static implicit operator bool (LoginResult result)
            {
                return result.IsSuccess;
            }

            public bool IsSuccess { get; }
            public string GameUID { get; }
            public string Token { get; }
            public int? ErrorCode { get; }
            public string ErrorText { get; }
        }

        private SharedTask<LoginResult> loginTask = new SharedTask<LoginResult>();
        
        /// <summary>
        /// LogMissionStatus sends these enums cast to int, so the member order fixes the numbers
        /// sent: Beginner is 0 and General is 1, Accepted is 0 and Completed is 1. Reordering the
        /// members changes what is reported.
        /// </summary>
        public enum MissionType
        {
            Beginner,
            General
        }
        public enum MissionStatus
        {
            Accepted,
            Completed
        }

        public delegate void LoginResultDelegate(NicePlayComponent sender, LoginResult result);
        private delegate void RefreshTokenResultDelegate(LoginResult result);


        /// <summary>
        /// Key looked up in a purchase's currency diff to decide whether OnPurchaseCompleted
        /// reports a currency gain.
        /// </summary>
        public string HCType { get; set; } = "HardCurrency";
        /// <summary>
        /// Passed to the native game-start, IAP, support and rating calls. LogEventGameStart falls
        /// back to it when given no server id.
        /// </summary>
        public string ServerID { get; set; } = "";

        [Ixtarex.Templates.TemplateIgnore]
        public Dictionary<string, string> IAPParams { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// Lets LogEventGameLogin send its event at most once per component. Login's success path
        /// calls the native login event directly and does not check this flag.
        /// </summary>
        private bool loginEventSent = false;

        /// <summary>
        /// Static callbacks from native code carry only an instance id, and this map is how they
        /// find the component. Dictionary.Add throws if the same id is registered twice, and ids
        /// removed in OnDestroy are silently ignored by every handler below.
        /// </summary>
        private static Dictionary<long, NicePlayComponent> instances = new Dictionary<long, NicePlayComponent>();

        /// <summary>
        /// Starts as default, so IsLoggedIn is false and CurrentUID is null until a login succeeds.
        /// A failed refresh never overwrites it.
        /// </summary>
        private LoginResult LastResult;

        /// <summary>
        /// Product id to native pointer, rebuilt by ReadSKProducts when product initialization
        /// completes. BuyProduct can only buy ids found here.
        /// </summary>
        private Dictionary<string, IntPtr> skProducts = new Dictionary<string, IntPtr>();
        /// <summary>
        /// Incremented by each store refresh and each purchase, so a buy callback can be matched to
        /// the one BuyProduct call waiting for it.
        /// </summary>
        private long currentRequestId = 0;

        protected override void OnCreate()
        {
            instances.Add(this.InstanceID, this);
        }
        protected override void OnDestroy()
        {
            instances.Remove(this.InstanceID);
        }

        /// <summary>
        /// The order is significant. With APIRequired set, a missing API throws; without it, the
        /// method returns quietly and attaches nothing, which matches the early return in OnStop.
        /// Setup runs last, after the native auth handlers are in place.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            if(APIRequired && ! IsAvailable)
            {
                throw new InvalidOperationException("Cannot start NicePlayComponent without NicePlay API binaries.");
            }

            if (! IsAvailable) return;

            // ListenToCrm is not awaited, so OnStart carries on while the store component is
            // fetched, and the level token ends that wait.
            ListenToCrm(World.LevelCancellationToken).FireAndForgetTask();

            World.AppResumed += World_AppResumed;

            World.AppMinimized += World_AppMinimized;

            World.AppFocusGained += World_AppFocusGained;

            World.AppFocusLost += World_AppFocusLost;

            // These native events are static. Every started component receives every call and
            // keeps it only when the id matches its own.
            NativeAuthModel.Instance.LoginSuccess += OnLoginSuccessHandler;

            NativeAuthModel.Instance.LoginError += OnLoginErrorHandler;

            NativeAuthModel.Instance.RefreshTokenSuccess += OnRefreshTokenSuccessHandler;

            NativeAuthModel.Instance.RefreshTokenError += OnRefreshTokenErrorHandler;

            NativeMigrate.MigrateCallback += OnMigrate;

            Setup();
        }

        /// <summary>
        /// Runs once: IsInit is set only at the end, so a missing AppID, ApiKey or AppleID throws
        /// InvalidOperationException and a later call tries again. Credentials reach
        /// NativeAuthModel before the game-start event, which is sent with the ServerID property
        /// because no argument is given.
        /// </summary>
        private void Setup()
        {
            if (IsInit) return;

            if (!IsAvailable) return;

            if (string.IsNullOrEmpty(this.AppID))
                throw new InvalidOperationException("9sPlay AppID must be set.");

            if (string.IsNullOrEmpty(this.ApiKey))
                throw new InvalidOperationException("9sPlay ApiKey must be set.");

            if (string.IsNullOrEmpty(this.AppleID))
                throw new InvalidOperationException("9sPlay AppleID must be set.");

            Log.Info($"NicePlayComponent Setting auth model : {AppID} {AppleID}");

            NativeAuthModel.Instance.Set(this.AppID, this.ApiKey, this.AppleID);

            // Notify server that the game has been launched.
            this.LogEventGameStart();

            IsInit = true;
        }

        private void World_AppMinimized()
        {
            if (IsAvailable)
            {
                NativeEvent.eventGamePause();
            }
        }

        /// <summary>
        /// The CPI update needs a logged-in user, so it runs only when LastResult is a success; the
        /// resume event is sent either way.
        /// </summary>
        private void World_AppResumed()
        {
            if (IsAvailable)
            {
                if (IsLoggedIn)
                {
                    NativeCPI.update();
                }

                NativeEvent.eventGameResume();
            }
        }

        private void World_AppFocusLost()
        {
        }

        private void World_AppFocusGained()
        {
        }

        /// <summary>
        /// A currency gain is reported only when the purchase diff has an HCType entry, PackId is
        /// non-empty, and a store item with Id equal to FullPackId exists. The item's price and
        /// currency come from its current pricing, and the amount comes from the diff.
        /// </summary>
        public void OnPurchaseCompleted(object sender, IapStoreComponent.PurchaseCompletedArgs e)
        {
            var iap = (IapStoreComponent)sender;

            if (e.Diff.TryGetValue(HCType, out int diff))
            {
                if (!string.IsNullOrEmpty(e.PackId))
                {
                    var item = iap.Data.Items.FirstOrDefault(x => x.Id == e.FullPackId);

                    if (item != null)
                    {
                        NativeEvent.eventGetStoreCoin(item.Pricing.CurrencyCode, item.Pricing.Current.Price, 5, diff);
                    }
                }
            }
        }

        /// <summary>
        /// Removing a handler that was never added does nothing in C#, so unsubscribing everything
        /// here is harmless even if ListenToCrm never reached its subscriptions.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();

            if (! IsAvailable) return;

            // The store component is looked up synchronously here, while ListenToCrm obtained it
            // asynchronously.
            var iap = World.CRM?.GetUserComponent<IapStoreComponent>();

            if (iap != null)
            {
                iap.StoreRefreshed -= Store_StoreRefreshed;
                iap.PurchaseCompleted -= OnPurchaseCompleted;
            }

            NativeAuthModel.Instance.LoginSuccess -= OnLoginSuccessHandler;
            NativeAuthModel.Instance.LoginError -= OnLoginErrorHandler;
            NativeAuthModel.Instance.RefreshTokenSuccess -= OnRefreshTokenSuccessHandler;
            NativeAuthModel.Instance.RefreshTokenError -= OnRefreshTokenErrorHandler;
            NativeMigrate.MigrateCallback -= OnMigrate;
            World.AppResumed -= World_AppResumed;
            World.AppMinimized -= World_AppMinimized;
            World.AppFocusGained -= World_AppFocusGained;
            World.AppFocusLost -= World_AppFocusLost;
        }

        public event EventHandler<NativeMigrate.MigrateResult> MigrateCallback;
        /// <summary>
        /// NativeMigrate.MigrateCallback is static, so every started component re-raises each
        /// migrate result through its own MigrateCallback event.
        /// </summary>
        public void OnMigrate(NativeMigrate.MigrateResult result)
        {
            MigrateCallback?.Invoke(this, result);
        }

        public void Migrate(string playerName, int playerLevel)
        {
            Log.Info($"Migrate with playerName={playerName} and playerLevel={playerLevel}");

            if (IsAvailable)
            {
                NativeMigrate.migrate(playerName, playerLevel);
            }
        }

        /// <summary>
        /// The log line is always written; the native call is made only when the API is available.
        /// </summary>
        public void LogEvent(string eventName)
        {
            Log.Info($"NicePlayComponent > {eventName}");

            if (IsAvailable)
            {
                NativeEvent.eventWith(eventName);
            }
        }

        public void LogEvent(string eventName, Dictionary<string, object> data)
        {
            Log.Info($"NicePlayComponent > {eventName} (with data).");

            if (IsAvailable)
            {
                IntPtr dataPtr = IntPtr.Zero;

                NativeEvent.eventWith(eventName, dataPtr);
            }
        }

        public void LogEvent(string eventName, double value, Dictionary<string, object> data)
        {
            Log.Debug($"NicePlayComponent > {eventName} = {value} (with data).");

            if (IsAvailable)
            {
                IntPtr dataPtr = IntPtr.Zero;

                NativeEvent.eventWith(eventName, value, dataPtr);
            }
        }

        /// <summary>
        /// A null or empty argument falls back to the ServerID property. Setup calls this with no
        /// argument, so the configured ServerID is sent.
        /// </summary>
        public void LogEventGameStart(string serverID = "")
        {
            Log.Info($"NicePlayComponent > Game Start. (serverId = {serverID})");

            if (!IsAvailable)
            {
                return;
            }

            NativeEvent.eventGameStart(string.IsNullOrEmpty(serverID) ? this.ServerID : serverID);
        }

        public void LogEventGameLogin()
        {
            Log.Info($"NicePlayComponent > Game Login.");

            // Once loginEventSent is true, later calls return early, before anything is sent.
            if (!IsAvailable || loginEventSent)
            {
                return;
            }

            loginEventSent = true;

            NativeEvent.eventGameLogin();
        }

        public void LogMissionStatus(MissionType type, MissionStatus status, string missionID)
        {
            NativeEvent.eventMission((int)type, (int)status, missionID);
        }

        public void LogLevelUp(int amount = 1)
        {
            NativeEvent.eventLevelUp(amount);
        }

        public void LogExpUp(int amount)
        {
            NativeEvent.eventExpUp(amount);
        }

        /// <summary>
        /// Returns null when World.CRM is absent. After the await, a cancelled token throws
        /// OperationCanceledException even if the component was obtained.
        /// </summary>
        private async Task<IapStoreComponent> GetIAPStore(CancellationToken ct)
        {
            var CRM = World.CRM;
            if (CRM == null) return null;

            var iap = await CRM.GetUserComponentAsync<IapStoreComponent>(ct);

            ct.ThrowIfCancellationRequested();

            return iap;
        }
        /// <summary>
        /// The order matters. PurchaseCompleted is hooked first, then native IAP is initialized
        /// with the store's native pointer, then StoreRefreshed is hooked. If the store already has
        /// data, products are requested at once instead of waiting for the next refresh.
        /// </summary>
        private async Task ListenToCrm(CancellationToken ct)
        {
            if (World.CRM == null || !IsAvailable) return;

            var iap = await GetIAPStore(ct);

            if (iap != null)
            {
                iap.PurchaseCompleted += OnPurchaseCompleted;

                // Pass iap native pointer
                NativeIAP.initialize(this.InstanceID, ServerID, "{}", iap.NativeStorePtr);
                iap.StoreRefreshed += Store_StoreRefreshed;

                if (iap.Data != null)
                {
                    ProcessNewStoreData(iap.Data);
                }
            }
        }

        /// <summary>
        /// Each refresh requests products again, and the completion rebuilds skProducts from
        /// scratch.
        /// </summary>
        private void Store_StoreRefreshed(object sender, IapStoreComponent.StoreRefreshedArgs e)
        {
            ProcessNewStoreData(e.Data);
        }

        /// <summary>
        /// Carries buy results from the static native callbacks to the BuyProduct calls waiting on
        /// them. Each waiting call attaches its own handler and filters messages by "reqID".
        /// </summary>
        private event EventHandler<Dictionary<string, object>> IAPRequestCompleted;
        private void InvokeIAPRequestCompleted(Dictionary<string, object> dict)
        {
            IAPRequestCompleted?.Invoke(this, dict);
        }

        /// <summary>
        /// The map is cleared before parsing, so ids missing from the latest response stop being
        /// buyable. If parsing throws, the map is left empty rather than holding old entries. Each
        /// property value is converted to an IntPtr with Newtonsoft's ToObject.
        /// </summary>
        private void ReadSKProducts(string productsJson)
        {
            Log.Warning($"Reading JSON : {productsJson}");

            skProducts.Clear();

            foreach (var kvp in Json.LoadObject(productsJson))
            {
                skProducts[kvp.Key] = kvp.Value.ToObject<IntPtr>();
            }
        }

        /// <summary>
        /// Native code calls this static callback, so the component is recovered from iid; an
        /// unknown id is only logged.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeIAP.initializeWith_CompletionCallback))]
        private static void OnIAPInitializationCompleted(long iid, string productsJson)
        {
            Ixtarex.Log.Warning($"Attempt Notify OnIAPInitializationCompleted with iid={iid}, productsJson={productsJson}");

            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.Log.Warning($"OnIAPInitializationCompleted");
                instance.ReadSKProducts(productsJson);
            }
            else
            {
                Ixtarex.Log.Warning($"OnIAPInitializationCompleted - Could not find instance {iid} among {string.Join(",", instances.Keys.Select(x => x.ToString()))}");
            }
        }

        /// <summary>
        /// Only logs; skProducts keeps whatever the last successful initialization put there.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeIAP.initializeWith_FailureCallback))]
        private static void OnIAPInitializationFailed(long iid, long error, string msg)
        {
            Ixtarex.Log.Warning($"Attempt Notify OnIAPInitializationFailed with iid={iid}, error={error}, msg={msg}");

            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.Log.Warning($"OnIAPInitializationFailed");
            }
            else
            {
                Ixtarex.Log.Warning($"OnIAPInitializationFailed - Could not find instance {iid} among {string.Join(",", instances.Keys.Select(x => x.ToString()))}");
            }
        }

        /// <summary>
        /// Builds a JSON array of quoted content ids: items with content ids A and B give
        /// ["A","B"], and no items give []. The request is sent with CurrentUID, which is null
        /// before a successful login.
        /// </summary>
        private void ProcessNewStoreData(IapStoreComponent.StoreData data)
        {
            var contentIds = data.Items.Select(x => $"\"{x.Pricing.Current.ContentId}\"");
            string items = $"[{string.Join(",", contentIds)}]";

            var reqId = ++currentRequestId;

            Log.Warning($"Content Ids : {items}");
            Log.Warning($"UID : {CurrentUID}");
            Log.Warning($"Request Id : {reqId}");

            NativeIAP.initializeWith(InstanceID, CurrentUID, items, OnIAPInitializationCompletedDelegate, OnIAPInitializationFailedDelegate);
        }


        /// <summary>
        /// Packs the outcome into a dictionary with no "error" key. BuyProduct relies on that
        /// missing key to read "state" as a TransactionState. Ids with no registered component are
        /// dropped without logging.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeIAP.buyProduct_CompletionCallback))]
        private static void OnIAPBuyProductCompleted(long iid, long reqId, NativeIAP.TransactionState state, string tradeId, string createOnOrderInfo)
        {
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.Log.Warning($"OnIAPBuyProductCompleted with iid={iid}, reqId={reqId}, state={state}, tradeId={tradeId}, createOnOrderInfo={createOnOrderInfo}");

                var args = new Dictionary<string, object>();

                instance.Log.Warning($"OnIAPBuyProductCompleted => Current state is {state}");

                args["reqID"] = reqId;
                args["state"] = state;
                args["tradeId"] = tradeId;
                args["createOnOrderInfo"] = createOnOrderInfo;

                instance.InvokeIAPRequestCompleted(args);
            }
        }

        /// <summary>
        /// The error is narrowed from long to int here because BuyProduct unboxes it as int; boxing
        /// it as long would make that cast throw.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeIAP.buyProduct_FailureCallback))]
        private static void OnIAPBuyProductFailed(long iid, long reqId, long error, string msg)
        {
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.Log.Warning($"OnIAPBuyProductFailed with iid={iid}, reqId={reqId}, error={error}, msg={msg}");

                var args = new Dictionary<string, object>();

                args["reqID"] = reqId;
                args["error"] = (int)error;
                args["msg"] = msg;

                instance.InvokeIAPRequestCompleted(args);
            }
        }

        /// <summary>
        /// BuyProduct throws this when the product id is not in skProducts, for example before
        /// product initialization has completed.
        /// </summary>
        public class IAPItemNotAvailable : Exception
        {
            public IAPItemNotAvailable(string message) : base(message) { }
        }

        /// <summary>
        /// Raised for the failure callback, with its code, and for the Failed state, with code -1.
        /// </summary>
        public class IAPPurchaseException : Exception
        {
            public int ErrorCode { get; }
            public IAPPurchaseException(int errorCode, string message) : base(message) {
                ErrorCode = errorCode;
            }
        }

        public class IAPCanceledException : Exception
        {
            public IAPCanceledException(string msg, Exception exc = null) : base(msg, exc) { }
        }

        public class IAPNoBindingException : Exception
        {
            public IAPNoBindingException(string msg, Exception exc = null) : base(msg, exc) { }
        }

        /// <summary>
        /// Requires products to have been initialized. The parameters become a flat JSON object of
        /// strings: {"a":"1","b":"2"} for two entries and {} for none. A null parameters dictionary
        /// throws from Select. The task completes on ReceiptVerified and faults with a specific
        /// exception for cancel, failure, no binding or an error callback.
        /// </summary>
        public async Task BuyProduct(string productID, Dictionary<string, string> parameters, CancellationToken ct)
        {
            try
            {
                this.Log.Warning($"Start BuyProduct");

                string internalProductID = productID;

                this.Log.Warning($"Attempting to buy products among [{string.Join(",", skProducts.Keys)}]");
                
                if(skProducts.TryGetValue(internalProductID, out IntPtr productPtr))
                {
                    // This counter is shared with ProcessNewStoreData, so purchase ids are not
                    // consecutive when refreshes happen in between.
                    var reqId = ++currentRequestId;

                    var body = string.Format("{{{0}}}", string.Join(",", parameters.Select(kvp => $"\"{kvp.Key}\":\"{kvp.Value}\"")));
                    
                    var tcs = new TaskCompletionSource<bool>();

                    // Messages with another reqID are ignored, so overlapping purchases each
                    // finish only from their own callback. The cast to long works because both buy
                    // callbacks box reqId as long. States other than the four handled ones are
                    // only logged, and the wait goes on.
                    EventHandler<Dictionary<string, object>> callback = (sender, args) =>
                    {
                        if(args.TryGetValue("reqID", out object reqIdObj))
                        {
                            if((long)reqIdObj == reqId)
                            {
                                if(args.ContainsKey("error"))
                                {
                                    // Error was thrown!
                                    var errorCode = (int)args["error"];
                                    var errorMsg = (string)args["msg"];

                                    Log.Error($"The IAP transaction failed with error code {errorCode} and message \"{errorMsg}\"");
                                    tcs.TrySetException(new IAPPurchaseException(errorCode, errorMsg));
                                }
                                else
                                {
                                    // We got a response.

                                    var state = (NativeIAP.TransactionState)args["state"];

                                    Log.Warning($"Current state is {state}");

                                    if (state == NativeIAP.TransactionState.ReceiptVerified)
                                    {
                                        Log.Error($"The IAP transaction was a success !");
                                        tcs.SetResult(true);
                                    }
                                    else if (state == NativeIAP.TransactionState.UserCancel)
                                    {
                                        Log.Error($"The IAP transaction was canceled by the user.");
                                        tcs.TrySetException(new IAPCanceledException("The IAP transaction was canceled by the user."));
                                    }
                                    else if (state == NativeIAP.TransactionState.Failed)
                                    {
                                        Log.Error($"A unknown error occurred while purchasing the item");
                                        tcs.TrySetException(new IAPPurchaseException(-1, $"A unknown error occurred while purchasing the item"));
                                    }
                                    else if (state == NativeIAP.TransactionState.NoBinding)
                                    {
                                        Log.Error($"You are currently logged as guest. Please connect to GC.");
                                        tcs.TrySetException(new IAPNoBindingException("You are currently logged as guest. Please connect to GC."));
                                    }
                                }
                            }
                            else
                            {
                                Log.Warning($"{reqIdObj} doesn't match reqId {reqId}");
                            }
                        }
                        else
                        {
                            Log.Warning($"No {reqIdObj} found in current message");
                        }
                    };

                    this.Log.Warning($"Adding IAPRequestCompleted listener");

                    // The handler is attached before the native call, so a callback that arrives
                    // during buyProduct is not missed.
                    this.IAPRequestCompleted += callback;

                    try
                    {
                        NativeIAP.buyProduct(this.InstanceID, reqId, productPtr, ServerID, body, OnIAPBuyProductCompletedDelegate, OnIAPBuyProductFailedDelegate);

                        await tcs.Task.WithCancellation(true, ct);
                    }
                    finally
                    {
                        this.Log.Warning($"Removing IAPRequestCompleted listener");

                        // NOTE : Use finally block because the OperationCancelledException from WithCancellation is not awaited.
                        this.IAPRequestCompleted -= callback;
                    }
                }
                else
                {
                    throw new IAPItemNotAvailable($"Item {productID} is not available at the moment.");
                }
            }
            finally
            {
                this.Log.Warning($"End BuyProduct");
            }
        }

        /// <summary>
        /// False whenever there is no World. Most native calls in this class check it first.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return World != null && World.Is9sPlay();
            }
        }

        /// <summary>
        /// The result comes back through the static HandleOnSupportMenuResult by instance id and is
        /// only logged.
        /// </summary>
        public void ShowSupportMenu(bool directRender = false)
        {
            if (IsAvailable)
            {
                NativeRatings.showSupportMenu(this.InstanceID, "0", ServerID, "client", directRender, OnSupportMenuResultDelegate);
            }
        }

        protected void OnSupportMenuResult(string result)
        {
            Log.Debug($"NicePlayComponent : support dialog result : {result}");
        }

        [MonoPInvokeCallback(typeof(NativeRatings.showSupportMenu_CompletionCallback))]
        private static void HandleOnSupportMenuResult(long iid, string result)
        {
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.OnSupportMenuResult(result);
            }
        }

        public void ShowRatingPrompt(bool landscape = true)
        {
            if (IsAvailable)
            {
                NativeRatings.showRatingPrompt(this.InstanceID, ServerID, "client", landscape, OnRatingPromptResultDelegate);
            }
        }

        protected void OnShowRatingPromptResult(string jsonResult)
        {
            Log.Debug($"NicePlayComponent : rate dialog result : {jsonResult}");
        }

        [MonoPInvokeCallback(typeof(NativeRatings.showRatingPrompt_CompletionCallback))]
        private static void HandleOnRatingPromptResult(long iid, string result)
        {
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.OnShowRatingPromptResult(result);
            }
        }

        /// <summary>
        /// Uses the component's own cancellation token.
        /// </summary>
        public async Task<LoginResult> Login()
        {
            return await Login(CancellationToken);
        }
        /// <summary>
        /// Already logged in means refresh: a failed refresh leaves LastResult unchanged, so the
        /// earlier success is returned and the login event is sent again. For example, after
        /// logging in with UID X, a failed refresh still returns success with UID X. When the API
        /// is unavailable, Failure is returned and LastResult is untouched.
        /// </summary>
        public async Task<LoginResult> Login(CancellationToken ct)
        {
            return await loginTask.RunTask(async () =>
            {
                if (!IsAvailable)
                {
                    return LoginResult.Failure;
                }

                Log.Info("NicePlay > Login request sent...");

                if (IsLoggedIn)
                {
                    Log.Info("Already logged in, attempt to refresh token");

                    var result = await RefreshTokenPrivate(ct);

                    if (result) LastResult = result;
                }
                else
                {
                    Log.Info("Attempt login");

                    LastResult = await LoginPrivate(ct);
                }

                Log.Info($"NicePlay > Login request done. (status : {(LastResult.IsSuccess ? "Success" : "Failed")})");

                if (LastResult.IsSuccess)
                {
                    NativeEvent.eventGameLogin();
                    Log.Info($"Login request successful with UID={LastResult.GameUID}");
                }
                else
                {
                    Log.Error("Login request failed");
                }

                return LastResult;
            });
        }
        /// <summary>
        /// Waits for the next LoginComplete after starting a native login, for at most 360 seconds.
        /// The wait is linked to the caller's token and to the component's token. Only the timeout
        /// is turned into Failure; the other cancellations still throw OperationCanceledException.
        /// The handler is always removed.
        /// </summary>
        private async Task<LoginResult> LoginPrivate(CancellationToken ct)
        {
            var completionSource = new TaskCompletionSource<LoginResult>();

            LoginResultDelegate handler = (sender, args) =>
            {
                completionSource.SetResult(args);
            };

            this.LoginComplete += handler;

            try
            {
                NativeAuthModel.Instance.Login(InstanceID);

                using (var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(360)))
                using (var cancelSource = CancellationTokenSource.CreateLinkedTokenSource(ct, CancellationToken, timeoutSource.Token))
                {
                    try
                    {
                        return await completionSource.Task.WithCancellation(true, cancelSource.Token);
                    }
                    catch (OperationCanceledException) when (timeoutSource.Token.IsCancellationRequested)
                    {
                        this.Log.Info("NicePlay > Login timeout.");

                        return LoginResult.Failure;
                    }
                }
            }
            finally
            {
                this.LoginComplete -= handler;
            }
        }

        /// <summary>
        /// Same pattern as LoginPrivate, but it starts a native token refresh and waits on the
        /// private RefreshTokenComplete event.
        /// </summary>
        private async Task<LoginResult> RefreshTokenPrivate(CancellationToken ct)
        {
            var completionSource = new TaskCompletionSource<LoginResult>();

            RefreshTokenResultDelegate handler = args =>
            {
                completionSource.SetResult(args);
            };

            this.RefreshTokenComplete += handler;

            try
            {
                NativeAuthModel.Instance.RefreshToken(InstanceID);

                using (var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(360)))
                using (var cancelSource = CancellationTokenSource.CreateLinkedTokenSource(ct, CancellationToken, timeoutSource.Token))
                {
                    try
                    {
                        return await completionSource.Task.WithCancellation(true, cancelSource.Token);
                    }
                    catch (OperationCanceledException) when (timeoutSource.Token.IsCancellationRequested)
                    {
                        this.Log.Info("NicePlay > Login timeout.");

                        return LoginResult.Failure;
                    }
                }
            }
            finally
            {
                this.RefreshTokenComplete -= handler;
            }
        }

        /// <summary>
        /// Derived only from the last stored result; there is no separate logged-in flag.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return LastResult.IsSuccess; }
        }
        public string CurrentUID
        {
            get { return LastResult.GameUID; }
        }
        public event LoginResultDelegate LoginComplete;
        private event RefreshTokenResultDelegate RefreshTokenComplete;
        /// <summary>
        /// GetHashCode widened to long. It is the key in instances and the id passed to every
        /// native call, so callbacks can find this component again.
        /// </summary>
        protected long InstanceID
        {
            get { return GetHashCode(); }
        }

        /// <summary>
        /// AppID, ApiKey and AppleID must be set before OnStart, or Setup throws.
        /// </summary>
        public string AppID { get; set; }
        public string ApiKey { get; set; }
        public string AppleID { get; set; }
        /// <summary>
        /// When true, OnStart throws if the API is unavailable instead of quietly skipping setup.
        /// </summary>
        public bool APIRequired { get; set; }

        public bool IsInit { get; private set; }
        // These functions are to be called when NativeAuthModel gets a success or an error, passing the callback along
        private static void OnLoginSuccessHandler(long iid, string json)
        {
            // The JSON string is parsed before it is dispatched, and ids with no registered
            // component are dropped.
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.OnLoginSuccess(Json.LoadObject(json));
            }
        }
        /// <summary>
        /// This is the callback for the event object LoginSuccess in NativeAuthModel.
        /// This is passed after login is called, and after any token refreshes.
        /// This is how you get the GUID and Token.
        /// </summary>
        /// <param name="result">The json with the data sent by NicePlay</param>
        protected virtual void OnLoginSuccess(JObject result)
        {
            Log.Info("NicePlay > OnLoginSuccess");

            // The payload goes through FromJObject, so a native success without Status "1" reaches
            // a waiting LoginPrivate as Failure.
            LoginComplete?.Invoke(this, LoginResult.FromJObject(result));

            // NOTE : The other functions are executed on a separate thread.
            // NativeNotification will invoke the game's functions, so we need to send
            // them to the game's thread to avoid threading problems.
            GameApplication.Instance.Context.Post(_ =>
            {
                // Checked inside the posted callback, so repeated logins initialize notifications
                // only once.
                if (!NativeNotification.Instance.IsInit)
                {
                    NativeNotification.Instance.Init();
                }
            }, null);
        }


        private static void OnLoginErrorHandler(long iid, int code, string description)
        {
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.OnLoginError(code, description);
            }
        }

        /// <summary>
        /// This is the callback for the event object LoginErrir in NativeAuthModel.
        /// This is passed after login is called.
        /// </summary>
        /// <param name="code">Integer error code</param>
        /// <param name="description">Error text</param>
        protected virtual void OnLoginError(int code, string description)
        {
            Log.Info("NicePlay > OnLoginError");

            // Unlike a parse failure, this result carries the native error code and text.
            LoginComplete?.Invoke(this, new LoginResult(false, errorCode:code, errorText:description));
        }

        /// <summary>
        /// This is the callback for the event object RefreshTokenSuccess in NativeAuthModel.
        /// This is passed after RefreshToken is called.
        /// </summary>
        /// <param name="json">The json with the data sent by NicePlay</param>
        private static void OnRefreshTokenSuccessHandler(long iid, string json)
        {
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.OnRefreshTokenSuccess(Json.LoadObject(json));
            }
        }

        protected virtual void OnRefreshTokenSuccess(JObject result)
        {
            Log.Info("NicePlay > OnRefreshTokenSuccess");

            // Completes a pending RefreshTokenPrivate; with no pending refresh the event has no
            // handler and the result is dropped.
            RefreshTokenComplete?.Invoke(LoginResult.FromJObject(result));
        }
        private static void OnRefreshTokenErrorHandler(long iid, int code, string description)
        {
            if (instances.TryGetValue(iid, out NicePlayComponent instance))
            {
                instance.OnRefreshTokenError(code, description);
            }
        }
        /// <summary>
        /// This is the callback for the event object RefreshTokenError in NativeAuthModel.
        /// This is passed after RefreshToken is called.
        /// </summary>
        /// <param name="code">Integer error code</param>
        /// <param name="description">Error text</param>
        protected virtual void OnRefreshTokenError(int code, string description)
        {
            Log.Info("NicePlay > OnRefreshTokenError");

            // Like OnLoginError, the failure keeps the native code and text.
            RefreshTokenComplete?.Invoke(new LoginResult(false, errorCode: code, errorText: description));
        }

        /// <summary>
        /// The callback delegates live in static fields so they stay referenced for the whole app
        /// lifetime and are not garbage-collected while native code may still call them.
        /// </summary>
        private static NativeIAP.initializeWith_CompletionCallback OnIAPInitializationCompletedDelegate = OnIAPInitializationCompleted;
        private static NativeIAP.initializeWith_FailureCallback OnIAPInitializationFailedDelegate = OnIAPInitializationFailed;
        private static NativeIAP.buyProduct_CompletionCallback OnIAPBuyProductCompletedDelegate = OnIAPBuyProductCompleted;
        private static NativeIAP.buyProduct_FailureCallback OnIAPBuyProductFailedDelegate = OnIAPBuyProductFailed;

        private static NativeRatings.showSupportMenu_CompletionCallback OnSupportMenuResultDelegate = HandleOnSupportMenuResult;
        private static NativeRatings.showRatingPrompt_CompletionCallback OnRatingPromptResultDelegate = HandleOnRatingPromptResult;

    }
}
