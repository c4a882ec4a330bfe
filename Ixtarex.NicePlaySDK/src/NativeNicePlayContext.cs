/*
 * Exposes one static boolean, IsAvailable, read from the native library on every access. The rest
 * of the class is the shared wrapper pattern: it optionally owns a native pointer, destroys it on
 * Dispose when owned, and only logs a warning from the finalizer. IsAvailable uses none of that
 * instance state.
 */
using System;
using System.Runtime.InteropServices;
using Ixtarex.Engine;
using Ixtarex.Plugins;
using Ixtarex.Templates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



/** @headerfile "NativeNicePlayContext.h" */
namespace Ixtarex.NicePlaySDK {
    /**
     * @header-path NativeNicePlayContext.h
     * @headerfile NativeNicePlayContext.h
     * @phref Ixtarex::NativeNicePlayContext
     */
    public class NativeNicePlayContext:IDisposable, INativeReference {
        [TemplateIgnore(true)]
        private IntPtr self = IntPtr.Zero;
        private bool disposed = false;
        private bool autoDestroy = true;
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeNicePlayContext_Destruct", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeNicePlayContext_Destruct(IntPtr self);
        /// <summary>
        /// U1 makes the marshaler read a one-byte native bool; default bool marshaling expects a
        /// four-byte value and would read bytes the native function never set.
        /// </summary>
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeNicePlayContext_GetIsAvailable", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool NativeNicePlayContext_GetIsAvailable();

        [TemplateIgnore(true)]
        IntPtr INativeReference.Self
        {
            get { return self; }
        }

        protected event Action Disposing;

        /// <summary>
        /// With autoDestroy false the wrapper never destroys the pointer, and the finalizer is
        /// suppressed so no warning appears.
        /// </summary>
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
                NativeNicePlayContext_Destruct(self);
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
          * @phref Ixtarex::NativeNicePlayContext::Dispose(void)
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
        /// Logs only; native memory is not released here.
        /// </summary>
        ~NativeNicePlayContext()
        {
            Console.WriteLine("WARNING: Object of type NativeNicePlayContext was not disposed");
        }

        /**
         * Native getter for NativeNicePlayContext_GetIsAvailable
         *
         * @phref Ixtarex::NativeNicePlayContext::IsAvailable(void)
         */
        static public bool IsAvailable {
            get {
                // Not cached: each read is a new native call, so two reads can return different
                // values.
                return NativeNicePlayContext_GetIsAvailable();
            }
        }
    }
}
