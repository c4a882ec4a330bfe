/*
 * Reflection helpers that let a field and a property be handled alike. Lookup prefers a field, and
 * the wrapper picks the field path or the property path for each read and write by whether it
 * holds a FieldInfo.
 */
using System;
using System.Reflection;

namespace Ixtarex.Util
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class MoreReflection
    {
        /// <summary>
        /// A field or a property, read and written the same way.
        /// </summary>
        public class FieldOrProperty
        {
            public FieldOrProperty(MemberInfo memberInfo)
            {
                MemberInfo = memberInfo;
            }

            public MemberInfo MemberInfo { get; private set; }

            public Type Type
            {
                // A member that is neither a field nor a property fails the cast and throws
                // InvalidCastException.
                get { return (MemberInfo as FieldInfo)?.FieldType ?? ((PropertyInfo)MemberInfo).PropertyType; }
            }

            public object GetValue(object instance)
            {
                var field = MemberInfo as FieldInfo;
                return field != null ? field.GetValue(instance) : ((PropertyInfo)MemberInfo).GetValue(instance);
            }

            public void SetValue(object instance, object value)
            {
                var field = MemberInfo as FieldInfo;
                if (field != null)
                    field.SetValue(instance, value);
                else
                    ((PropertyInfo)MemberInfo).SetValue(instance, value);
            }
        }

        public static bool IsValueType(Type type)
        {
            // A null type counts as not a value type.
            return type != null && type.IsValueType;
        }

        /// <summary>
        /// The field, else the property, of that name; null when the type has neither.
        /// </summary>
        public static FieldOrProperty GetFieldOrProperty(this Type type, string name, BindingFlags bindingFlags)
        {
            // The same flags govern both lookups, and a miss on both returns null instead of
            // throwing.
            MemberInfo member = type.GetField(name, bindingFlags);
            if (member == null)
                member = type.GetProperty(name, bindingFlags);
            return member != null ? new FieldOrProperty(member) : null;
        }
    }
}
