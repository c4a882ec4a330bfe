/*
 * Applies one named modification to an int or float weapon property value: a percentage of the
 * running total, an added absolute amount, or a replacement. Apply takes the total by ref, so the
 * result of one call becomes the input of the next.
 */
using System;
using System.Globalization;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    internal class WeaponPropertyModifier
    {
        public enum ModifyAction
        {
            Percentage,
            Absolute,
            Replace
        }

        public readonly string Name;
        private readonly object value;
        private readonly ModifyAction action;

        public WeaponPropertyModifier(string name, object value, ModifyAction modifyAction)
        {
            Name = name;
            this.value = value;
            action = modifyAction;
        }

        public bool CanApplyTo(PropertyReference property)
        {
            return property.PropertyType == typeof (float) || property.PropertyType == typeof (int);
        }

        /// <summary>
        /// Does nothing when either value is null or any of the three conversions fails. Percentage
        /// values are converted to float, where 0.2 means plus 20 percent; other actions convert to
        /// the property's own type. Replace then stores the converted value directly.
        /// </summary>
        public void Apply(PropertyReference property, object baseValue, ref object totalValue)
        {
            if (baseValue != null && totalValue != null)
            {
                object convertedBaseValue = null;
                object convertedTotalValue = null;
                object convertedModifierValue = null;

                if (Database.TryConvert(property.PropertyType, baseValue, ref convertedBaseValue)
                    && Database.TryConvert(property.PropertyType, totalValue, ref convertedTotalValue)
                    && Database.TryConvert(action == ModifyAction.Percentage ? typeof(float) : property.PropertyType, value, ref convertedModifierValue))
                {
                    if (action == ModifyAction.Replace)
                    {
                        totalValue = convertedModifierValue;
                    }
                    else
                    {
                        // The arithmetic branch is chosen by the runtime type of the incoming
                        // totalValue; a value of any other type is left unchanged.
                        if (totalValue is float)
                        {
                            totalValue = Apply((float)convertedModifierValue, (float)convertedBaseValue, (float)convertedTotalValue);
                        }
                        else if (totalValue is int)
                        {
                            if (action == ModifyAction.Absolute)
                            {
                                // Absolute on an int converts the amount to int and picks the int
                                // overload; Percentage converts it to float and picks the rounding
                                // overload.
                                totalValue = Apply(Convert.ToInt32(convertedModifierValue, System.Globalization.CultureInfo.InvariantCulture), (int) convertedBaseValue, (int) convertedTotalValue);
                            }
                            else
                            {
                                totalValue = Apply(Convert.ToSingle(convertedModifierValue, System.Globalization.CultureInfo.InvariantCulture), (int) convertedBaseValue, (int) convertedTotalValue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Percentage scales the running total, not baseValue, so modifiers compound: 10 with +0.2
        /// gives 12, and a second +0.2 gives 14.4; Absolute 0.2 on 10 gives 10.2.
        /// </summary>
        private float Apply(float amount, float baseValue, float previousTotal)
        {
            if (action == ModifyAction.Absolute)
            {
                previousTotal += amount;
            }
            else
            {
                previousTotal += previousTotal * amount;
            }
            return previousTotal;
        }

        private int Apply(float amount, int baseValue, int previousTotal)
        {
            // Only reached for Percentage; the product is rounded to an int before it is added, so
            // 20 with 0.25 becomes 25.
            previousTotal += GameMath.RoundInt(previousTotal*amount);
            return previousTotal;
        }

        private int Apply(int amount, int baseValue, int previousTotal)
        {
            previousTotal += amount;
            return previousTotal;
        }
    }
}
