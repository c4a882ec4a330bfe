/*
 * Wraps the Java class com/unity3d/ads/purchasing/Purchasing, its nested enum
 * UnityAdsPurchasingEvent, and two static Java methods. Each member resolves its JNI class, field
 * or method ID on first use, caches it in a static field, and reuses it afterwards. Initialize
 * passes an IPurchasing implementation to Java, and DispatchReturnEvent sends an int and a string
 * back to the Java side. Arguments that are Java strings are created as local references and
 * deleted in finally blocks once the call ends.
 */
using System;
using Android.Runtime;

namespace Com.Unity3d.Ads.Purchasing {
	/// <java-name>
	/// com/unity3d/ads/purchasing/Purchasing
	/// </java-name>
	[global::Android.Runtime.Register ("com/unity3d/ads/purchasing/Purchasing", DoNotGenerateAcw=true)]
	public unsafe class Purchasing : global::Java.Lang.Object {
		/// <summary>
		/// Cache filled by the ref overload of FindClass. Every class_ref read goes through that
		/// call, which looks the class up only while the cache is unset.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/unity3d/ads/purchasing/Purchasing", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Purchasing); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer decides whether this wrapper takes over the
		/// reference.
		/// </summary>
		protected Purchasing (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.unity3d.ads.purchasing']/class[@name='Purchasing']/constructor[@name='Purchasing' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public Purchasing () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base constructor was given IntPtr.Zero, so a non-zero handle here means one was
			// already attached, and no second Java object is created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// For a managed subclass, the Java instance is created from the Java type
				// registered for that subclass, not for Purchasing. This keeps the Java object's
				// class matching the managed type.
				if (GetType () != typeof (Purchasing)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
					return;
				}

				// Only the exact Purchasing type reaches this point; it calls the Java no-argument
				// constructor "<init>" directly. TransferLocalRef hands the new local reference
				// over to this wrapper.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <java-name>
		/// com/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent
		/// </java-name>
		[global::Android.Runtime.Register ("com/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent", DoNotGenerateAcw=true)]
		public sealed class UnityAdsPurchasingEvent : global::Java.Lang.Enum {
			/// <summary>
			/// Enum constants are fetched from Java static fields on each access rather than
			/// mirrored as a C# enum. Values and ValueOf delegate to the Java enum's own static
			/// methods.
			/// </summary>
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (UnityAdsPurchasingEvent); }
			}

			internal UnityAdsPurchasingEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Static field ID, looked up on the first Catalog read. Each later read still fetches
			/// the field value from Java and wraps the returned local reference.
			/// </summary>
			static IntPtr CATALOG_jfieldId;

			[global::Android.Runtime.Register ("CATALOG")]
			public static global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent Catalog {
				get {
					if (CATALOG_jfieldId == IntPtr.Zero)
						CATALOG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CATALOG", "Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;");
					return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent> (JNIEnv.GetStaticObjectField (class_ref, CATALOG_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr COMMAND_jfieldId;

			[global::Android.Runtime.Register ("COMMAND")]
			public static global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent Command {
				get {
					if (COMMAND_jfieldId == IntPtr.Zero)
						COMMAND_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "COMMAND", "Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;");
					return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent> (JNIEnv.GetStaticObjectField (class_ref, COMMAND_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr EVENT_jfieldId;

			[global::Android.Runtime.Register ("EVENT")]
			public static global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent Event {
				get {
					if (EVENT_jfieldId == IntPtr.Zero)
						EVENT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "EVENT", "Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;");
					return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent> (JNIEnv.GetStaticObjectField (class_ref, EVENT_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr INITIALIZATION_jfieldId;

			[global::Android.Runtime.Register ("INITIALIZATION")]
			public static global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent Initialization {
				get {
					if (INITIALIZATION_jfieldId == IntPtr.Zero)
						INITIALIZATION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "INITIALIZATION", "Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;");
					return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent> (JNIEnv.GetStaticObjectField (class_ref, INITIALIZATION_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr VERSION_jfieldId;

			[global::Android.Runtime.Register ("VERSION")]
			public static global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent Version {
				get {
					if (VERSION_jfieldId == IntPtr.Zero)
						VERSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "VERSION", "Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;");
					return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent> (JNIEnv.GetStaticObjectField (class_ref, VERSION_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Returns the constant whose Java name equals p0; the Java valueOf rejects names that
			/// match no constant. The temporary Java string is deleted in finally, even if the call
			/// throws.
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;", "")]
			public static unsafe global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent ValueOf (string p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;");

				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			static IntPtr id_values;
			[global::Android.Runtime.Register ("values", "()[Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;", "")]
			public static global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent[] Values ()
			{
				// The Java array is converted into a managed array of the given element type, and
				// ownership of its local reference passes to the conversion.
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/unity3d/ads/purchasing/Purchasing$UnityAdsPurchasingEvent;");
				return (global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Unity3d.Ads.Purchasing.Purchasing.UnityAdsPurchasingEvent));
			}

		}

		/// <summary>
		/// The method ID is looked up once on first use and shared by all calls.
		/// </summary>
		static IntPtr id_dispatchReturnEvent_ILjava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.unity3d.ads.purchasing']/class[@name='Purchasing']/method[@name='dispatchReturnEvent' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("dispatchReturnEvent", "(ILjava/lang/String;)V", "")]
		public static unsafe void DispatchReturnEvent (int p0, string p1)
		{
			if (id_dispatchReturnEvent_ILjava_lang_String_ == IntPtr.Zero)
				id_dispatchReturnEvent_ILjava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "dispatchReturnEvent", "(ILjava/lang/String;)V");

			// p0 goes through as a plain int JValue. Only the string needs a Java local reference,
			// which the finally block deletes after the call.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallStaticVoidMethod  (class_ref, id_dispatchReturnEvent_ILjava_lang_String_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static IntPtr id_initialize_Lcom_unity3d_ads_purchasing_IPurchasing_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.unity3d.ads.purchasing']/class[@name='Purchasing']/method[@name='initialize' and count(parameter)=1 and parameter[1][@type='com.unity3d.ads.purchasing.IPurchasing']]"
		[global::Android.Runtime.Register ("initialize", "(Lcom/unity3d/ads/purchasing/IPurchasing;)V", "")]
		public static unsafe void Initialize (global::Com.Unity3d.Ads.Purchasing.IPurchasing p0)
		{
			// Static method ID, looked up on the first call and reused afterwards.
			if (id_initialize_Lcom_unity3d_ads_purchasing_IPurchasing_ == IntPtr.Zero)
				id_initialize_Lcom_unity3d_ads_purchasing_IPurchasing_ = JNIEnv.GetStaticMethodID (class_ref, "initialize", "(Lcom/unity3d/ads/purchasing/IPurchasing;)V");

			JValue* __args = stackalloc JValue [1];
			// p0 is passed as its Java object handle through IJavaObject. The Java side therefore
			// receives the Java peer of a managed implementation, or the object that an
			// IPurchasingInvoker wraps.
			__args [0] = new JValue ((IJavaObject) p0);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_initialize_Lcom_unity3d_ads_purchasing_IPurchasing_, __args);
		}

	}
}
