/*
 * Wraps a native authentication object from the NativeNicePlaySDK library as a single shared
 * instance and turns its four native callbacks into C# events. The private constructor runs on
 * first access to Instance. It fetches the native instance pointer, stores it without ownership,
 * and registers four static handler delegates with the native side. Set passes the three
 * credential strings, and Login or RefreshToken start a native call with a caller-chosen iid; when
 * native code invokes a handler, it forwards the iid and payload to whatever subscribers Instance
 * has at that moment. Each instance wrapper refuses to call native code while the stored pointer
 * is zero.
 */
using System;
using System.Runtime.InteropServices;
using Ixtarex.Engine;
using Ixtarex.Plugins;
using Ixtarex.Templates;
using MonoTouch;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



/** @headerfile "NativeAuthModel.h" */
namespace Ixtarex.NicePlaySDK {
    /**
     * @header-path NativeAuthModel.h
     * @headerfile NativeAuthModel.h
     * @phref Ixtarex::NativeAuthModel
     */
    public class NativeAuthModel:IDisposable, INativeReference {
        /// <summary>
        /// Native pointer handed to every instance-level native call; zero means there is no
        /// object, and the wrappers treat that as disposed.
        /// </summary>
        [TemplateIgnore(true)]
        private IntPtr self = IntPtr.Zero;
        private bool disposed = false;
        /// <summary>
        /// When false, CloseHandle leaves the native object alive and the pointer unchanged; the
        /// singleton is created this way.
        /// </summary>
        private bool autoDestroy = true;
        /// <summary>
        /// Each extern below binds to a Cdecl export of NativeNicePlaySDK, so the parameter types
        /// here must match the native signatures exactly.
        /// </summary>
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_Destruct", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_Destruct(IntPtr self);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_GetInstancePtr", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NativeAuthModel_GetInstancePtr(IntPtr self);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_Set", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_Set(IntPtr self, string appID, string apiKey, string appleId);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_SetLoginSuccessCallback", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_SetLoginSuccessCallback(IntPtr self, login_CompletionCallback completionCB);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_SetLoginErrorCallback", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_SetLoginErrorCallback(IntPtr self, login_FailureCallback failureCB);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_SetRefreshTokenSuccessCallback", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_SetRefreshTokenSuccessCallback(IntPtr self, refreshToken_CompletionCallback completionCB);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_SetRefreshTokenErrorCallback", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_SetRefreshTokenErrorCallback(IntPtr self, refreshToken_FailureCallback failureCB);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_Login", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_Login(IntPtr self, long iid);
        [DllImport("NativeNicePlaySDK", EntryPoint = "NativeAuthModel_RefreshToken", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeAuthModel_RefreshToken(IntPtr self, long iid);

        /// <summary>
        /// Explicit implementation that the wrapper methods and InstancePtr use to read the current
        /// pointer.
        /// </summary>
        [TemplateIgnore(true)]
        IntPtr INativeReference.Self
        {
            get { return self; }
        }

        /// <summary>
        /// Raised from Dispose2 only on an explicit Dispose, and before CloseHandle, so subscribers
        /// still see a live pointer.
        /// </summary>
        protected event Action Disposing;

        /// <summary>
        /// Stores the pointer and the ownership flag; with autoDestroy false it also suppresses the
        /// finalizer, so an object that never destroys native memory prints no warning.
        /// </summary>
        protected void InitSelf(IntPtr _self, bool autoDestroy = true)
        {
            this.self = _self;
            this.autoDestroy = autoDestroy;
            if (!autoDestroy)
                GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destroys the native object and zeroes the pointer only when this wrapper owns it;
        /// otherwise the pointer is kept, so for the singleton the wrappers keep working after
        /// Dispose.
        /// </summary>
        private void CloseHandle()
        {
            if (self != IntPtr.Zero && autoDestroy)
            {
                NativeAuthModel_Destruct(self);
                self = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Suppressing the finalizer after disposal keeps the not-disposed warning from being
        /// printed later.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose2(true);
            GC.SuppressFinalize(this);
        }
        /**
          * Dispose. 
          *
          * @phref Ixtarex::NativeAuthModel::Dispose(void)
          */
        public void Dispose()
        {
            (this as IDisposable).Dispose();
        }
        /// <summary>
        /// The disposed flag makes repeated calls do nothing: a second call skips both the
        /// Disposing handlers and CloseHandle.
        /// </summary>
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
        /// Only writes a warning; it neither calls Dispose2 nor destroys the native object.
        /// </summary>
        ~NativeAuthModel()
        {
            Console.WriteLine("WARNING: Object of type NativeAuthModel was not disposed");
        }

        /**
         * Native Method Wrapper for NativeAuthModel_Set
         *
         * @phref Ixtarex::NativeAuthModel::Set(std, std, std)
         */
        public void Set(string appID, string apiKey, string appleId)
        {
            // Reads the pointer through INativeReference and, if it is zero, logs and throws
            // ObjectDisposedException before any native call; each instance wrapper below opens
            // with the same guard.
            var self = (this as INativeReference).Self; if(self == IntPtr.Zero) { var err = new ObjectDisposedException("NativeAuthModel", "Failed to call NativeAuthModel_Set. NativeAuthModel is disposed."); Log.Error("NativeAuthModel", "Failed to call NativeAuthModel_Set. NativeAuthModel is disposed.", (Exception)err); throw err; }
            // A null string argument reaches native code as a null pointer.
            NativeAuthModel_Set(self, appID, apiKey, appleId);
        }

        /**
         * Native Method Wrapper for NativeAuthModel_SetLoginSuccessCallback
         *
         * @phref Ixtarex::NativeAuthModel::SetLoginSuccessCallback(Ixtarex::NativeAuthModel::login_CompletionCallback)
         */
        public void SetLoginSuccessCallback(login_CompletionCallback completionCB)
        {
            var self = (this as INativeReference).Self; if(self == IntPtr.Zero) { var err = new ObjectDisposedException("NativeAuthModel", "Failed to call NativeAuthModel_SetLoginSuccessCallback. NativeAuthModel is disposed."); Log.Error("NativeAuthModel", "Failed to call NativeAuthModel_SetLoginSuccessCallback. NativeAuthModel is disposed.", (Exception)err); throw err; }
            // The delegate passed here must stay reachable for as long as native code may call it;
            // the constructor meets this by passing the static readonly fields rather than new
            // delegates.
            NativeAuthModel_SetLoginSuccessCallback(self, completionCB);
        }

        /**
         * Native Method Wrapper for NativeAuthModel_SetLoginErrorCallback
         *
         * @phref Ixtarex::NativeAuthModel::SetLoginErrorCallback(Ixtarex::NativeAuthModel::login_FailureCallback)
         */
        public void SetLoginErrorCallback(login_FailureCallback failureCB)
        {
            var self = (this as INativeReference).Self; if(self == IntPtr.Zero) { var err = new ObjectDisposedException("NativeAuthModel", "Failed to call NativeAuthModel_SetLoginErrorCallback. NativeAuthModel is disposed."); Log.Error("NativeAuthModel", "Failed to call NativeAuthModel_SetLoginErrorCallback. NativeAuthModel is disposed.", (Exception)err); throw err; }
            NativeAuthModel_SetLoginErrorCallback(self, failureCB);
        }

        /**
         * Native Method Wrapper for NativeAuthModel_SetRefreshTokenSuccessCallback
         *
         * @phref Ixtarex::NativeAuthModel::SetRefreshTokenSuccessCallback(Ixtarex::NativeAuthModel::refreshToken_CompletionCallback)
         */
        public void SetRefreshTokenSuccessCallback(refreshToken_CompletionCallback completionCB)
        {
            var self = (this as INativeReference).Self; if(self == IntPtr.Zero) { var err = new ObjectDisposedException("NativeAuthModel", "Failed to call NativeAuthModel_SetRefreshTokenSuccessCallback. NativeAuthModel is disposed."); Log.Error("NativeAuthModel", "Failed to call NativeAuthModel_SetRefreshTokenSuccessCallback. NativeAuthModel is disposed.", (Exception)err); throw err; }
            NativeAuthModel_SetRefreshTokenSuccessCallback(self, completionCB);
        }

        /**
         * Native Method Wrapper for NativeAuthModel_SetRefreshTokenErrorCallback
         *
         * @phref Ixtarex::NativeAuthModel::SetRefreshTokenErrorCallback(Ixtarex::NativeAuthModel::refreshToken_FailureCallback)
         */
        public void SetRefreshTokenErrorCallback(refreshToken_FailureCallback failureCB)
        {
            var self = (this as INativeReference).Self; if(self == IntPtr.Zero) { var err = new ObjectDisposedException("NativeAuthModel", "Failed to call NativeAuthModel_SetRefreshTokenErrorCallback. NativeAuthModel is disposed."); Log.Error("NativeAuthModel", "Failed to call NativeAuthModel_SetRefreshTokenErrorCallback. NativeAuthModel is disposed.", (Exception)err); throw err; }
            NativeAuthModel_SetRefreshTokenErrorCallback(self, failureCB);
        }

        /**
         * Native Method Wrapper for NativeAuthModel_Login
         *
         * @phref Ixtarex::NativeAuthModel::Login(long int)
         */
        public void Login(long iid)
        {
            // Returns when the native call returns; results reach C# only through the registered
            // handlers, whose first argument is an iid that subscribers can compare with the value
            // passed here.
            var self = (this as INativeReference).Self; if(self == IntPtr.Zero) { var err = new ObjectDisposedException("NativeAuthModel", "Failed to call NativeAuthModel_Login. NativeAuthModel is disposed."); Log.Error("NativeAuthModel", "Failed to call NativeAuthModel_Login. NativeAuthModel is disposed.", (Exception)err); throw err; }
            NativeAuthModel_Login(self, iid);
        }

        /**
         * Native Method Wrapper for NativeAuthModel_RefreshToken
         *
         * @phref Ixtarex::NativeAuthModel::RefreshToken(long int)
         */
        public void RefreshToken(long iid)
        {
            var self = (this as INativeReference).Self; if(self == IntPtr.Zero) { var err = new ObjectDisposedException("NativeAuthModel", "Failed to call NativeAuthModel_RefreshToken. NativeAuthModel is disposed."); Log.Error("NativeAuthModel", "Failed to call NativeAuthModel_RefreshToken. NativeAuthModel is disposed.", (Exception)err); throw err; }
            NativeAuthModel_RefreshToken(self, iid);
        }

        /**
         * Native getter for NativeAuthModel_GetInstancePtr
         *
         * @phref Ixtarex::NativeAuthModel::InstancePtr(void)
         */
        public IntPtr InstancePtr {
            get {
                // Has no zero check: in the constructor it runs before InitSelf, while Self is
                // still IntPtr.Zero, so the native getter receives a zero pointer, and whatever it
                // returns becomes the stored pointer.
                return NativeAuthModel_GetInstancePtr((this as INativeReference).Self);
            }
        }
        public static NativeAuthModel Instance
        {
            get {
                // Created on first access and then cached; because Dispose never clears _Instance,
                // a disposed singleton keeps being returned.
                if (NativeAuthModel._Instance == null) {
                    NativeAuthModel._Instance = new NativeAuthModel();
                }
                return NativeAuthModel._Instance;
            }
        }
        private NativeAuthModel(){
            // Stores the pointer before the registrations below, because each Set...Callback
            // wrapper throws while the pointer is still zero.
            InitSelf(InstancePtr, false);
            // The static readonly delegates stay rooted for the life of the process, so the
            // garbage collector cannot free a delegate whose function pointer native code still
            // holds.
            SetLoginSuccessCallback(LoginSuccessDelegate);
            SetLoginErrorCallback(LoginErrorDelegate);
            SetRefreshTokenSuccessCallback(RefreshTokenSuccessDelegate);
            SetRefreshTokenErrorCallback(RefreshTokenErrorDelegate);
        }
        private static NativeAuthModel _Instance;

        /// <summary>
        /// Raised by the static handlers; with no subscribers, a native callback only produces a
        /// log line.
        /// </summary>
        public event login_CompletionCallback LoginSuccess;
        public event login_FailureCallback LoginError;
        public event refreshToken_CompletionCallback RefreshTokenSuccess;
        public event refreshToken_FailureCallback RefreshTokenError;

        /// <summary>
        /// The attribute marks a static method as callable from native code, which ahead-of-time
        /// compiled Mono targets such as iOS need for reverse P/Invoke; this is why the handlers
        /// are static and reach the events through Instance.
        /// </summary>
        [MonoPInvokeCallback(typeof(login_CompletionCallback))]
        private static void LoginSuccessHandler(Int64 iid, String resultJson)
        {
            Log.Info("NativeAuthModel > LoginSuccessHandler");
            // Reading Instance creates the singleton if it does not exist yet; the
            // null-conditional Invoke does nothing when there are no subscribers.
            Instance.LoginSuccess?.Invoke(iid, resultJson);
        }
        /// <summary>
        /// Initialized along with the other static fields before _Instance is first read, so the
        /// constructor always finds it set.
        /// </summary>
        private static readonly login_CompletionCallback LoginSuccessDelegate = new login_CompletionCallback(LoginSuccessHandler);

        [MonoPInvokeCallback(typeof(login_FailureCallback))]
        private static void LoginErrorHandler(Int64 iid, Int32 errorCode, String errorDescription)
        {
            Log.Info("NativeAuthModel > LoginErrorHandler");
            // iid, errorCode and errorDescription are forwarded unchanged, so the event receives
            // exactly what native code supplied.
            Instance.LoginError?.Invoke(iid, errorCode, errorDescription);
        }
        private static readonly login_FailureCallback LoginErrorDelegate = new login_FailureCallback(LoginErrorHandler);

        [MonoPInvokeCallback(typeof(refreshToken_CompletionCallback))]
        private static void RefreshTokenSuccessHandler(Int64 iid, String resultJson)
        {
            Log.Info("NativeAuthModel > refreshTokenSuccessHandler");
            Instance.RefreshTokenSuccess?.Invoke(iid, resultJson);
        }
        private static readonly refreshToken_CompletionCallback RefreshTokenSuccessDelegate = new refreshToken_CompletionCallback(RefreshTokenSuccessHandler);

        [MonoPInvokeCallback(typeof(refreshToken_FailureCallback))]
        private static void RefreshTokenErrorHandler(Int64 iid, Int32 errorCode, String errorDescription)
        {
            Log.Info("NativeAuthModel > refreshTokenErrorHandler");
            Instance.RefreshTokenError?.Invoke(iid, errorCode, errorDescription);
        }
        private static readonly refreshToken_FailureCallback RefreshTokenErrorDelegate = new refreshToken_FailureCallback(RefreshTokenErrorHandler);

        /// <summary>
        /// These four delegate signatures define how native callback arguments are marshaled into
        /// the handlers; a changed parameter type changes that marshaling and must match the native
        /// callback type.
        /// </summary>
        public delegate void login_CompletionCallback(/* const int64_t */Int64 iid, /* const std::string & */String resultJson);
        public delegate void login_FailureCallback(/* const int64_t */Int64 iid, /* const uint32_t */Int32 errorCode, /* const std::string & */String errorDescription);
        public delegate void refreshToken_CompletionCallback(/* const int64_t */Int64 iid, /* const std::string & */String resultJson);
        public delegate void refreshToken_FailureCallback(/* const int64_t */Int64 iid, /* const uint32_t */Int32 errorCode, /* const std::string & */String errorDescription);
    }
}
