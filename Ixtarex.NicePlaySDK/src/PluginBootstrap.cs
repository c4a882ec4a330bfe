/*
 * Starts and stops the native plugin layer of NativeNicePlaySDK through two static wrappers that
 * take no arguments. Boot and Stop forward directly to their native exports and never read this
 * object's pointer, so they can be called without creating an instance. The instance members
 * handle only optional ownership of a native pointer: Dispose destroys it once when owned, and the
 * finalizer just prints a warning.
 */
using System;
using System.Runtime.InteropServices;
using Ixtarex.Engine;
using Ixtarex.Plugins;
using Ixtarex.Templates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



/** @headerfile "PluginBootstrap.h" */
namespace Ixtarex.NicePlaySDK {
    /**
     * @header-path PluginBootstrap.h
     * @headerfile PluginBootstrap.h
     * @phref Ixtarex::PluginBootstrap
     */
    public class PluginBootstrap:IDisposable, INativeReference {
        [TemplateIgnore(true)]
        private IntPtr self = IntPtr.Zero;
        private bool disposed = false;
        private bool autoDestroy = true;
        [DllImport("NativeNicePlaySDK", EntryPoint = "PluginBootstrap_Destruct", CallingConvention = CallingConvention.Cdecl)]
        private static extern void PluginBootstrap_Destruct(IntPtr self);
        /// <summary>
        /// Both exports take nothing and return nothing, so C# code cannot tell whether they
        /// succeeded.
        /// </summary>
        [DllImport("NativeNicePlaySDK", EntryPoint = "PluginBootstrap_Boot", CallingConvention = CallingConvention.Cdecl)]
        private static extern void PluginBootstrap_Boot();
        [DllImport("NativeNicePlaySDK", EntryPoint = "PluginBootstrap_Stop", CallingConvention = CallingConvention.Cdecl)]
        private static extern void PluginBootstrap_Stop();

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

        /// <summary>
        /// Destroys the native object only when an owned pointer is stored, then zeroes it so a
        /// repeated call does nothing.
        /// </summary>
        private void CloseHandle()
        {
            if (self != IntPtr.Zero && autoDestroy)
            {
                PluginBootstrap_Destruct(self);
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
          * @phref Ixtarex::PluginBootstrap::Dispose(void)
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
        /// <summary>
        /// Only writes a warning; it does not destroy the native object.
        /// </summary>
        ~PluginBootstrap()
        {
            Console.WriteLine("WARNING: Object of type PluginBootstrap was not disposed");
        }

        /**
         * Native Method Wrapper for PluginBootstrap_Boot
         *
         * @phref Ixtarex::PluginBootstrap::Boot(void)
         */
        static public void Boot()
        {
            // Calls straight through with no state check, so any ordering between Boot and Stop is
            // left to the caller and native code.
            PluginBootstrap_Boot();
        }

        /**
         * Native Method Wrapper for PluginBootstrap_Stop
         *
         * @phref Ixtarex::PluginBootstrap::Stop(void)
         */
        static public void Stop()
        {
            PluginBootstrap_Stop();
        }
    }
}
