/*
 * Exposes the constants of a Java enum to managed code through JNI, so .NET for Android code can
 * get and pass the same Java objects the Java side uses. Each constant is a static property. On
 * first use it looks up its Java static field ID and caches that ID in a matching static IntPtr.
 * On every call it then reads the field and wraps the returned local reference in a managed
 * WebPlayerEvent. All lookups go through class_ref, which resolves and caches the Java class
 * handle, so the class is always found before any field or method ID is requested. ValueOf and
 * Values call the enum's static Java methods to find a constant by name and to list all constants.
 */
using System;
using Android.Runtime;

namespace Com.Unity3d.Ads.Webplayer
{
	/// <java-name>com/unity3d/ads/webplayer/WebPlayerEvent</java-name>
	[global::Android.Runtime.Register ("com/unity3d/ads/webplayer/WebPlayerEvent", DoNotGenerateAcw=true)]
	public sealed class WebPlayerEvent : global::Java.Lang.Enum {
		/// <summary>
		/// Cached JNI field IDs, one per constant; IntPtr.Zero means not yet resolved. A field ID
		/// stays valid while the class is loaded, so each is normally looked up once and reused by
		/// every later read. Two threads racing on first use would both store the same ID.
		/// </summary>
		static IntPtr CLIENT_CERT_REQUEST_jfieldId;
		static IntPtr CLOSE_WINDOW_jfieldId;
		static IntPtr CONSOLE_MESSAGE_jfieldId;
		static IntPtr CREATE_WINDOW_jfieldId;
		static IntPtr DOWNLOAD_START_jfieldId;
		static IntPtr ERROR_jfieldId;
		static IntPtr FORM_RESUBMISSION_jfieldId;
		static IntPtr GEOLOCATION_PERMISSIONS_SHOW_jfieldId;
		static IntPtr HIDE_CUSTOM_VIEW_jfieldId;
		static IntPtr HTTP_AUTH_REQUEST_jfieldId;
		static IntPtr HTTP_ERROR_jfieldId;
		static IntPtr JS_ALERT_jfieldId;
		static IntPtr JS_CONFIRM_jfieldId;
		static IntPtr JS_PROMPT_jfieldId;
		static IntPtr LOAD_RESOUCE_jfieldId;
		static IntPtr LOGIN_REQUEST_jfieldId;
		static IntPtr PAGE_COMMIT_VISIBLE_jfieldId;
		static IntPtr PAGE_FINISHED_jfieldId;
		static IntPtr PAGE_STARTED_jfieldId;
		static IntPtr PERMISSION_REQUEST_jfieldId;
		static IntPtr PROGRESS_CHANGED_jfieldId;
		static IntPtr RECEIVED_ICON_jfieldId;
		static IntPtr RECEIVED_TITLE_jfieldId;
		static IntPtr RECEIVED_TOUCH_ICON_URL_jfieldId;
		static IntPtr REQUEST_FOCUS_jfieldId;
		static IntPtr SCALE_CHANGED_jfieldId;
		static IntPtr SHOULD_INTERCEPT_REQUEST_jfieldId;
		static IntPtr SHOULD_OVERRIDE_KEY_EVENT_jfieldId;
		static IntPtr SHOULD_OVERRIDE_URL_LOADING_jfieldId;
		static IntPtr SHOW_CUSTOM_VIEW_jfieldId;
		static IntPtr SHOW_FILE_CHOOSER_jfieldId;
		static IntPtr SSL_ERROR_jfieldId;
		static IntPtr UNHANDLED_KEY_EVENT_jfieldId;
		/// <summary>
		/// The Register attribute ties this property to the Java static field CLIENT_CERT_REQUEST
		/// for the binding's type mapping. The getter itself finds the field only by the string
		/// passed to GetStaticFieldID, so both must name the same Java field.
		/// </summary>
		[global::Android.Runtime.Register ("CLIENT_CERT_REQUEST")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ClientCertRequest {
			get {
				// Lazy resolution means only the first read pays for the name-and-signature
				// lookup. The second string is the JNI type descriptor of the field, so a renamed
				// field or a changed field type makes this lookup fail at runtime rather than at
				// compile time.
				if (CLIENT_CERT_REQUEST_jfieldId == IntPtr.Zero)
					CLIENT_CERT_REQUEST_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CLIENT_CERT_REQUEST", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				// The field ID is cached but the value is not: each call reads the static field
				// again and gets a new local reference. TransferLocalRef hands that reference over
				// to the managed wrapper, which takes ownership of it, so this getter never calls
				// DeleteLocalRef itself.
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, CLIENT_CERT_REQUEST_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// This getter uses the same pattern as ClientCertRequest, with a cached field ID and a
		/// fresh JNI read per call; only the field name differs. Callers that test against this
		/// constant repeatedly can keep the returned object instead of crossing JNI each time.
		/// </summary>
		[global::Android.Runtime.Register ("CLOSE_WINDOW")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent CloseWindow {
			get {
				if (CLOSE_WINDOW_jfieldId == IntPtr.Zero)
					CLOSE_WINDOW_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CLOSE_WINDOW", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, CLOSE_WINDOW_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("CONSOLE_MESSAGE")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ConsoleMessage {
			get {
				if (CONSOLE_MESSAGE_jfieldId == IntPtr.Zero)
					CONSOLE_MESSAGE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CONSOLE_MESSAGE", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, CONSOLE_MESSAGE_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("CREATE_WINDOW")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent CreateWindow {
			get {
				if (CREATE_WINDOW_jfieldId == IntPtr.Zero)
					CREATE_WINDOW_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CREATE_WINDOW", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, CREATE_WINDOW_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("DOWNLOAD_START")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent DownloadStart {
			get {
				if (DOWNLOAD_START_jfieldId == IntPtr.Zero)
					DOWNLOAD_START_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DOWNLOAD_START", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, DOWNLOAD_START_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("ERROR")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent Error {
			get {
				if (ERROR_jfieldId == IntPtr.Zero)
					ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ERROR", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, ERROR_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("FORM_RESUBMISSION")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent FormResubmission {
			get {
				if (FORM_RESUBMISSION_jfieldId == IntPtr.Zero)
					FORM_RESUBMISSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FORM_RESUBMISSION", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, FORM_RESUBMISSION_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("GEOLOCATION_PERMISSIONS_SHOW")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent GeolocationPermissionsShow {
			get {
				if (GEOLOCATION_PERMISSIONS_SHOW_jfieldId == IntPtr.Zero)
					GEOLOCATION_PERMISSIONS_SHOW_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "GEOLOCATION_PERMISSIONS_SHOW", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, GEOLOCATION_PERMISSIONS_SHOW_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("HIDE_CUSTOM_VIEW")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent HideCustomView {
			get {
				if (HIDE_CUSTOM_VIEW_jfieldId == IntPtr.Zero)
					HIDE_CUSTOM_VIEW_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HIDE_CUSTOM_VIEW", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, HIDE_CUSTOM_VIEW_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("HTTP_AUTH_REQUEST")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent HttpAuthRequest {
			get {
				if (HTTP_AUTH_REQUEST_jfieldId == IntPtr.Zero)
					HTTP_AUTH_REQUEST_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HTTP_AUTH_REQUEST", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, HTTP_AUTH_REQUEST_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("HTTP_ERROR")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent HttpError {
			get {
				if (HTTP_ERROR_jfieldId == IntPtr.Zero)
					HTTP_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HTTP_ERROR", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, HTTP_ERROR_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JsAlert, JsConfirm and JsPrompt each keep their own cached ID, so resolving one of them
		/// does not resolve the others; every property pays its own first lookup.
		/// </summary>
		[global::Android.Runtime.Register ("JS_ALERT")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent JsAlert {
			get {
				if (JS_ALERT_jfieldId == IntPtr.Zero)
					JS_ALERT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JS_ALERT", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, JS_ALERT_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("JS_CONFIRM")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent JsConfirm {
			get {
				if (JS_CONFIRM_jfieldId == IntPtr.Zero)
					JS_CONFIRM_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JS_CONFIRM", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, JS_CONFIRM_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("JS_PROMPT")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent JsPrompt {
			get {
				if (JS_PROMPT_jfieldId == IntPtr.Zero)
					JS_PROMPT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JS_PROMPT", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, JS_PROMPT_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The lookup string must spell the Java field's name exactly as LOAD_RESOUCE, because
		/// GetStaticFieldID matches names character for character. Changing the spelling here alone
		/// would make this getter fail the first time it is read.
		/// </summary>
		[global::Android.Runtime.Register ("LOAD_RESOUCE")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent LoadResouce {
			get {
				if (LOAD_RESOUCE_jfieldId == IntPtr.Zero)
					LOAD_RESOUCE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LOAD_RESOUCE", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, LOAD_RESOUCE_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("LOGIN_REQUEST")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent LoginRequest {
			get {
				if (LOGIN_REQUEST_jfieldId == IntPtr.Zero)
					LOGIN_REQUEST_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LOGIN_REQUEST", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, LOGIN_REQUEST_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("PAGE_COMMIT_VISIBLE")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent PageCommitVisible {
			get {
				if (PAGE_COMMIT_VISIBLE_jfieldId == IntPtr.Zero)
					PAGE_COMMIT_VISIBLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAGE_COMMIT_VISIBLE", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, PAGE_COMMIT_VISIBLE_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("PAGE_FINISHED")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent PageFinished {
			get {
				if (PAGE_FINISHED_jfieldId == IntPtr.Zero)
					PAGE_FINISHED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAGE_FINISHED", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, PAGE_FINISHED_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// These properties are listed alphabetically, but the order in which Values returns
		/// constants comes from the Java class. Neither ordering can be inferred from the other.
		/// </summary>
		[global::Android.Runtime.Register ("PAGE_STARTED")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent PageStarted {
			get {
				if (PAGE_STARTED_jfieldId == IntPtr.Zero)
					PAGE_STARTED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAGE_STARTED", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, PAGE_STARTED_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("PERMISSION_REQUEST")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent PermissionRequest {
			get {
				if (PERMISSION_REQUEST_jfieldId == IntPtr.Zero)
					PERMISSION_REQUEST_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PERMISSION_REQUEST", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, PERMISSION_REQUEST_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("PROGRESS_CHANGED")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ProgressChanged {
			get {
				if (PROGRESS_CHANGED_jfieldId == IntPtr.Zero)
					PROGRESS_CHANGED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PROGRESS_CHANGED", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, PROGRESS_CHANGED_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("RECEIVED_ICON")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ReceivedIcon {
			get {
				if (RECEIVED_ICON_jfieldId == IntPtr.Zero)
					RECEIVED_ICON_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RECEIVED_ICON", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, RECEIVED_ICON_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("RECEIVED_TITLE")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ReceivedTitle {
			get {
				if (RECEIVED_TITLE_jfieldId == IntPtr.Zero)
					RECEIVED_TITLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RECEIVED_TITLE", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, RECEIVED_TITLE_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("RECEIVED_TOUCH_ICON_URL")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ReceivedTouchIconUrl {
			get {
				if (RECEIVED_TOUCH_ICON_URL_jfieldId == IntPtr.Zero)
					RECEIVED_TOUCH_ICON_URL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RECEIVED_TOUCH_ICON_URL", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, RECEIVED_TOUCH_ICON_URL_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("REQUEST_FOCUS")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent RequestFocus {
			get {
				if (REQUEST_FOCUS_jfieldId == IntPtr.Zero)
					REQUEST_FOCUS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "REQUEST_FOCUS", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, REQUEST_FOCUS_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SCALE_CHANGED")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ScaleChanged {
			get {
				if (SCALE_CHANGED_jfieldId == IntPtr.Zero)
					SCALE_CHANGED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SCALE_CHANGED", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, SCALE_CHANGED_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SHOULD_INTERCEPT_REQUEST")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ShouldInterceptRequest {
			get {
				if (SHOULD_INTERCEPT_REQUEST_jfieldId == IntPtr.Zero)
					SHOULD_INTERCEPT_REQUEST_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SHOULD_INTERCEPT_REQUEST", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, SHOULD_INTERCEPT_REQUEST_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SHOULD_OVERRIDE_KEY_EVENT")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ShouldOverrideKeyEvent {
			get {
				if (SHOULD_OVERRIDE_KEY_EVENT_jfieldId == IntPtr.Zero)
					SHOULD_OVERRIDE_KEY_EVENT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SHOULD_OVERRIDE_KEY_EVENT", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, SHOULD_OVERRIDE_KEY_EVENT_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SHOULD_OVERRIDE_URL_LOADING")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ShouldOverrideUrlLoading {
			get {
				if (SHOULD_OVERRIDE_URL_LOADING_jfieldId == IntPtr.Zero)
					SHOULD_OVERRIDE_URL_LOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SHOULD_OVERRIDE_URL_LOADING", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, SHOULD_OVERRIDE_URL_LOADING_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SHOW_CUSTOM_VIEW")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ShowCustomView {
			get {
				if (SHOW_CUSTOM_VIEW_jfieldId == IntPtr.Zero)
					SHOW_CUSTOM_VIEW_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SHOW_CUSTOM_VIEW", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, SHOW_CUSTOM_VIEW_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SHOW_FILE_CHOOSER")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ShowFileChooser {
			get {
				if (SHOW_FILE_CHOOSER_jfieldId == IntPtr.Zero)
					SHOW_FILE_CHOOSER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SHOW_FILE_CHOOSER", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, SHOW_FILE_CHOOSER_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SSL_ERROR")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent SslError {
			get {
				if (SSL_ERROR_jfieldId == IntPtr.Zero)
					SSL_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SSL_ERROR", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, SSL_ERROR_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("UNHANDLED_KEY_EVENT")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent UnhandledKeyEvent {
			get {
				if (UNHANDLED_KEY_EVENT_jfieldId == IntPtr.Zero)
					UNHANDLED_KEY_EVENT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UNHANDLED_KEY_EVENT", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, UNHANDLED_KEY_EVENT_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// This field ID is declared apart from the others but follows the same rule: it stays zero
		/// until the WEBPLAYER_EVENT field is first read through the property below.
		/// </summary>
		static IntPtr WEBPLAYER_EVENT_jfieldId;
		/// <summary>
		/// The property is named WebplayerEvent, with a lowercase p, because a C# member may not
		/// share its enclosing type's name. The two names differ only in that letter's case, which
		/// C# treats as distinct.
		/// </summary>
		[global::Android.Runtime.Register ("WEBPLAYER_EVENT")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent WebplayerEvent {
			get {
				if (WEBPLAYER_EVENT_jfieldId == IntPtr.Zero)
					WEBPLAYER_EVENT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "WEBPLAYER_EVENT", "Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.GetStaticObjectField (class_ref, WEBPLAYER_EVENT_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the Java class handle once FindClass has resolved it and is zero until then. Every
		/// getter and method reaches it only through class_ref.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every field and method lookup in this class starts here. JNIEnv.FindClass with a ref
		/// handle resolves the class by its JNI name on first use, stores a global reference in
		/// java_class_handle, and returns that stored handle on later calls.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/unity3d/ads/webplayer/WebPlayerEvent", ref java_class_handle);
			}
		}

		/// <summary>
		/// These two overrides report this binding's Java class and its managed type to the
		/// Java.Lang.Object base, which uses the pair when mapping calls and handles between the
		/// two sides. Since the class is sealed, they always name this class and this type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (WebPlayerEvent); }
		}

		/// <summary>
		/// Instances come only from existing Java handles, as in the getters, ValueOf and Values.
		/// The transfer flag tells the base class whether the wrapper takes over the given
		/// reference.
		/// </summary>
		internal WebPlayerEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached method ID for valueOf, resolved on the first ValueOf call under the same
		/// zero-means-unresolved rule as the field IDs.
		/// </summary>
		static IntPtr id_valueOf_Ljava_lang_String_;

		/// <summary>
		/// Looks up a constant by its Java name; for example, ValueOf("JS_ALERT") yields the same
		/// constant as JsAlert. Under Java enum rules, a name that matches no constant makes the
		/// Java call throw IllegalArgumentException, which reaches the caller as a managed Java
		/// exception.
		/// </summary>
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/webplayer/WebPlayerEvent;", "")]
		public static unsafe global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent ValueOf (string p0)
		{
			// The signature must match the Java method exactly: one String parameter, returning
			// this enum type.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
			// Copies the managed string into a new Java string. The resulting local reference
			// belongs to this method and is released in the finally block below.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// A single argument slot on the stack means no heap allocation for the JNI
				// argument array; the slot lives only for this call.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// The returned local reference is handed to the wrapper through TransferLocalRef,
				// so only the argument string still has to be freed.
				var __rsval = global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rsval;
			} finally {
				// Runs whether the call returns or throws. A failed lookup, such as an unknown
				// name, therefore still releases the Java string instead of leaving it in the
				// thread's local reference table.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached method ID for values, resolved on the first Values call.
		/// </summary>
		static IntPtr id_values;

		/// <summary>
		/// Returns all constants as a managed array. Java's values builds a new array on each call,
		/// and the conversion below makes a separate managed array of wrappers, so changing the
		/// result affects neither the Java enum nor later calls.
		/// </summary>
		[global::Android.Runtime.Register ("values", "()[Lcom/unity3d/ads/webplayer/WebPlayerEvent;", "")]
		public static global::Com.Unity3d.Ads.Webplayer.WebPlayerEvent[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/unity3d/ads/webplayer/WebPlayerEvent;");
			// CallStaticObjectMethod yields a local reference to a Java array. GetArray takes
			// ownership of it through TransferLocalRef, wraps each element as a WebPlayerEvent and
			// returns a general Array, which the cast turns into the typed result.
			return (Com.Unity3d.Ads.Webplayer.WebPlayerEvent[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Unity3d.Ads.Webplayer.WebPlayerEvent));
		}

	}
}
