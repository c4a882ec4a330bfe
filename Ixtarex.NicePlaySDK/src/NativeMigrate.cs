/*
 * Starts a native migration call and reports its outcome as a static C# event. The static
 * constructor registers a single static handler with native code before any static member is used,
 * so migrate always finds the callback in place. When native code calls back with a JSON string,
 * the handler parses it into a MigrateResult and raises MigrateCallback for its subscribers.
 */
using System;
using System.Runtime.InteropServices;
using Ixtarex.Engine;
using Ixtarex.Plugins;
using Ixtarex.Templates;
using Ixtarex.Util;
using MonoTouch;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



/** @headerfile "NativeMigrate.h" */
namespace Ixtarex.NicePlaySDK {
    /**
     * @header-path NativeMigrate.h
     * @headerfile NativeMigrate.h
     * @phref Ixtarex::NativeMigrate
     */
    public class NativeMigrate:IDisposable, INativeReference {
        [TemplateIgnore(true)]
        private IntPtr self = IntPtr.Zero;
        private bool disposed = false;
        private bool autoDestroy = true;
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeMigrate_Destruct", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeMigrate_Destruct(IntPtr self);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeMigrate_migrate", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeMigrate_migrate(string uid, int level);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeMigrate_SetMigrateCallback_private", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeMigrate_SetMigrateCallback_private(migrateCallback callback);

        [TemplateIgnore(true)]
        IntPtr INativeReference.Self
        {
            get { return self; }
        }

        protected event Action Disposing;

        protected void InitSelf(IntPtr _self, bool autoDestroy = true)
        {
            this.self = _self;
            this.autoDestroy = autoDestroy;
            if (!autoDestroy)
                GC.SuppressFinalize(this);
        }

        private void CloseHandle()
        {
            if (self != IntPtr.Zero && autoDestroy)
            {
                NativeMigrate_Destruct(self);
                self = IntPtr.Zero;
            }
        }
        void IDisposable.Dispose()
        {
            Dispose2(true);
            GC.SuppressFinalize(this);
        }
        /**
          * Dispose. 
          *
          * @phref Ixtarex::NativeMigrate::Dispose(void)
          */
        public void Dispose()
        {
            (this as IDisposable).Dispose();
        }
        protected virtual void Dispose2(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    var handler = Disposing;
                    if (handler != null) handler();
                }
                CloseHandle();
                this.disposed = true;
            }
        }
        ~NativeMigrate()
        {
            Console.WriteLine("WARNING: Object of type NativeMigrate was not disposed");
        }

        /**
         * Native Method Wrapper for NativeMigrate_migrate
         *
         * @phref Ixtarex::NativeMigrate::migrate(std, int)
         */
        static public void migrate(string uid, int level)
        {
            NativeMigrate_migrate(uid, level);
        }

        /**
         * Native setter for NativeMigrate_SetMigrateCallback_private
         *
         * @phref Ixtarex::NativeMigrate::MigrateCallback_private(void)
         */
        static protected migrateCallback MigrateCallback_private {
            // Write-only, because no native getter is bound, so the registered delegate cannot be
            // read back.
            set {
                NativeMigrate_SetMigrateCallback_private(value);
            }
        }
        /// <summary>
        /// Held in a static readonly field so the delegate stays rooted while native code keeps its
        /// function pointer.
        /// </summary>
        private static readonly migrateCallback MigrateCallbackDelegate = MigrateCallbackHandler;

        /**
        * MigrateCallback event
        *
        * @phref Ixtarex::NativeMigrate::MigrateCallback(void)
        */
        static public event Action<MigrateResult> MigrateCallback;

        /// <summary>
        /// Static field initializers run before this body, so MigrateCallbackDelegate is already
        /// set when it is registered; the runtime runs this once, before the first use of any
        /// static member such as migrate.
        /// </summary>
        static NativeMigrate()
        {
            MigrateCallback_private = MigrateCallbackDelegate;
        }

        [MonoPInvokeCallback(typeof(migrateCallback))]
        private static void MigrateCallbackHandler(string result)
        {
            // The null-conditional call also skips evaluation of its argument, so with no
            // subscribers the JSON is not parsed at all.
            MigrateCallback?.Invoke(MigrateResult.FromJson(Ixtarex.Util.Json.LoadObject(result)));
        }

        public class MigrateResult
        {
            public int Status { get; }
            public string GameUID { get; }
            public string Token { get; }

            public bool IsSuccess
            {
                // Only a Status of exactly 1 counts as success; 0, the fallback for a missing
                // Status, and any other value do not.
                get { return Status == 1; }
            }
            public MigrateResult(int status, string gameuid = null, string token = null)
            {
                this.Status = status;
                this.GameUID = gameuid;
                this.Token = token;
            }
            public static MigrateResult FromJson(Newtonsoft.Json.Linq.JObject obj) {
                // Reads Status, NPGameUID and Token, passing 0 and null as the fallbacks; for
                // example {"Status":1,"NPGameUID":"g1"} gives Status 1, GameUID "g1", Token null
                // and IsSuccess true.
                return new MigrateResult(obj.SafeGetInt("Status", 0), obj.SafeGetString("NPGameUID", null), obj.SafeGetString("Token", null));
            }
        }

        public delegate void migrateCallback(/* const std::string & */String jsonResult);
    }
}
