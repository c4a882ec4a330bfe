using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

namespace Game
{
    /// <summary>
    /// The live events of one player (its object is named by the player's FedId), as the CRM hands
    /// them to the game. The player's profile lists each operation in progress: a new one starts
    /// unprocessed, a known one keeps its points and takes the event's latest instance.
    /// </summary>
    [Component("Game Specific/MetaGame/Time Limited Events", false)]
    [KeepInHeadlessMode]
    public class GameTimeLimitedEventsComponent : TimeLimitedEventsComponent
    {
        /// <summary>
        /// The points of an operation whose result has not been processed yet.
        /// </summary>
        public const int OPERATION_NOT_PROCESSED = -1;

        protected override void OnCreate()
        {
            base.OnCreate();
            OnEventsReceived += (sender, e) => UpdateOperations();
            OnEventsFinished += (sender, e) => UpdateOperations();
        }

        private void UpdateOperations()
        {
            var profile = World.GetProfileComponent((Credential)GameObject.Name);
            if (profile == null)
                return;
            foreach (var operation in GetInProgressEvents<OperationEvent>())
            {
                var data = profile.GetOperation(operation.Id);
                if (data == null)
                    profile.Operations.Add(new OperationData(operation));
                else
                    data.OperationEvent = operation;
            }
        }
    }
}
