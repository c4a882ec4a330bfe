/*
 * Lets managed code call a Java object that implements the Java interface
 * com/unity3d/ads/purchasing/IPurchasing, and lets Java calls on that interface reach a managed
 * implementation. The constructor checks the handle against the interface class, then keeps a
 * global reference to the object's concrete Java class. The four outgoing methods look up their
 * JNI method IDs against that class on first use and cache them per instance. The static n_
 * methods run the other way: they resolve the Java receiver to its managed IPurchasing and forward
 * the call, each through a delegate that is created once and then reused.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Unity3d.Ads.Purchasing {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.unity3d.ads.purchasing']/interface[@name='IPurchasing']"
	[Register ("com/unity3d/ads/purchasing/IPurchasing", DoNotGenerateAcw=true)]
	internal class IPurchasingInvoker : Java.Lang.Object, IPurchasing {
		/// <summary>
		/// Global reference to the runtime class of the wrapped Java object, not to the interface.
		/// It is set in the constructor, used for every GetMethodID lookup, and released in
		/// Dispose.
		/// </summary>
		IntPtr class_ref;

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IPurchasingInvoker); }
		}

		public static new IPurchasing GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IPurchasing> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor takes ownership of the handle, so a handle to an object
		/// that does not implement IPurchasing is rejected with InvalidCastException. The message
		/// names the object's actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.unity3d.ads.purchasing.IPurchasing"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing the field after deletion means a second Dispose skips DeleteGlobalRef
			// instead of freeing the same reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

	public IPurchasingInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
	{
		// GetObjectClass returns a local reference, which is only valid within the current JNI
		// frame. It is promoted to a global reference so the cached method lookups keep working
		// later, and the local one is deleted at once.
		IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
		this.class_ref = JNIEnv.NewGlobalRef (local_ref);
		JNIEnv.DeleteLocalRef (local_ref);
	}

		/// <summary>
		/// Shared by all instances. It is built on the first call to the handler getter below and
		/// returned unchanged after that.
		/// </summary>
		static Delegate cb_onGetProductCatalog;
#pragma warning disable 0169
		static Delegate GetOnGetProductCatalogHandler ()
		{
			if (cb_onGetProductCatalog == null)
				cb_onGetProductCatalog = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnGetProductCatalog);
			return cb_onGetProductCatalog;
		}

		/// <summary>
		/// Entry point for a Java call. It maps native__this to its managed object without taking
		/// ownership of the JNI reference, then calls the managed OnGetProductCatalog.
		/// </summary>
		static void n_OnGetProductCatalog (IntPtr jnienv, IntPtr native__this)
		{
			global::Java.Lang.Object.GetObject<Com.Unity3d.Ads.Purchasing.IPurchasing> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).OnGetProductCatalog ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance cache; IntPtr.Zero means the ID has not been looked up yet. The same
		/// pattern applies to the other id_ fields.
		/// </summary>
		IntPtr id_onGetProductCatalog;
		public void OnGetProductCatalog ()
		{
			// The signature "()V" selects the overload with no parameters and a void return.
			if (id_onGetProductCatalog == IntPtr.Zero)
				id_onGetProductCatalog = JNIEnv.GetMethodID (class_ref, "onGetProductCatalog", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onGetProductCatalog);
		}

		static Delegate cb_onGetPurchasingVersion;
#pragma warning disable 0169
		static Delegate GetOnGetPurchasingVersionHandler ()
		{
			if (cb_onGetPurchasingVersion == null)
				cb_onGetPurchasingVersion = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnGetPurchasingVersion);
			return cb_onGetPurchasingVersion;
		}

		static void n_OnGetPurchasingVersion (IntPtr jnienv, IntPtr native__this)
		{
			global::Java.Lang.Object.GetObject<Com.Unity3d.Ads.Purchasing.IPurchasing> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).OnGetPurchasingVersion ();
		}
#pragma warning restore 0169

		IntPtr id_onGetPurchasingVersion;
		public void OnGetPurchasingVersion ()
		{
			if (id_onGetPurchasingVersion == IntPtr.Zero)
				id_onGetPurchasingVersion = JNIEnv.GetMethodID (class_ref, "onGetPurchasingVersion", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onGetPurchasingVersion);
		}

		static Delegate cb_onInitializePurchasing;
#pragma warning disable 0169
		static Delegate GetOnInitializePurchasingHandler ()
		{
			if (cb_onInitializePurchasing == null)
				cb_onInitializePurchasing = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnInitializePurchasing);
			return cb_onInitializePurchasing;
		}

		static void n_OnInitializePurchasing (IntPtr jnienv, IntPtr native__this)
		{
			global::Java.Lang.Object.GetObject<Com.Unity3d.Ads.Purchasing.IPurchasing> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).OnInitializePurchasing ();
		}
#pragma warning restore 0169

		IntPtr id_onInitializePurchasing;
		public void OnInitializePurchasing ()
		{
			if (id_onInitializePurchasing == IntPtr.Zero)
				id_onInitializePurchasing = JNIEnv.GetMethodID (class_ref, "onInitializePurchasing", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onInitializePurchasing);
		}

		static Delegate cb_onPurchasingCommand_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPurchasingCommand_Ljava_lang_String_Handler ()
		{
			if (cb_onPurchasingCommand_Ljava_lang_String_ == null)
				cb_onPurchasingCommand_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnPurchasingCommand_Ljava_lang_String_);
			return cb_onPurchasingCommand_Ljava_lang_String_;
		}

		/// <summary>
		/// The Java string argument is copied into a managed string without taking ownership of
		/// native_p0, because the reference belongs to the calling Java frame.
		/// </summary>
		static void n_OnPurchasingCommand_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Java.Lang.Object.GetObject<Com.Unity3d.Ads.Purchasing.IPurchasing> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).OnPurchasingCommand (JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer));
		}
#pragma warning restore 0169

		IntPtr id_onPurchasingCommand_Ljava_lang_String_;
		public unsafe void OnPurchasingCommand (string p0)
		{
			if (id_onPurchasingCommand_Ljava_lang_String_ == IntPtr.Zero)
				id_onPurchasingCommand_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onPurchasingCommand", "(Ljava/lang/String;)V");
			// Converts p0 into a new Java string local reference and passes it as the single
			// JValue argument. The reference is deleted after the call returns.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onPurchasingCommand_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		/// <summary>
		/// Resolved once when the type is initialized. Only Validate reads it, to test instances
		/// against the interface itself.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/unity3d/ads/purchasing/IPurchasing");
	}
}
