using Ixtarex.Engine.TableLoader;

namespace Game
{
    /// <summary>
    /// The specs of something a player completes (an assignment, a contract), keyed by Id.
    /// </summary>
    public class CompletionSpecs : GenericElement<string>
    {
        /// <summary>
        /// What a completion counts.
        /// </summary>
        public enum MainTracker
        {
            Null,
            OpenSession,
        }

        public string Id { get; set; }

        /// <summary>
        /// What the completion counts, and the count that completes it.
        /// </summary>
        public MainTracker TrackerMain { get; set; }
        public string TrackerAlt { get; set; }
        public int Parameter { get; set; }
    }
}
