/*
 * Exposes the Java enum com/unity3d/ads/sensorinfo/SensorInfoError to managed code. It offers its
 * single constant ACCELEROMETER_DATA_NOT_AVAILABLE plus the enum's valueOf and values methods. The
 * class reference and each field and method ID are looked up on first use and cached in static
 * fields. Every access still calls into Java and wraps the returned local reference.
 */
using System;
using Android.Runtime;

namespace Com.Unity3d.Ads.Sensorinfo {
	[global::Android.Runtime.Register ("com/unity3d/ads/sensorinfo/SensorInfoError", DoNotGenerateAcw=true)]
	public sealed class SensorInfoError : global::Java.Lang.Enum {
		/// <summary>
		/// Cache filled by the ref overload of FindClass. Every class_ref read goes through that
		/// call, which looks the class up only while the cache is unset.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/unity3d/ads/sensorinfo/SensorInfoError", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SensorInfoError); }
		}

		internal SensorInfoError (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr ACCELEROMETER_DATA_NOT_AVAILABLE_jfieldId;

		[global::Android.Runtime.Register ("ACCELEROMETER_DATA_NOT_AVAILABLE")]
		public static global::Com.Unity3d.Ads.Sensorinfo.SensorInfoError AccelerometerDataNotAvailable {
			get {
				// Only the field ID is cached. The constant itself is read from Java on each
				// access, and the returned local reference is handed to GetObject.
				if (ACCELEROMETER_DATA_NOT_AVAILABLE_jfieldId == IntPtr.Zero)
					ACCELEROMETER_DATA_NOT_AVAILABLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ACCELEROMETER_DATA_NOT_AVAILABLE", "Lcom/unity3d/ads/sensorinfo/SensorInfoError;");
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Sensorinfo.SensorInfoError> (JNIEnv.GetStaticObjectField (class_ref, ACCELEROMETER_DATA_NOT_AVAILABLE_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_valueOf_Ljava_lang_String_;
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/sensorinfo/SensorInfoError;", "")]
		public static unsafe global::Com.Unity3d.Ads.Sensorinfo.SensorInfoError ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/unity3d/ads/sensorinfo/SensorInfoError;");
			// The temporary Java string holding the constant name is deleted in finally whether or
			// not the call throws. Names that match no constant are rejected by the Java valueOf.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				return global::Java.Lang.Object.GetObject<global::Com.Unity3d.Ads.Sensorinfo.SensorInfoError> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		[global::Android.Runtime.Register ("values", "()[Lcom/unity3d/ads/sensorinfo/SensorInfoError;", "")]
		public static global::Com.Unity3d.Ads.Sensorinfo.SensorInfoError[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/unity3d/ads/sensorinfo/SensorInfoError;");
			// Converts the returned Java array into a managed SensorInfoError array, handing over
			// the array's local reference.
			return (global::Com.Unity3d.Ads.Sensorinfo.SensorInfoError[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Unity3d.Ads.Sensorinfo.SensorInfoError));
		}
	}
}
