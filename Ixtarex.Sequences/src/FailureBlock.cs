/*
 * A behaviour-tree leaf that ignores its input and context and always reports Failure on its out
 * connection. Its Name can be edited and is also its display text. Every assignment to Name
 * triggers NameChanged and OnChanged.
 */
using System.ComponentModel;

using Ixtarex.Engine.Math;
using Ixtarex.Util;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Leaf node of an behaviour tree. Returns failure.
    /// </summary>
    [SequenceBlock("Failure", "Behaviour Tree/Leaf")]
    public class FailureBlock : ActionBlock
    {
        public FailureBlock()
        {
            // Name is set after both connections exist. No handler can be subscribed yet, so only
            // OnChanged runs, with old value null and new value "Failure".
            InConnection = AddFlowInput("in");
            OutConnection = AddOutput("out");
            Name = "Failure";
        }

        private string name = (default(string));
        public event PropertyChangedEventHandler NameChanged;

        /// <summary>
        /// Raises NameChanged only when something is subscribed, then always calls OnChanged.
        /// </summary>
        protected virtual void OnNameChanged(string oldValue, string newValue)
        {
            if (NameChanged != null)
            {
                NameChanged(this, new PropertyChangedEventArgs(oldValue, newValue));
            }

            OnChanged();
        }

        public override RunResult Run(Connection input, IScriptContext context)
        {
            BehaviorTreeFlowResult flowResult = BehaviorTreeFlowResult.Failure;
            // activate is set and run is cleared, and the fixed Failure value is carried as the
            // flow result.
            return new RunResult(OutConnection, activate: true, run: false, flowResult: flowResult);
        }

        public override string Text
        {
            get { return Name; }
        }

        // Properties
        ////////////////////////////////////////////////////////

        [BlockProperty]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // There is no equality check, so assigning the same name again still sends both
                // notifications.
                string oldValue = name;
                name = value;
                OnNameChanged(oldValue, value);
            }
        }

        // Inputs
        ////////////////////////////////////////////////////////

        public Connection InConnection { get; private set; }

        // Outputs
        ////////////////////////////////////////////////////////

        public Connection OutConnection { get; private set; }
    }
}
