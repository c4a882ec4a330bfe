/*
 * Holds CRM components per user FedId and lets callers wait for one to appear. Components come in
 * and go out through the internal methods, and readers take the first component of the requested
 * type, at once or asynchronously. All dictionary access happens under a lock on userComponents.
 * componentAdded is a one-shot signal that every add completes and then replaces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Util;

namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// The CRM as one user sees it: the CRM components of each user entity (store, campaigns,
    /// ads…), found by the user's FedId. Without a FedId, the user is the one this CRM belongs to.
    /// </summary>
    public class Crm
    {
        private readonly Dictionary<string, List<object>> userComponents = new Dictionary<string, List<object>>();
        private TaskCompletionSource<bool> componentAdded = new TaskCompletionSource<bool>();

        public Crm(Session session, Credential credential)
        {
            Session = session;
            Credential = credential;
        }

        public Session Session { get; private set; }
        public Credential Credential { get; private set; }

        private string OwnFedId
        {
            // When Credential prints the same as Credential.Me, the session's credential stands in
            // for it.
            get { return (Credential.ToString() == Credential.Me.ToString() ? Session.Credential : Credential).ToString(); }
        }

        public T GetUserComponent<T>() where T : class
        {
            return GetUserComponent<T>(OwnFedId);
        }

        public T GetUserComponent<T>(string fedId) where T : class
        {
            lock (userComponents)
            {
                List<object> components;
                // A null or unknown FedId gives null. With several components of type T, the
                // earliest added wins.
                return fedId != null && userComponents.TryGetValue(fedId, out components) ? components.OfType<T>().FirstOrDefault() : null;
            }
        }

        public Task<T> GetUserComponentAsync<T>(CancellationToken ct) where T : class
        {
            return GetUserComponentAsync<T>(OwnFedId, ct);
        }

        public Task<T> GetUserComponentAsync<T>(Credential fedId, CancellationToken ct) where T : class
        {
            return GetUserComponentAsync<T>(fedId.ToString(), ct);
        }

        /// <summary>
        /// The user's component of type T, once the user entity has it.
        /// </summary>
        public async Task<T> GetUserComponentAsync<T>(string fedId, CancellationToken ct) where T : class
        {
            while (true)
            {
                // The signal is taken before the lookup, so a component added between the lookup
                // and the await still completes this task and is not missed.
                Task<bool> added;
                lock (userComponents)
                    added = componentAdded.Task;
                var component = GetUserComponent<T>(fedId);
                if (component != null)
                    return component;
                // Any add, for any user or type, completes the signal, so the loop looks again and
                // waits on the next signal until the wanted component appears.
                await added.WithCancellation(true, ct);
            }
        }

        /// <summary>
        /// A component of the user's entity joins the CRM.
        /// </summary>
        internal void AddUserComponent(string fedId, object component)
        {
            TaskCompletionSource<bool> added;
            lock (userComponents)
            {
                List<object> components;
                if (!userComponents.TryGetValue(fedId, out components))
                    userComponents[fedId] = components = new List<object>();
                components.Add(component);
                added = componentAdded;
                // The fresh source is swapped in under the lock, so each source is completed
                // exactly once. SetResult is called after the lock is released, so continuations
                // that run inline from it do not run while the lock is held.
                componentAdded = new TaskCompletionSource<bool>();
            }
            added.SetResult(true);
        }

        internal void RemoveUserComponent(string fedId, object component)
        {
            lock (userComponents)
            {
                List<object> components;
                // Removal raises no signal, and an emptied list stays in the dictionary.
                if (userComponents.TryGetValue(fedId, out components))
                    components.Remove(component);
            }
        }
    }
}
