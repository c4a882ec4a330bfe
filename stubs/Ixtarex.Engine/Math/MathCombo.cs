// Stand-in for the Ixtarex engine's MathCombo (not the engine's source): a value made of a base
// value times every factor added; each factor is removed again through the handle Add gave.
using System.Collections.Generic;

namespace Ixtarex.Engine
{
    public class MathCombo
    {
        public struct Handle
        {
            public readonly int Id;

            public Handle(int id)
            {
                Id = id;
            }

            public bool Valid { get { return Id != 0; } }

            public static readonly Handle InvalidHandle = new Handle(0);
        }

        private readonly Dictionary<int, float> factors = new Dictionary<int, float>();
        private int lastId;

        public MathCombo(float baseValue = 1f)
        {
            BaseValue = baseValue;
        }

        public float BaseValue { get; set; }

        /// <summary>The base value times every factor.</summary>
        public float Value
        {
            get
            {
                var value = BaseValue;
                foreach (var factor in factors.Values)
                    value *= factor;
                return value;
            }
        }

        public Handle Add(float factor)
        {
            factors.Add(++lastId, factor);
            return new Handle(lastId);
        }

        public bool Remove(Handle handle)
        {
            return factors.Remove(handle.Id);
        }

        public static implicit operator float(MathCombo combo) { return combo.Value; }

        public override string ToString() { return Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}
