// Stand-in for the engine's base of the CRM's user components (not the engine's source): a
// component of a user entity, known to the World's CRM under the user's FedId from its creation
// to its destruction. On start it runs Init, then InitAsync in the background.
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Util;

namespace Ixtarex.Engine
{
    public abstract class CrmBaseComponent : Component
    {
        private TaskCompletionSource<bool> propertyChanged = new TaskCompletionSource<bool>();

        /// <summary>The FedId of the user whose entity holds the component.</summary>
        public string FedId { get; set; }

        /// <summary>True when the user is the one signed in on this machine.</summary>
        public bool BelongsToLocalPlayer
        {
            get { return World != null && FedId == World.Authentication.Session.Credential.ToString(); }
        }

        protected override void OnCreate()
        {
            base.OnCreate();
            World.CRM.AddUserComponent(FedId, this);
        }

        public override void OnStart()
        {
            base.OnStart();
            Init();
            InitAsync(CancellationToken).FireAndForgetTask();
        }

        protected override void OnDestroy()
        {
            World.CRM.RemoveUserComponent(FedId, this);
            base.OnDestroy();
        }

        protected virtual void Init()
        {
        }

        protected virtual Task InitAsync(CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Waits until the named property's value satisfies predicate, and gives that value.
        /// </summary>
        public async Task<T> AwaitPredicate<T>(string propertyName, Func<T, bool> predicate, CancellationToken ct)
        {
            var property = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            while (true)
            {
                var changed = propertyChanged.Task;
                var value = (T)property.GetValue(this);
                if (predicate(value))
                    return value;
                await changed.WithCancellation(true, ct);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            Interlocked.Exchange(ref propertyChanged, new TaskCompletionSource<bool>()).SetResult(true);
        }
    }
}
