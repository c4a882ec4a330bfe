/*
 * Exposes the Java enum com.unity3d.ads.purchasing.PurchasingError to C# as a Java.Lang.Enum
 * wrapper driven entirely by JNI calls. Static members share class_ref for the Java class handle.
 * Each one caches its JNI method or field ID after the first lookup, then invokes Java and wraps
 * the result. ValueOf turns a constant name into its instance, Values returns all constants as a
 * managed array, and PurchaseInterfaceNull reads the one constant bound here.
 */
using System;
using Android.Runtime;

namespace Com.Unity3d.Ads.Purchasing
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.unity3d.ads.purchasing']/class[@name='PurchasingError']"
    [global::Android.Runtime.Register("com/unity3d/ads/purchasing/PurchasingError", DoNotGenerateAcw = true)]
    public sealed partial class PurchasingError : global::Java.Lang.Enum
    {
        /// <summary>
        /// Holds the Java class handle that FindClass stores through its ref parameter; "new" hides
        /// the inherited field with this name.
        /// </summary>
        internal static new IntPtr java_class_handle;
        /// <summary>
        /// Resolves the Java class that every method and field lookup below is made against.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/unity3d/ads/purchasing/PurchasingError", ref java_class_handle);
            }
        }

        /// <summary>
        /// Java class and managed type reported to the Java.Lang.Object base for this binding.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (PurchasingError); }
        }

        /// <summary>
        /// JNI method ID for valueOf, zero until ValueOf first runs.
        /// </summary>
        static IntPtr id_valueOf_Ljava_lang_String_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.unity3d.ads.purchasing']/class[@name='PurchasingError']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/purchasing/PurchasingError;", "")]
        public static unsafe global::Com.Unity3d.Ads.Purchasing.PurchasingError ValueOf (string p0)
        {
            if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
                id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/purchasing/PurchasingError;");
            // Creates a Java string local reference from the name, which the finally block deletes
            // even when the call throws.
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                // A name matching no constant makes Java's Enum.valueOf throw;
                // "PURCHASE_INTERFACE_NULL" yields that constant, and TransferLocalRef gives the
                // returned local reference to the wrapper.
                return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.PurchasingError> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static IntPtr id_values;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.unity3d.ads.purchasing']/class[@name='PurchasingError']/method[@name='values' and count(parameter)=0]"
        [Register ("values", "()[Lcom/unity3d/ads/purchasing/PurchasingError;", "")]
        public static unsafe global::Com.Unity3d.Ads.Purchasing.PurchasingError[] Values ()
        {
            if (id_values == IntPtr.Zero)
                id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/unity3d/ads/purchasing/PurchasingError;");
            // The Java array from values() is copied into a managed PurchasingError array, and
            // TransferLocalRef hands over the array's local reference.
            return (PurchasingError[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Unity3d.Ads.Purchasing.PurchasingError));
        }

        /// <summary>
        /// Used by the runtime to wrap an existing Java reference, with transfer describing how the
        /// handle's ownership is treated.
        /// </summary>
        internal PurchasingError (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        static IntPtr id_PURCHASE_INTERFACE_NULL;
        // Metadata.xml XPath field reference: path="/api/package[@name='com.unity3d.ads.purchasing']/class[@name='PurchasingError']/field[@name='PURCHASE_INTERFACE_NULL']"
        [Register ("PURCHASE_INTERFACE_NULL")]
        public static global::Com.Unity3d.Ads.Purchasing.PurchasingError PurchaseInterfaceNull {
            get {
                // The field ID is fetched only once, while every read calls into Java for the
                // static field and wraps the result.
                if (id_PURCHASE_INTERFACE_NULL == IntPtr.Zero)
                    id_PURCHASE_INTERFACE_NULL = JNIEnv.GetStaticFieldID (class_ref, "PURCHASE_INTERFACE_NULL", "Lcom/unity3d/ads/purchasing/PurchasingError;");
                return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Purchasing.PurchasingError> (JNIEnv.GetStaticObjectField (class_ref, id_PURCHASE_INTERFACE_NULL), JniHandleOwnership.TransferLocalRef);
            }
        }

    }
}
