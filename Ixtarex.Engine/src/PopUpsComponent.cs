/*
 * Bridges a native popup view into the component system. Each instance takes an id in a static
 * table and passes that id and static callback delegates to the native constructor, so native
 * callbacks find their component again. On the server, CRM pointcut actions of type "popup" are
 * sent by remote call to the client, one at a time, behind the canShowFullscreen gate. The client
 * waits for store data and an access token, then asks native code to show the popup. The shown,
 * closed and will-not-show callbacks track the pending and current popup ids and reopen the gate.
 * The native object is released through Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Ixtarex.Util;
using Ixtarex.OnlinePlatform;
using Ixtarex.Templates;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Ixtarex.Engine
{
	[Component("Online Platform/Business/PopUps", false)]
	public class PopUpsComponent : CrmBaseComponent, IDisposable, INativeReference
	{
        #region NativeMethodAndCallBacks
		[DllImport("nativeengine",  CallingConvention = CallingConvention.Cdecl)]
		private static extern void PopUpsComponent_Destruct(global::System.IntPtr self);
		/// <summary>
		/// Native code gets back the instance id with each of the four callbacks, and the static
		/// callbacks below use it to find the component.
		/// </summary>
		[DllImport("nativeengine",  CallingConvention = CallingConvention.Cdecl)]
		private static extern global::System.IntPtr PopUpsComponent_Construct(int instanceId, OnPopupRedirectionCallback redirectionCallback, OnPopupShownCallback shownCallback, OnPopupClosedCallback closedCallback, OnPopupWillNotShowCallback willNotShowCallback);
		[DllImport("nativeengine",  CallingConvention = CallingConvention.Cdecl)]
		private static extern void PopUpsComponent_Init_private(global::System.IntPtr self, string language);
		[DllImport("nativeengine",  CallingConvention = CallingConvention.Cdecl)]
		private static extern void PopUpsComponent_Update_private(global::System.IntPtr self);
		[DllImport("nativeengine",  CallingConvention = CallingConvention.Cdecl)]
		private static extern void PopUpsComponent_ShowPopup_private(global::System.IntPtr self, string popupId, string json, string accessToken);
		[DllImport("nativeengine",  CallingConvention = CallingConvention.Cdecl)]
		private static extern void PopUpsComponent_SetLanguage_private(global::System.IntPtr self, string language);
		[DllImport("nativeengine",  CallingConvention = CallingConvention.Cdecl)]
		private static extern void PopUpsComponent_HidePopup(global::System.IntPtr self);
		/// <summary>
		/// Maps instance ids to live components for the static native callbacks. Entries are added
		/// in the constructor and removed in OnDestroy.
		/// </summary>
		private static Dictionary<int, PopUpsComponent> instances = new Dictionary<int, PopUpsComponent>();
		/// <summary>
		/// Shared counter, so ids start at 1 and are not reused within the process.
		/// </summary>
		private static int currentId = 0;
        /// <summary>
        /// The delegates are kept in static fields so they stay reachable while native code holds
        /// pointers to them. A collected delegate would break the callback.
        /// </summary>
        private static OnPopupRedirectionCallback OnPopupRedirectionDelegate = new OnPopupRedirectionCallback(OnPopupRedirection);
		private static OnPopupClosedCallback OnPopupClosedDelegate = new OnPopupClosedCallback(OnPopupClosed);
		private static OnPopupShownCallback OnPopupShownDelegate = new OnPopupShownCallback(OnPopupShown);
		private static OnPopupWillNotShowCallback OnPopupWillNotShowDelegate = new OnPopupWillNotShowCallback(OnPopupWillNotShow);
		private void AssignId()
		{
			selfId = currentId = currentId + 1;
			instances[selfId] = this;
		}
		
		private void UnassignId()
		{
			instances.Remove(selfId);
		}
		
		#endregion
		#region FederatedProperties
		/// <summary>
		/// Called from the client's close and will-not-show handlers to reopen the gate. When
		/// CheckAndInvoke returns true the body is skipped; otherwise the value is stored here.
		/// </summary>
		[Remote(RemoteAttribute.Permission.Client, RemoteAttribute.Permission.Server, reliable:true)]
		private void SetCanShowFullscreen(bool value)
		{
			if (this.RemoteCall(true, nameof(SetCanShowFullscreen)).CheckAndInvoke(value)) return;

			canShowFullscreen = value;
		}
		
		/// <summary>
		/// Gate for popup actions. Forwarding one action sets it false; SetCanShowFullscreen(true)
		/// sets it back after the client reports the popup closed or not shown.
		/// </summary>
		private bool canShowFullscreen = true;
		/// <summary>
		/// Whether CloseHandle destructs the native object; set by InitSelf.
		/// </summary>
		private bool autoDestroy = true;
		#endregion
		#region RegularProperties
		
		public delegate void OnPopupRedirectionCallback(int instance, string redirection);
		/// <summary>
		/// The U1 marshalling reads the bool as a single byte from native code, not the default
		/// four-byte Win32 BOOL.
		/// </summary>
		public delegate void OnPopupClosedCallback(int instance, [MarshalAs(UnmanagedType.U1)] bool animated);
		public delegate void OnPopupShownCallback(int instance, [MarshalAs(UnmanagedType.U1)] bool animated);
		public delegate void OnPopupWillNotShowCallback(int instance);
		private AdsComponent adsComponent;
		#endregion
		#region CodeBehindEvents
		public event EventHandler PopupWillNotShow;
		
		public event EventHandler<bool> PopupShown;
		
		public event EventHandler<bool> PopupClosed;
		
		public event EventHandler<string> PopupRedirection;
		
		#endregion

        /// <summary>
        /// Key of this component in the instances table and the id given to native code.
        /// </summary>
        private int selfId;
		/// <summary>
		/// Set after a show request is sent, cleared by ClosePopUp. The native shown callback does
		/// not change it.
		/// </summary>
		public bool isWelcomeScreenShow;
		/// <summary>
		/// Popup requested but not yet confirmed shown; OnPopupShown moves it to currentPopupId.
		/// </summary>
		private string pendingPopupId;
		/// <summary>
		/// Popup currently on screen, reported to CRMComponent when it closes.
		/// </summary>
		private string currentPopupId;
		[TemplateIgnore(true)]
		private IntPtr self;
		private bool disposed = false;
        public PopUpsComponent()
		{
			// The id must exist before ConstructNative, because it is passed to the native object.
			AssignId();
			ConstructNative(selfId, OnPopupRedirectionDelegate, OnPopupShownDelegate, OnPopupClosedDelegate, OnPopupWillNotShowDelegate);
		}
		
		protected override void Init()
		{
			// Native init, event subscriptions and ads hookup happen only for the local player.
			// OnStop undoes the subscriptions for that same case.
			if (BelongsToLocalPlayer)
			{
				Init_private(GameApplication.Instance.LanguageCode);
				PopupClosed += PopUpsComponent_PopupClosed;
				PopupWillNotShow += PopUpsComponent_PopupWillNotShow;
				World.Localization.LanguageChanged += Localization_LanguageChanged;
				// Runs without awaiting; Init returns before the ads component is found.
				MoreAsync.FireAndForgetTask(InitAds(CancellationToken));
			}
			
			base.Init();
		}
		
		private async Task InitAds(CancellationToken ct)
		{
            adsComponent = await World.CRM.GetUserComponentAsync<AdsComponent>(this.FedId, ct);
			
			if (adsComponent != null)
			{
				// Ad redirects are re-raised as PopupRedirection with the ad's destination.
				// OnDestroy removes the handler.
				adsComponent.AdRedirect += Ads_AdRedirect;
			}
		}
		
		private void Ads_AdRedirect(object sender, AdsComponent.AdRedirectionEventData e)
		{
			PopupRedirection?.Invoke(this, e.Destination);
		}
		
		protected override async Task InitAsync(CancellationToken ct)
		{
			try
			{
				// Only the server listens for CRM pointcut actions. The client gets them through
				// HandleActionOnClient.
				if (World.IsServer() && World.CRM != null)
				{
					var crmComponent = await World.CRM.GetUserComponentAsync<CRMComponent>(this.FedId, ct);
					ct.ThrowIfCancellationRequested();
					
					if (crmComponent != null)
					{
						crmComponent.PointcutActionTriggered += CRMComponent_PointcutActionTriggered;
					}
				}
				
				// Cancellation is swallowed. If it happens before this line, base.InitAsync and
				// possibly the subscription are skipped, and no error reaches the caller.
				await base.InitAsync(ct);
			}
			catch (OperationCanceledException)
			{
			}
		}

        private void Localization_LanguageChanged(Culture? from, Culture to)
		{
			SetLanguage_private(to.Language.LanguageCode);
		}
		
		private void PopUpsComponent_PopupWillNotShow(object sender, EventArgs e)
		{
			SetCanShowFullscreen(true);
		}
		
		private void PopUpsComponent_PopupClosed(object sender, bool e)
		{
			SetCanShowFullscreen(true);
		}
		
		public override void OnStop()
		{
			base.OnStop();

            if (World.IsServer())
			{
				// Looks the CRM component up again to remove the handler added in InitAsync.
				var crmComponent = World.CRM?.GetUserComponent<CRMComponent>(this.FedId);
				
				if (crmComponent != null)
				{
					crmComponent.PointcutActionTriggered -= CRMComponent_PointcutActionTriggered;
				}
			}
			else if (BelongsToLocalPlayer)
			{
				PopupClosed -= PopUpsComponent_PopupClosed;
				PopupWillNotShow -= PopUpsComponent_PopupWillNotShow;
				World.Localization.LanguageChanged -= Localization_LanguageChanged;
			}
		}
		
		/// <summary>
		/// After UnassignId, a native callback still carrying this id throws KeyNotFoundException
		/// in the static lookup.
		/// </summary>
		protected override void OnDestroy()
		{
			if (adsComponent != null)
			{
				adsComponent.AdRedirect -= Ads_AdRedirect;
				adsComponent = null;
			}
			
			UnassignId();
			base.OnDestroy();
		}

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Only clients pump the native popup. This throws ObjectDisposedException once the
            // handle has been closed.
            if (!World.IsServer())
            {
            	Update_private();
            }
        }

        [Remote(RemoteAttribute.Permission.Server, target: RemoteAttribute.Permission.Client, reliable: true)]
        private void HandleActionOnClient(string location, CRMComponent.TriggeredAction triggeredAction)
		{
			// When CheckAndInvoke returns true the body is skipped; otherwise the payload below is
			// built and shown here.
			if (this.RemoteCall(true, nameof(HandleActionOnClient)).CheckAndInvoke(location, triggeredAction)) return;

			Console.WriteLine("Handling popup action on client");
            PointCutAction action = triggeredAction.Action;
			// Each condition becomes "name op value". For example, conditions (level, >=, 5) and
			// (coins, <, 100) join to "level >= 5, coins < 100".
			IEnumerable<string> pointcutArguments = triggeredAction.Condition.Conditions.Select(x => $"{x.LValueName} {x.Op} {x.RValueStr}");
			
			var value = new JObject();
			value["campaign_id"] = action.Id;
			value["pointcut_arguments"] = string.Join(", ", pointcutArguments);
			value["pointcut_id"] = location;
			value["popup_id"] = action.PopupId;
			value["priority"] = triggeredAction.Action.Priority;
			value["offline"] = triggeredAction.Action.Offline;
			value["crm_action_type"] = 0;
			// Recorded before the async show so the native shown callback can promote it to
			// currentPopupId.
			pendingPopupId = action.PopupId;
			
			// Runs without awaiting; failures inside end as a will-not-show report.
			MoreAsync.FireAndForgetTask(ShowPopupOnClient(action, value, CancellationToken));
		}
		
		private async Task ShowPopupOnClient(PointCutAction action, JObject value, CancellationToken ct)
		{
			try
			{
				// The popup waits for store data only when a store component exists and its Data
				// is still null.
				IapStoreComponent storeComponent = GetComponent<IapStoreComponent>();
				if (storeComponent != null && storeComponent.Data == null)
				{
					await storeComponent.AwaitPredicate<IapStoreComponent.StoreData>(nameof(IapStoreComponent.Data), x => x != null, ct);
				}
				
				// Token failures and cancellation drop the popup and report it as will-not-show,
				// so canShowFullscreen is set again.
				var accessToken = await World.Authentication.Session.GetAccessToken(new[] { "auth" }, false, null, ct);
				ct.ThrowIfCancellationRequested();
				
				// isWelcomeScreenShow is set only after the show request reaches native code
				// without an exception.
				ShowPopup_private(action.PopupId, value.ToString(), accessToken);
				isWelcomeScreenShow = true;
			}
			catch (OperationCanceledException)
			{
				OnPopupWillNotShow();
			}
			catch (OnlineRequestFailedException)
			{
				OnPopupWillNotShow();
			}
		}
		
		private void CRMComponent_PointcutActionTriggered(object sender, CRMComponent.PointcutActionTriggeredArgs args)
		{
			// Only actions of type "popup" are considered; the others are left untouched.
			var toHandle = args.Actions.Where(x => x.Action.Type == "popup");
			
			foreach (CRMComponent.TriggeredAction triggeredAction in toHandle)
			{
				// Only the first popup in a batch goes out while the gate is open. With three
				// popup actions, the first is forwarded and the other two are marked Handled =
				// false.
				if (!canShowFullscreen)
				{
					triggeredAction.Handled = false;
					continue;
				}
				
				HandleActionOnClient(args.Pointcut.Location, triggeredAction);
				// Closes the gate for the rest of this batch and for later batches until the
				// client reopens it.
				canShowFullscreen = false;
			}
		}
		
		public void ClosePopUp()
		{
			// Throws ObjectDisposedException if the handle has been closed, and then the flag is
			// not cleared.
			HidePopup();
			isWelcomeScreenShow = false;
		}

		[global::MonoTouch.MonoPInvokeCallback(typeof(OnPopupRedirectionCallback))]
		private static void OnPopupRedirection(int instanceId, string redirection)
        {
            // The instance id picks the component; an id not in the table throws
            // KeyNotFoundException.
            instances[instanceId].OnPopupRedirection(redirection);
        }

        private void OnPopupRedirection(string redirection)
        {
            PopupRedirection?.Invoke(this, redirection);
        }

		[global::MonoTouch.MonoPInvokeCallback(typeof(OnPopupClosedCallback))]
		private static void OnPopupClosed(int instanceId, bool animated)
        {
            instances[instanceId].OnPopupClosed(animated);
        }

        private void OnPopupClosed(bool animated)
        {
			// CRMComponent is told which popup closed before the id is cleared. Raising
			// PopupClosed then reopens the gate through the local player's handler.
			GetComponent<CRMComponent>()?.PopupClosed(currentPopupId);
			currentPopupId = null;
            PopupClosed?.Invoke(this, animated);
        }

		[global::MonoTouch.MonoPInvokeCallback(typeof(OnPopupShownCallback))]
		private static void OnPopupShown(int instanceId, bool animated)
        {
            instances[instanceId].OnPopupShown(animated);
        }

        private void OnPopupShown(bool animated)
        {
			// Moves the pending id to current, so a later close reports the right popup.
			currentPopupId = pendingPopupId;
			pendingPopupId = null;
            PopupShown?.Invoke(this, animated);
        }

		[global::MonoTouch.MonoPInvokeCallback(typeof(OnPopupWillNotShowCallback))]
		private static void OnPopupWillNotShow(int instanceId)
        {
            instances[instanceId].OnPopupWillNotShow();
        }

        private void OnPopupWillNotShow()
        {
            Console.WriteLine("OnPopupWillNotShow");
			// Clears the pending id. Raising the event reopens the gate through the local player's
			// handler, as after a close.
			pendingPopupId = null;
            PopupWillNotShow?.Invoke(this, new EventArgs());
        }
		
		[TemplateIgnore(true)]
		IntPtr INativeReference.Self { get { return self; } }
		/// <summary>
		/// Raised only on explicit Dispose, not from the finalizer.
		/// </summary>
		protected event Action Disposing;
		protected virtual void ConstructNative(int instanceId, OnPopupRedirectionCallback redirectionCallback, OnPopupShownCallback shownCallback, OnPopupClosedCallback closedCallback, OnPopupWillNotShowCallback willNotShowCallback)
		{
			InitSelf(PopUpsComponent_Construct(instanceId, redirectionCallback, shownCallback, closedCallback, willNotShowCallback));
		}
		
		/// <summary>
		/// When autoDestroy is false the handle is not owned. CloseHandle will not destruct it, and
		/// finalization is suppressed at once.
		/// </summary>
		protected void InitSelf(IntPtr _self, bool autoDestroy = true)
		{
			self = _self;
            this.autoDestroy = autoDestroy;
			if (!autoDestroy) GC.SuppressFinalize(this);
		}
		private void CloseHandle()
		{
			// Zeroing the handle makes later wrapper calls throw ObjectDisposedException instead
			// of reaching a destroyed native object. A handle that is not owned stays set.
			if (self != IntPtr.Zero && autoDestroy) { PopUpsComponent_Destruct(self); self = IntPtr.Zero; }
		}

        void IDisposable.Dispose()
        {
            Dispose2(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose() { ((IDisposable)this).Dispose(); }

        protected virtual void Dispose2(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls no-ops.
            if (!disposed)
            {
                if (disposing)
                {
                    Disposing?.Invoke();
                }

                CloseHandle();
                disposed = true;
            }
        }

        ~PopUpsComponent()
        {
            // Only logs a warning; the native object is released only through Dispose.
            Console.WriteLine("WARNING: Object of type PopUpsComponent was not disposed");
        }
		
		/// <summary>
		/// Each wrapper below reads the handle through INativeReference.Self and throws
		/// ObjectDisposedException when it is zero, before calling native code.
		/// </summary>
		protected void Init_private(System.String language)
		{
			var self = ((INativeReference)this).Self;
            if (self == IntPtr.Zero)
            {
                throw new ObjectDisposedException(nameof(PopUpsComponent), "Failed to call PopUpsComponent_Init_private. PopUpsComponent is disposed.");
            }

            PopUpsComponent_Init_private(self, language);
		}
		
		protected void Update_private()
		{
			var self = ((INativeReference)this).Self;
            if (self == IntPtr.Zero)
            {
                throw new ObjectDisposedException(nameof(PopUpsComponent), "Failed to call PopUpsComponent_Update_private. PopUpsComponent is disposed.");
            }

            PopUpsComponent_Update_private(self);
		}
		
		protected void ShowPopup_private(System.String popupId, System.String json, System.String accessToken)
		{
			var self = ((INativeReference)this).Self;
            if (self == IntPtr.Zero)
            {
                throw new ObjectDisposedException(nameof(PopUpsComponent), "Failed to call PopUpsComponent_ShowPopup_private. PopUpsComponent is disposed.");
            }

            PopUpsComponent_ShowPopup_private(self, popupId, json, accessToken);
		}
		
		protected void SetLanguage_private(System.String language)
		{
			var self = ((INativeReference)this).Self;
            if (self == IntPtr.Zero)
            {
                throw new ObjectDisposedException(nameof(PopUpsComponent), "Failed to call PopUpsComponent_SetLanguage_private. PopUpsComponent is disposed.");
            }

            PopUpsComponent_SetLanguage_private(self, language);
		}
		
		/// <summary>
		/// Public entry point. Unlike ClosePopUp, it leaves isWelcomeScreenShow unchanged.
		/// </summary>
		public void HidePopup()
		{
			var self = ((INativeReference)this).Self;
            if (self == IntPtr.Zero)
            {
                throw new ObjectDisposedException(nameof(PopUpsComponent), "Failed to call PopUpsComponent_HidePopup. PopUpsComponent is disposed.");
            }

            PopUpsComponent_HidePopup(self);
		}
	}
}
