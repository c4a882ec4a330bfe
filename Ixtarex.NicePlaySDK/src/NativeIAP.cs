/*
 * Exposes native in-app purchase functions from NativeNicePlaySDK as static C# wrappers that
 * forward their arguments unchanged to the native exports. initializeWith and buyProduct take
 * caller-supplied delegates that native code may invoke; these delegates carry an iid and, for
 * purchases, a reqId and a TransactionState. The static members never read the instance pointer,
 * so the disposal rules of the instance machinery do not affect them.
 */
using System;
using System.Runtime.InteropServices;
using Ixtarex.Engine;
using Ixtarex.Plugins;
using Ixtarex.Templates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



/** @headerfile "NativeIAP.h" */
namespace Ixtarex.NicePlaySDK {
    /**
     * @header-path NativeIAP.h
     * @headerfile NativeIAP.h
     * @phref Ixtarex::NativeIAP
     */
    public class NativeIAP:IDisposable, INativeReference {
        [TemplateIgnore(true)]
        private IntPtr self = IntPtr.Zero;
        private bool disposed = false;
        private bool autoDestroy = true;
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeIAP_Destruct", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeIAP_Destruct(IntPtr self);
        /// <summary>
        /// The completion and failure delegates are marshaled to function pointers, but the
        /// marshaler keeps a delegate alive only for the length of the call; the caller must keep
        /// its own reference for as long as native code may still invoke it.
        /// </summary>
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeIAP_initializeWith", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeIAP_initializeWith(long iid, string responseUID, string productIdentifiers, initializeWith_CompletionCallback completionCB, initializeWith_FailureCallback errorCB);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeIAP_GetErrorDomain", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeIAP_GetErrorDomain();
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeIAP_initialize", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeIAP_initialize(long iid, string serverId, string jsonParams, IntPtr iapStore);
        /// <summary>
        /// skproduct and iapStore are raw native pointers passed straight through; this class
        /// neither checks nor releases them.
        /// </summary>
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeIAP_buyProduct", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeIAP_buyProduct(long iid, long reqId, IntPtr skproduct, string serverId, string parameters, buyProduct_CompletionCallback completion, buyProduct_FailureCallback failure);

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
        /// Destroys the native object only if an owned pointer was stored, then zeroes it so a
        /// second call does nothing.
        /// </summary>
        private void CloseHandle()
        {
            if (self != IntPtr.Zero && autoDestroy)
            {
                NativeIAP_Destruct(self);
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
          * @phref Ixtarex::NativeIAP::Dispose(void)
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
        /// Only logs a warning; no native memory is released here.
        /// </summary>
        ~NativeIAP()
        {
            Console.WriteLine("WARNING: Object of type NativeIAP was not disposed");
        }

        /// <summary>
        /// An enum is marshaled as its underlying int, so these numbers are what native code sends
        /// to buyProduct_CompletionCallback; a native 3 arrives as Purchased and an 8 as
        /// UserCancel, so renumbering a member changes which state a native value maps to.
        /// </summary>
        public enum TransactionState
        {
            TradeIdCreating = 0,
            TradeIdCreated = 1,
            Purchasing = 2,
            Purchased = 3,
            Failed = 4,
            Restored = 5,
            ReceiptVerifying = 6,
            ReceiptVerified = 7,
            UserCancel = 8,
            NoBinding = 9,
        }
        /**
         * Native Method Wrapper for NativeIAP_initializeWith
         *
         * @phref Ixtarex::NativeIAP::initializeWith(long int, std, std, NativeIAP::initializeWith_CompletionCallback, NativeIAP::initializeWith_FailureCallback)
         */
        static public void initializeWith(long iid, string responseUID, string productIdentifiers, initializeWith_CompletionCallback completionCB, initializeWith_FailureCallback errorCB)
        {
            // Returns without waiting for a result; any outcome arrives only if native code calls
            // completionCB or errorCB.
            NativeIAP_initializeWith(iid, responseUID, productIdentifiers, completionCB, errorCB);
        }

        /**
         * Native Method Wrapper for NativeIAP_initialize
         *
         * @phref Ixtarex::NativeIAP::initialize(long int, std, std, IntPtr)
         */
        static public void initialize(long iid, string serverId, string jsonParams, IntPtr iapStore)
        {
            NativeIAP_initialize(iid, serverId, jsonParams, iapStore);
        }

        /**
         * Native Method Wrapper for NativeIAP_buyProduct
         *
         * @phref Ixtarex::NativeIAP::buyProduct(long int, long int, IntPtr, std, std, NativeIAP::buyProduct_CompletionCallback, NativeIAP::buyProduct_FailureCallback)
         */
        static public void buyProduct(long iid, long reqId, IntPtr skproduct, string serverId, string parameters, buyProduct_CompletionCallback completion, buyProduct_FailureCallback failure)
        {
            // Does no null check on the delegates, so a null delegate reaches native code as a
            // null function pointer.
            NativeIAP_buyProduct(iid, reqId, skproduct, serverId, parameters, completion, failure);
        }

        /**
         * Native getter for NativeIAP_GetErrorDomain
         *
         * @phref Ixtarex::NativeIAP::ErrorDomain(void)
         */
        static public int ErrorDomain {
            get {
                // Fetched from native code on every read; nothing is cached.
                return NativeIAP_GetErrorDomain();
            }
        }
        public delegate void initializeWith_CompletionCallback(/* const int64_t */long iid, /* const std::string & */string skProducts);
        public delegate void initializeWith_FailureCallback(/* const int64_t */long iid, /* const int64_t */long errorCode, /* const std::string & */string errorDescription);
        /// <summary>
        /// state is converted from the native integer by value, so a number outside the enum
        /// arrives as an unnamed TransactionState rather than raising an error.
        /// </summary>
        public delegate void buyProduct_CompletionCallback(/* const int64_t */long iid, /* const int64_t */long reqId, /* const Ixtarex::NativeIAP::TransactionState */NativeIAP.TransactionState state, /* const std::string & */string tradeId, /* const std::string & */string createOnOrderInfo);
        public delegate void buyProduct_FailureCallback(/* const int64_t */long iid, /* const int64_t */long reqId, /* const int64_t */long errorCode, /* const std::string & */string errorDescription);
    }
}
