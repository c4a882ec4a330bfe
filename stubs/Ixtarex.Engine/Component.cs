// Stand-in for the Ixtarex engine's Component (not the engine's source): the lifecycle the World
// drives, NotifySet, and the fast-access base members that generated tables fall back on.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ixtarex.Aspects;

namespace Ixtarex.Engine
{
    /// <summary>
    /// Names a component class and where it sits in the editor's component menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ComponentAttribute : Attribute
    {
        public ComponentAttribute(string path, bool synchronized = true)
        {
            Path = path;
            Synchronized = synchronized;
        }

        public string Path { get; private set; }
        public bool Synchronized { get; private set; }
        public bool KeepInHeadlessMode { get; set; } = true;
    }

    /// <summary>
    /// A behaviour attached to a GameObject. The World calls OnCreate once, then OnStart once the
    /// component is enabled on an active object, OnUpdate and OnPostUpdate each frame while it is
    /// enabled, OnStop when its object is disabled, and OnDestroy when its object is destroyed.
    /// Disabling the component itself only pauses its updates.
    /// </summary>
    public abstract partial class Component : IFastAccess
    {
        private bool enabled = true;

        internal bool IsCreated;
        internal bool IsStarted;
        internal bool IsDestroyed;

        public GameObject GameObject { get; internal set; }

        public World World { get { return GameObject?.World; } }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        /// <summary>True while the component is enabled and its object is active.</summary>
        public bool IsActive { get { return enabled && GameObject != null && GameObject.Active; } }

        public T GetComponent<T>() where T : class
        {
            return GameObject?.GetComponent<T>();
        }

        protected virtual void OnCreate() { }
        public virtual void OnStart() { }
        public virtual void OnUpdate() { }
        public virtual void OnPostUpdate() { }
        public virtual void OnStop() { }
        public virtual void OnActivate() { }
        public virtual void OnDeactivate() { }
        public virtual void OnEditorUpdate() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnPropertyChanged(string propertyName) { }

        /// <summary>
        /// Sets field to value and raises OnPropertyChanged when it changed.
        /// </summary>
        protected bool NotifySet<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            PropertyChanged?.Invoke(this, propertyName);
            return true;
        }

        internal void Create()
        {
            if (IsCreated)
                return;
            IsCreated = true;
            OnCreate();
            if (IsActive)
                OnActivate();
        }

        internal void Start()
        {
            if (IsStarted || IsDestroyed)
                return;
            Create();
            IsStarted = true;
            OnStart();
        }

        internal void Stop()
        {
            if (!IsStarted)
                return;
            IsStarted = false;
            OnStop();
        }

        internal void Destroy()
        {
            if (IsDestroyed)
                return;
            Stop();
            if (IsCreated && IsActive)
                OnDeactivate();
            IsDestroyed = true;
            // A component that holds a native object releases it as it is destroyed.
            (this as IDisposable)?.Dispose();
            if (IsCreated)
                OnDestroy();
        }

        internal void Activate(bool active)
        {
            if (active)
                OnActivate();
            else
                OnDeactivate();
        }

        /// <summary>
        /// Writes a member through its fast token; the base class has no member of its own.
        /// </summary>
        public virtual void SetFastValue(int token, int level, object value)
        {
            throw new FastAccessException(token);
        }

        /// <summary>
        /// Reads a member through its fast token; the base class has no member of its own.
        /// </summary>
        public virtual object GetFastValue(int token, int level)
        {
            throw new FastAccessException(token);
        }

        /// <summary>
        /// The generated name of SetFastValue that woven subclasses call.
        /// </summary>
        protected void __n93c51a8a61f0a7dde6eca4fe(int token, int level, object value)
        {
            SetFastValue(token, level, value);
        }

        /// <summary>
        /// The generated name of GetFastValue that woven subclasses call.
        /// </summary>
        protected object __n7e112281d370f3d69a0cd4d1(int token, int level)
        {
            return GetFastValue(token, level);
        }

        /// <summary>
        /// The token lookup that a generated table falls back on for members it does not hold:
        /// the base Component has no fast member, so the answer is 0 (no token).
        /// </summary>
        protected static int ckg(FastTokenKey fastTokenKey, int level)
        {
            return 0;
        }

        /// <summary>
        /// The same lookup as ckg under the name that the game's woven tables call.
        /// </summary>
        protected static int __ne3d4c169e652bd281002979e(FastTokenKey fastTokenKey, int level)
        {
            return ckg(fastTokenKey, level);
        }

        public override string ToString()
        {
            return GetType().Name + (GameObject != null ? " on " + GameObject.Name : "");
        }
    }
}
