/*
 * Exposes the NativeNicePlaySDK native library to managed code through Cdecl P/Invoke declarations
 * grouped into five wrapper classes. Each class carries the same handle scaffolding: a native
 * pointer set by InitSelf, released by CloseHandle through the class's own _Destruct export, and
 * exposed to the engine via INativeReference.Self. Most wrappers are static and forward their
 * arguments directly without touching any handle. Only NativeNotification holds a live handle: its
 * Instance property builds one object on first access, and its instance methods check that handle
 * for zero before each native call.
 */
namespace Ixtarex.NicePlaySDK
{

using System;
using System.Runtime.InteropServices;
using Ixtarex.Templates;

using Ixtarex.Logs;
using Ixtarex.Engine;

// Event
public  class NativeEvent : System.IDisposable, Ixtarex.Engine.INativeReference
{
	#region Pinvoke

	/// <summary>
	/// Native object pointer; zero means "no handle", which both CloseHandle and the
	/// instance-method checks rely on.
	/// </summary>
	[TemplateIgnore(true)]
	private System.IntPtr self = System.IntPtr.Zero;
	#endregion
	/// <summary>
	/// Raised from Dispose2 only on explicit disposal, and before CloseHandle runs, so handlers see
	/// the handle still set.
	/// </summary>
	protected event System.Action Disposing;
	/// <summary>
	/// When false, CloseHandle leaves the native object alone and InitSelf turns off the finalizer
	/// warning.
	/// </summary>
	private bool autoDestroy = true;
	
