using System;
using System.Collections.Generic;

namespace Ixtarex.Util
{
    /// <summary>
    /// An object that supplies named values that are not fields or properties of its class.
    /// </summary>
    public interface IPropertyProvider
    {
        object GetPropertyValue(string name);
        void SetPropertyValue(string name, object value);
        IEnumerable<Attribute> GetPropertyAttributes(string name);
        Type GetPropertyType(string name);

        /// <summary>True when every name that reflection does not find is the provider's.</summary>
        bool ProvidesAllUnknownProperties();
        bool HasProperty(string name);
    }

    /// <summary>
    /// Says whether a property accepts null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AllowNullAttribute : Attribute
    {
        public AllowNullAttribute(bool allow = true)
        {
            Allow = allow;
        }

        public bool Allow { get; private set; }
    }

    /// <summary>
    /// Says whether a property accepts an empty value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AllowEmptyAttribute : Attribute
    {
        public AllowEmptyAttribute(bool allow = true)
        {
            Allow = allow;
        }

        public bool Allow { get; private set; }
    }
}
