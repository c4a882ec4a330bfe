// Stand-in for the Ixtarex engine's scripting block that sets a property of a component of the
// sequence's object (not the engine's source): the component by its type name, the property by
// its name, the value as the sequence file writes it.
using System.Globalization;
using System.Linq;
using Ixtarex.Engine;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Sets Property of the object's component named Component to Value, and succeeds; fails when
    /// the object has no such component.
    /// </summary>
    [SequenceBlock("Set property", "Scripting/Properties")]
    public class SetPropertyBlock : ActionBlock
    {
        public SetPropertyBlock()
        {
            InConnection = AddFlowInput("in");
            OutConnection = AddOutput("out");
        }

        [BlockProperty]
        public string Component { get; set; }

        [BlockProperty]
        public string Property { get; set; }

        [BlockProperty]
        public string Value { get; set; }

        public override RunResult Run(Connection input, IScriptContext context)
        {
            var gameObject = (GameObject)((SequenceComponent)context.GetScriptOwner()).GetGameObject();
            var component = gameObject.Components.FirstOrDefault(x => x.GetType().Name == Component);
            if (component != null)
            {
                var property = component.GetType().GetProperty(Property);
                property.SetValue(component, System.Convert.ChangeType(Value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            return new RunResult(OutConnection, activate: false, run: false, flowResult: component != null ? BehaviorTreeFlowResult.Success : BehaviorTreeFlowResult.Failure);
        }

        public Connection InConnection { get; private set; }

        public Connection OutConnection { get; private set; }
    }
}
