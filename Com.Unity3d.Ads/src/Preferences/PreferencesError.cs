/*
 * Exposes the Java enum com.unity3d.ads.preferences.PreferencesError to C# as a Java.Lang.Enum
 * wrapper that reaches Java only through JNI. Each static member first resolves the Java class
 * through class_ref. It then looks up a JNI method or field ID on first use and keeps it in a
 * static field. Finally it calls into Java and wraps the returned reference as a managed object.
 * ValueOf maps a constant name to its instance, Values lists every constant, and CouldntGetValue
 * reads the single constant bound here.
 */
using System;
using Android.Runtime;

namespace Com.Unity3d.Ads.Preferences
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.unity3d.ads.preferences']/class[@name='PreferencesError']"
    [global::Android.Runtime.Register("com/unity3d/ads/preferences/PreferencesError", DoNotGenerateAcw = true)]
    public sealed partial class PreferencesError : global::Java.Lang.Enum
    {
        /// <summary>
        /// Java class handle that FindClass fills through its ref parameter so the lookup can be
        /// reused; "new" hides the base class's field of the same name.
        /// </summary>
        internal static new IntPtr java_class_handle;
        /// <summary>
        /// Every JNI call below goes through this property, so the class is resolved before any
        /// method or field ID is looked up.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/unity3d/ads/preferences/PreferencesError", ref java_class_handle);
            }
        }

        /// <summary>
        /// Reports the Java class and managed type this wrapper binds to the Java.Lang.Object base.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (PreferencesError); }
        }

        /// <summary>
        /// JNI method ID for valueOf, zero until the first ValueOf call looks it up.
        /// </summary>
        static IntPtr id_valueOf_Ljava_lang_String_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.unity3d.ads.preferences']/class[@name='PreferencesError']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/preferences/PreferencesError;", "")]
        public static unsafe global::Com.Unity3d.Ads.Preferences.PreferencesError ValueOf (string p0)
        {
            if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
                id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/preferences/PreferencesError;");
            // The managed string becomes a Java string local reference, and the finally block
            // frees it whether the call returns or throws.
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                // Java's Enum.valueOf throws for a name matching no constant; for
                // "COULDNT_GET_VALUE" it returns that constant, and TransferLocalRef hands the
                // returned local reference to the wrapper.
                return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Preferences.PreferencesError> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static IntPtr id_values;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.unity3d.ads.preferences']/class[@name='PreferencesError']/method[@name='values' and count(parameter)=0]"
        [Register ("values", "()[Lcom/unity3d/ads/preferences/PreferencesError;", "")]
        public static unsafe global::Com.Unity3d.Ads.Preferences.PreferencesError[] Values ()
        {
            if (id_values == IntPtr.Zero)
                id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/unity3d/ads/preferences/PreferencesError;");
            // Converts the Java array returned by values() into a managed PreferencesError array,
            // with TransferLocalRef passing ownership of the array's local reference.
            return (PreferencesError[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Unity3d.Ads.Preferences.PreferencesError));
        }

        /// <summary>
        /// Lets the runtime wrap an existing Java reference; transfer says how ownership of that
        /// handle is treated.
        /// </summary>
        internal PreferencesError (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        static IntPtr id_COULDNT_GET_VALUE;
        // Metadata.xml XPath field reference: path="/api/package[@name='com.unity3d.ads.preferences']/class[@name='PreferencesError']/field[@name='COULDNT_GET_VALUE']"
        [Register ("COULDNT_GET_VALUE")]
        public static global::Com.Unity3d.Ads.Preferences.PreferencesError CouldntGetValue {
            get {
                // The field ID is looked up only once, but each read still fetches the static
                // field from Java and wraps it anew.
                if (id_COULDNT_GET_VALUE == IntPtr.Zero)
                    id_COULDNT_GET_VALUE = JNIEnv.GetStaticFieldID (class_ref, "COULDNT_GET_VALUE", "Lcom/unity3d/ads/preferences/PreferencesError;");
                return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Preferences.PreferencesError> (JNIEnv.GetStaticObjectField (class_ref, id_COULDNT_GET_VALUE), JniHandleOwnership.TransferLocalRef);
            }
        }

    }
}