	/// <summary>
	/// Must run before any call that needs Self; an object that never calls it keeps a zero handle,
	/// so disposal skips the native destructor.
	/// </summary>
	protected void InitSelf(System.IntPtr _self, bool autoDestroy = true)
	{
		this.self = _self;
		this.autoDestroy = autoDestroy;

		if (!autoDestroy)
		{
			// A non-owned object has nothing to release, so its finalizer warning is switched off
			// at once.
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Destroys the native object at most once: zeroing self after _Destruct stops a second call
	/// from reaching the destructor. With autoDestroy false the pointer is neither destroyed nor
	/// cleared.
	/// </summary>
	private void CloseHandle()
	{
		if (self != System.IntPtr.Zero && autoDestroy)
		{
			
		NativeEvent_Destruct(self);
			self = System.IntPtr.Zero;
		}
	}

	#region Constructor

#endregion
	#region Destructor

	/// <summary>
	/// Each class binds its own _Destruct export; CloseHandle is its only caller.
	/// </summary>
	[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
	private static extern void NativeEvent_Destruct(System.IntPtr self);

  
	#endregion
#region Interface impl

    /// <summary>
    /// Hands the engine the raw pointer with no disposed check; it reads zero after an owned handle
    /// has been closed.
    /// </summary>
    [TemplateIgnore(true)]
    System.IntPtr INativeReference.Self
    {
		get { return self; }
    }

    /// <summary>
    /// Guards Dispose2 so the Disposing event and CloseHandle run once even if Dispose is called
    /// repeatedly.
    /// </summary>
    private bool disposed = false;
    void System.IDisposable.Dispose()
    {
		// This is the only call to Dispose2, and it passes true, so the Disposing event fires on
		// the first Dispose.
		Dispose2(true);
        // Disposal is finished, so the finalizer's warning would no longer apply.
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Routes through the explicit IDisposable implementation so both ways of disposing share one
    /// path.
    /// </summary>
    public void Dispose()
    {
		((System.IDisposable)this).Dispose();
    }

    /// <summary>
    /// The event is raised only when disposing is true, but the handle is closed in either case.
    /// </summary>
    protected virtual void Dispose2(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (Disposing != null)
                {
                    Disposing();
                }
            }
			// Runs regardless of disposing, so the owned native object is released on the first
			// Dispose2 call.
			CloseHandle();
            disposed = true;
        }
    }

    /// <summary>
    /// Only prints a warning; it calls neither Dispose2 nor CloseHandle.
    /// </summary>
    ~NativeEvent()
    {
        System.Console.WriteLine("WARNING: Object of type NativeEvent was not disposed");
    }


#endregion
#region Method Wrappers

/// <summary>
/// C exports cannot be overloaded, so each managed eventWith overload maps to its own entry point:
/// eventWith, eventWith0 and eventWith1.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventWith(string eventName);

/// <summary>
/// Static: no instance or handle is needed, so these calls work without ever constructing
/// NativeEvent.
/// </summary>
public static void eventWith(string eventName)
{
			
			NativeEvent_eventWith(eventName);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventWith0(string eventName,System.IntPtr parameters);

/// <summary>
/// parameters is an opaque native pointer passed through unchanged; this wrapper neither builds nor
/// frees it.
/// </summary>
public static void eventWith(string eventName,System.IntPtr parameters)
{
			
			NativeEvent_eventWith0(eventName,parameters);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventWith1(string eventName,double value,System.IntPtr parameters);

/// <summary>
/// Adds a double value between the name and the pointer, all forwarded to NativeEvent_eventWith1.
/// </summary>
public static void eventWith(string eventName,double value,System.IntPtr parameters)
{
			
			NativeEvent_eventWith1(eventName,value,parameters);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_uninstallevent(string data);

public static void uninstallevent(string data)
{
			
			NativeEvent_uninstallevent(data);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventGameStart(string serverID);

public static void eventGameStart(string serverID)
{
			
			NativeEvent_eventGameStart(serverID);
}

/// <summary>
/// U1 marshals the bool as a single byte, 1 for true and 0 for false, instead of the default
/// four-byte form.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventRoleCreate([MarshalAs(UnmanagedType.U1)]bool completionState);

public static void eventRoleCreate([MarshalAs(UnmanagedType.U1)]bool completionState)
{
			
			NativeEvent_eventRoleCreate(completionState);
}

/// <summary>
/// missionType and missionStatus are passed as raw ints; no range check happens on the managed
/// side.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventMission(int missionType,int missionStatus,string MissionID);

public static void eventMission(int missionType,int missionStatus,string MissionID)
{
			
			NativeEvent_eventMission(missionType,missionStatus,MissionID);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventLevelUp(int amount);

public static void eventLevelUp(int amount)
{
			
			NativeEvent_eventLevelUp(amount);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventExpUp(int amount);

public static void eventExpUp(int amount)
{
			
			NativeEvent_eventExpUp(amount);
}

/// <summary>
/// The real-money amount travels as a double beside an ISO 4217 currency name; both ints are
/// forwarded unchanged.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventGetStoreCoin(string iso4217_realCurrencyName,double realCurrencyAmount,int channelType,int currencyTotal);

public static void eventGetStoreCoin(string iso4217_realCurrencyName,double realCurrencyAmount,int channelType,int currencyTotal)
{
			
			NativeEvent_eventGetStoreCoin(iso4217_realCurrencyName,realCurrencyAmount,channelType,currencyTotal);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventGetGameCoin(int channelType,int totalAmount);

public static void eventGetGameCoin(int channelType,int totalAmount)
{
			
			NativeEvent_eventGetGameCoin(channelType,totalAmount);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventPurchaseItem(int currencyType,int purchaseAmount,string itemID);

public static void eventPurchaseItem(int currencyType,int purchaseAmount,string itemID)
{
			
			NativeEvent_eventPurchaseItem(currencyType,purchaseAmount,itemID);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventItemConsumed(string itemID,int itemAmount);

public static void eventItemConsumed(string itemID,int itemAmount)
{
			
			NativeEvent_eventItemConsumed(itemID,itemAmount);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventGameLogin();

public static void eventGameLogin()
{
			
			NativeEvent_eventGameLogin();
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventGameQuit();

public static void eventGameQuit()
{
			
			NativeEvent_eventGameQuit();
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventGamePause();

public static void eventGamePause()
{
			
			NativeEvent_eventGamePause();
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventGameResume();

public static void eventGameResume()
{
			
			NativeEvent_eventGameResume();
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventDailyCheck();

public static void eventDailyCheck()
{
			
			NativeEvent_eventDailyCheck();
}

/// <summary>
/// Same currency-name and double pairing as eventGetStoreCoin, with the obtained amount as an int.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeEvent_eventFirstPay(string iso4217_realCurrencyName,double realCurrencyAmount,int obtainedCurrencyAmount);

public static void eventFirstPay(string iso4217_realCurrencyName,double realCurrencyAmount,int obtainedCurrencyAmount)
{
			
			NativeEvent_eventFirstPay(iso4217_realCurrencyName,realCurrencyAmount,obtainedCurrencyAmount);
}
#endregion
}
// Notification
public  class NativeNotification : System.IDisposable, Ixtarex.Engine.INativeReference
{
	#region Pinvoke

	/// <summary>
	/// Holds the pointer obtained through InstancePtr; since autoDestroy is false for it,
	/// CloseHandle never clears it.
	/// </summary>
	[TemplateIgnore(true)]
	private System.IntPtr self = System.IntPtr.Zero;
	#endregion
	protected event System.Action Disposing;
	private bool autoDestroy = true;
	
	/// <summary>
	/// Same contract as in NativeEvent; here the private constructor is its only caller.
	/// </summary>
	protected void InitSelf(System.IntPtr _self, bool autoDestroy = true)
	{
		this.self = _self;
		this.autoDestroy = autoDestroy;

		if (!autoDestroy)
		{
			System.GC.SuppressFinalize(this);
		}
	}

	private void CloseHandle()
	{
		if (self != System.IntPtr.Zero && autoDestroy)
		{
			
		NativeNotification_Destruct(self);
			self = System.IntPtr.Zero;
		}
	}

	#region Constructor

	/// <summary>
	/// Private, so the Instance property is the only way to obtain an object.
	/// </summary>
	private NativeNotification()
	{
		// InstancePtr is read while self is still zero, so the native getter receives IntPtr.Zero
		// as its self argument and its result becomes the handle; false marks that handle as not
		// owned.
		InitSelf(InstancePtr, false);

	}

#endregion
	#region Destructor

	/// <summary>
	/// Not reached for objects built by the private constructor, because they pass autoDestroy
	/// false.
	/// </summary>
	[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
	private static extern void NativeNotification_Destruct(System.IntPtr self);

  
	#endregion
#region Interface impl

    [TemplateIgnore(true)]
    System.IntPtr INativeReference.Self
    {
		get { return self; }
    }

    /// <summary>
    /// For the singleton, Dispose only raises Disposing and sets this flag; self stays non-zero, so
    /// later method calls still pass their zero check.
    /// </summary>
    private bool disposed = false;
    void System.IDisposable.Dispose()
    {
		Dispose2(true);
        System.GC.SuppressFinalize(this);
    }

    public void Dispose()
    {
		((System.IDisposable)this).Dispose();
    }

    protected virtual void Dispose2(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (Disposing != null)
                {
                    Disposing();
                }
            }
			CloseHandle();
            disposed = true;
        }
    }

    /// <summary>
    /// InitSelf suppresses finalization for the singleton, so this warning does not appear for it.
    /// </summary>
    ~NativeNotification()
    {
        System.Console.WriteLine("WARNING: Object of type NativeNotification was not disposed");
    }


#endregion
#region Method Wrappers

/// <summary>
/// Takes a self argument even though it is the call that supplies self; see the constructor.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern System.IntPtr NativeNotification_GetInstancePtr(System.IntPtr self);

/// <summary>
/// Like the InstancePtr export, this getter is called without the zero-handle check the method
/// wrappers perform.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
[return: MarshalAs(UnmanagedType.U1)]
private static extern bool NativeNotification_GetIsInit(System.IntPtr self);

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeNotification_SetAPNSToken(System.IntPtr self,string deviceToken);

/// <summary>
/// Fetch the handle, log and throw if it is zero, then forward; every instance wrapper below
/// follows this order.
/// </summary>
public void SetAPNSToken(string deviceToken)
{
			INativeReference wrapped = this; System.IntPtr _self = wrapped.Self;
			if (_self == System.IntPtr.Zero)
			{
				// The exception is logged before it is thrown, so the failure is recorded even if
				// a caller catches it.
				Log.Error("NativeNotification", "Failed to call NativeNotification_SetAPNSToken. NativeNotification is disposed.", new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_SetAPNSToken. NativeNotification is disposed."));
				throw new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_SetAPNSToken. NativeNotification is disposed.");
			}
			
			NativeNotification_SetAPNSToken(_self,deviceToken);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeNotification_OnForeground(System.IntPtr self);

/// <summary>
/// Handle-checked forward like SetAPNSToken, with no arguments beyond the handle.
/// </summary>
public void OnForeground()
{
			INativeReference wrapped = this; System.IntPtr _self = wrapped.Self;
			if (_self == System.IntPtr.Zero)
			{
				Log.Error("NativeNotification", "Failed to call NativeNotification_OnForeground. NativeNotification is disposed.", new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_OnForeground. NativeNotification is disposed."));
				throw new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_OnForeground. NativeNotification is disposed.");
			}
			
			NativeNotification_OnForeground(_self);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeNotification_OnBackground(System.IntPtr self);

/// <summary>
/// Same pattern as OnForeground, calling the background export instead.
/// </summary>
public void OnBackground()
{
			INativeReference wrapped = this; System.IntPtr _self = wrapped.Self;
			if (_self == System.IntPtr.Zero)
			{
				Log.Error("NativeNotification", "Failed to call NativeNotification_OnBackground. NativeNotification is disposed.", new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_OnBackground. NativeNotification is disposed."));
				throw new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_OnBackground. NativeNotification is disposed.");
			}
			
			NativeNotification_OnBackground(_self);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeNotification_Init(System.IntPtr self);

/// <summary>
/// IsInit is not consulted before forwarding, so every Init call reaches the native side.
/// </summary>
public void Init()
{
			INativeReference wrapped = this; System.IntPtr _self = wrapped.Self;
			if (_self == System.IntPtr.Zero)
			{
				Log.Error("NativeNotification", "Failed to call NativeNotification_Init. NativeNotification is disposed.", new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_Init. NativeNotification is disposed."));
				throw new ObjectDisposedException("NativeNotification", "Failed to call NativeNotification_Init. NativeNotification is disposed.");
			}
			
			NativeNotification_Init(_self);
}
#endregion

#region Property Wrappers

public bool IsInit
{
			get
			{
				// Passes Self straight through, whether or not it is zero.
				var ___accessor_return = NativeNotification_GetIsInit(((INativeReference)this).Self);
				return (bool)___accessor_return;
			}
}

public System.IntPtr InstancePtr
{
			get
			{
				var ___accessor_return = NativeNotification_GetInstancePtr(((INativeReference)this).Self);
				return (System.IntPtr)___accessor_return;
			}
}
#endregion
		#region Static accessor
		/// <summary>
		/// Cached singleton; null until the first read of Instance.
		/// </summary>
		private static NativeNotification _Instance = null;
		public static NativeNotification Instance
		{
			get
			{
				// First access runs the private constructor, which fetches the native handle;
				// later reads return the cached object.
				if (_Instance == null)
				{
					_Instance = new NativeNotification();
				}
				return _Instance;
			}
		}
		#endregion
}
// NicePlay
public  class NativeRatings : System.IDisposable, Ixtarex.Engine.INativeReference
{
	#region Pinvoke

	/// <summary>
	/// Zero unless a subclass calls InitSelf; the static wrappers below do not use it.
	/// </summary>
	[TemplateIgnore(true)]
	private System.IntPtr self = System.IntPtr.Zero;
	#endregion
	protected event System.Action Disposing;
	private bool autoDestroy = true;
	
	protected void InitSelf(System.IntPtr _self, bool autoDestroy = true)
	{
		this.self = _self;
		this.autoDestroy = autoDestroy;

		if (!autoDestroy)
		{
			System.GC.SuppressFinalize(this);
		}
	}

	private void CloseHandle()
	{
		if (self != System.IntPtr.Zero && autoDestroy)
		{
			
		NativeRatings_Destruct(self);
			self = System.IntPtr.Zero;
		}
	}

	#region Constructor

#endregion
	#region Destructor

	[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
	private static extern void NativeRatings_Destruct(System.IntPtr self);

  
	#endregion
#region Interface impl

    [TemplateIgnore(true)]
    System.IntPtr INativeReference.Self
    {
		get { return self; }
    }

    private bool disposed = false;
    void System.IDisposable.Dispose()
    {
		Dispose2(true);
        System.GC.SuppressFinalize(this);
    }

    public void Dispose()
    {
		((System.IDisposable)this).Dispose();
    }

    protected virtual void Dispose2(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (Disposing != null)
                {
                    Disposing();
                }
            }
			CloseHandle();
            disposed = true;
        }
    }

    ~NativeRatings()
    {
        System.Console.WriteLine("WARNING: Object of type NativeRatings was not disposed");
    }


#endregion
#region Method Wrappers

/// <summary>
/// The delegate is marshalled to a native function pointer; the caller must keep it referenced
/// until the callback runs, since the marshaller only keeps it alive for the duration of the call.
/// </summary>
[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeRatings_showSupportMenu(long iid,[MarshalAs(UnmanagedType.U1)]bool directRender,System.IntPtr parameters,showSupportMenu_CompletionCallback completionCB);

/// <summary>
/// directRender is sent as a one-byte bool; the completion delegate receives a long iid and a
/// string result.
/// </summary>
public static void showSupportMenu(long iid,[MarshalAs(UnmanagedType.U1)]bool directRender,System.IntPtr parameters,showSupportMenu_CompletionCallback completionCB)
{
			
			NativeRatings_showSupportMenu(iid,directRender,parameters,completionCB);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeRatings_showSupportMenu0(long iid,string uid,string serverId,string role,[MarshalAs(UnmanagedType.U1)]bool directRender,showSupportMenu_CompletionCallback completionCB);

/// <summary>
/// Overload taking user, server and role strings instead of a parameters pointer; it binds to the
/// 0-suffixed export.
/// </summary>
public static void showSupportMenu(long iid,string uid,string serverId,string role,[MarshalAs(UnmanagedType.U1)]bool directRender,showSupportMenu_CompletionCallback completionCB)
{
			
			NativeRatings_showSupportMenu0(iid,uid,serverId,role,directRender,completionCB);
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeRatings_showRatingPrompt(long iid,string serverId,string role,[MarshalAs(UnmanagedType.U1)]bool landscape,showRatingPrompt_CompletionCallback completionCB);

/// <summary>
/// landscape is a one-byte bool like directRender; completion arrives through
/// showRatingPrompt_CompletionCallback.
/// </summary>
public static void showRatingPrompt(long iid,string serverId,string role,[MarshalAs(UnmanagedType.U1)]bool landscape,showRatingPrompt_CompletionCallback completionCB)
{
			
			NativeRatings_showRatingPrompt(iid,serverId,role,landscape,completionCB);
}

	/// <summary>
	/// Both callback types share the (long, string) shape but are separate delegate types, so one
	/// cannot be passed where the other is expected.
	/// </summary>
	public delegate void showSupportMenu_CompletionCallback(long iid,string result);
	
	public delegate void showRatingPrompt_CompletionCallback(long iid,string result);
#endregion
}
// Setting
public  class NativeSetting : System.IDisposable, Ixtarex.Engine.INativeReference
{
	#region Pinvoke

	[TemplateIgnore(true)]
	private System.IntPtr self = System.IntPtr.Zero;
	#endregion
	protected event System.Action Disposing;
	private bool autoDestroy = true;
	
	protected void InitSelf(System.IntPtr _self, bool autoDestroy = true)
	{
		this.self = _self;
		this.autoDestroy = autoDestroy;

		if (!autoDestroy)
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Identical to the other classes' CloseHandle except for the export it calls.
	/// </summary>
	private void CloseHandle()
	{
		if (self != System.IntPtr.Zero && autoDestroy)
		{
			
		NativeSetting_Destruct(self);
			self = System.IntPtr.Zero;
		}
	}

	#region Constructor

#endregion
	#region Destructor

	[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
	private static extern void NativeSetting_Destruct(System.IntPtr self);

  
	#endregion
#region Interface impl

    [TemplateIgnore(true)]
    System.IntPtr INativeReference.Self
    {
		get { return self; }
    }

    private bool disposed = false;
    void System.IDisposable.Dispose()
    {
		Dispose2(true);
        System.GC.SuppressFinalize(this);
    }

    public void Dispose()
    {
		((System.IDisposable)this).Dispose();
    }

    protected virtual void Dispose2(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (Disposing != null)
                {
                    Disposing();
                }
            }
			CloseHandle();
            disposed = true;
        }
    }

    ~NativeSetting()
    {
        System.Console.WriteLine("WARNING: Object of type NativeSetting was not disposed");
    }


#endregion
#region Method Wrappers

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeSetting_setWith(string appID,string apiKey,string appleId);

/// <summary>
/// Forwards the three identifiers in one native call; no null or empty check happens here.
/// </summary>
public static void setWith(string appID,string apiKey,string appleId)
{
			
			NativeSetting_setWith(appID,apiKey,appleId);
}
#endregion
}
// CPI
public  class NativeCPI : System.IDisposable, Ixtarex.Engine.INativeReference
{
	#region Pinvoke

	[TemplateIgnore(true)]
	private System.IntPtr self = System.IntPtr.Zero;
	#endregion
	protected event System.Action Disposing;
	private bool autoDestroy = true;
	
	protected void InitSelf(System.IntPtr _self, bool autoDestroy = true)
	{
		this.self = _self;
		this.autoDestroy = autoDestroy;

		if (!autoDestroy)
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// As elsewhere, a zero handle or a non-owned one makes this a no-op.
	/// </summary>
	private void CloseHandle()
	{
		if (self != System.IntPtr.Zero && autoDestroy)
		{
			
		NativeCPI_Destruct(self);
			self = System.IntPtr.Zero;
		}
	}

	#region Constructor

#endregion
	#region Destructor

	[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
	private static extern void NativeCPI_Destruct(System.IntPtr self);

  
	#endregion
#region Interface impl

    [TemplateIgnore(true)]
    System.IntPtr INativeReference.Self
    {
		get { return self; }
    }

    private bool disposed = false;
    void System.IDisposable.Dispose()
    {
		Dispose2(true);
        System.GC.SuppressFinalize(this);
    }

    public void Dispose()
    {
		((System.IDisposable)this).Dispose();
    }

    protected virtual void Dispose2(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (Disposing != null)
                {
                    Disposing();
                }
            }
			CloseHandle();
            disposed = true;
        }
    }

    ~NativeCPI()
    {
        System.Console.WriteLine("WARNING: Object of type NativeCPI was not disposed");
    }


#endregion
#region Method Wrappers

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeCPI_update();

/// <summary>
/// Parameterless static forward; nothing on the managed side is tracked between calls.
/// </summary>
public static void update()
{
			
			NativeCPI_update();
}

[DllImport("NativeNicePlaySDK", CallingConvention = CallingConvention.Cdecl)]
private static extern void NativeCPI_set113AppActiveWith(string key);

/// <summary>
/// key is forwarded as a string with no validation.
/// </summary>
public static void set113AppActiveWith(string key)
{
			
			NativeCPI_set113AppActiveWith(key);
}
#endregion
}

}
