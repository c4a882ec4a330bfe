/*
 * Describes a field, property, indexer or provider-supplied value, optionally chained to parent
 * references so that a path such as A.B.C can be read and written starting from a root object.
 * Reads go up the chain: each level asks its parent for the object it lives on and then reads its
 * own member there. Writes do the same, and where a parent's type is a value type they push the
 * changed copy back up the chain. When reflection finds no member, an Instance implementing
 * IPropertyProvider can supply the value instead. Lookups by type and name are memoized in a
 * shared static cache. The copy-style methods return new references with copied parent chains
 * instead of changing this one.
 */
using Ixtarex.Collections;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Ixtarex.Util
{
    [DebuggerDisplay("{FullName}")]
    public class PropertyReference
    {
        /// <summary>
        /// Shared by every static lookup and accessed under a lock on itself; entries are never
        /// removed.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, PropertyReference>> cache = new Dictionary<Type, Dictionary<string, PropertyReference>>();

        /// <summary>
        /// Resolves name on the runtime type of instance through the cache and reads the member
        /// directly on instance, ignoring any parent chain. A null instance throws on GetType. The
        /// cached reference has no Instance, so provider-supplied names are not reachable this way
        /// and reach the unresolved exception.
        /// </summary>
        public static object GetLocalValue(object instance, string name)
        {
            return GetCachedReference(instance.GetType(), name).GetLocalValue(instance);
        }

        /// <summary>
        /// Uses the same lookup as the static GetLocalValue but writes instead of reading. A name
        /// that does not resolve throws InvalidOperationException.
        /// </summary>
        public static void SetLocalValue(object instance, string name, object value)
        {
            GetCachedReference(instance.GetType(), name).SetLocalValue(instance, value);
        }

        /// <summary>
        /// Starts from the Instance stored on the topmost reference, so the chain needs a root
        /// built with an object, as FromNames does.
        /// </summary>
        public object GetValue()
        {
            return GetValue(Root.Instance);
        }

        /// <summary>
        /// Each level gets its containing object from its parent. For B with parent A, A is read on
        /// rootInstance and B is then read on that result. The intermediate object is stored in
        /// Instance, replacing whatever this reference held before.
        /// </summary>
        public object GetValue(object rootInstance)
        {
            if(!IsResolved)
                throw new InvalidOperationException("Property reference not resolved");

            // A parent that is present but unresolved leaves Instance unchanged, so the read uses
            // the previously stored object.
            if(Parent != null && Parent.IsResolved)
                Instance = Parent.GetValue(rootInstance);

            // The topmost reference reads straight from rootInstance.
            if(Parent == null)
                Instance = rootInstance;

            return GetLocalValue();
        }

        public void SetValue(object value)
        {
            SetValue(Root.Instance, value);
        }

        /// <summary>
        /// Gets the containing object from the parent chain and writes on it; a null container
        /// skips the local write. When the parent's type is a value type, the container arrived as
        /// a boxed copy, so the changed box is written back through Parent.SetValue, which repeats
        /// this step upward. Example: for Transform.Position.X with Position a struct, X is set on
        /// a boxed Position, then that box is assigned to Transform's Position. Without a resolved
        /// parent, the value goes directly onto rootInstance.
        /// </summary>
        public void SetValue(object rootInstance, object value)
        {
            if(!IsResolved)
                throw new InvalidOperationException("Property reference not resolved");

            if(Parent != null && Parent.IsResolved)
            {
                Instance = Parent.GetValue(rootInstance);
                if(Instance != null)
                    SetLocalValue(value);
                if(MoreReflection.IsValueType(Parent.PropertyType))
                    Parent.SetValue(rootInstance, Instance);
            }
            else
                SetLocalValue(rootInstance, value);
        }

        /// <summary>
        /// Reads on the stored Instance, which is set by a constructor, by WithInstance, or as a
        /// side effect of GetValue or SetValue.
        /// </summary>
        public object GetLocalValue()
        {
            return GetLocalValue(Instance);
        }

        /// <summary>
        /// Checks the provider first, then a property, then a field. An indexer receives Index as
        /// its single argument. A reference with none of these throws.
        /// </summary>
        public object GetLocalValue(object instance)
        {
            var provider = instance as IPropertyProvider;
            if(IsProvided)
                return provider.GetPropertyValue(Name);

            if(PropertyInfo != null)
                return GetProperty(PropertyInfo, instance, Index == null ? null : new object[] { Index });

            if(FieldInfo != null)
                return GetField(FieldInfo, instance);

            throw new InvalidOperationException("Property reference not resolved");
        }

        public void SetLocalValue(object value)
        {
            SetLocalValue(Instance, value);
        }

        /// <summary>
        /// PropertyProvider exists only while MemberInfo is null, so after the provider branch
        /// writes, the property and field branches cannot run. Without a provider, an unresolved
        /// reference throws before anything is written.
        /// </summary>
        public void SetLocalValue(object instance, object value)
        {
            var provider = instance as IPropertyProvider;
            if(IsProvided)
                provider.SetPropertyValue(Name, value);

            if(!IsResolved)
                throw new InvalidOperationException("Property reference not resolved");

            if(PropertyInfo != null)
                SetProperty(PropertyInfo, instance, value, Index == null ? null : new object[] { Index });

            if(FieldInfo != null)
                SetField(FieldInfo, instance, value);
        }

        static void SetProperty(PropertyInfo property, object instance, object value, object[] indexArray)
        {
            property.SetValue(instance, value, indexArray);
        }

        static object GetProperty(PropertyInfo property, object instance, object[] indexArray)
        {
            return property.GetValue(instance, indexArray);
        }

        static void SetField(FieldInfo field, object instance, object value)
        {
            field.SetValue(instance, value);
        }

        static object GetField(FieldInfo field, object instance)
        {
            return field.GetValue(instance);
        }

        /// <summary>
        /// Reflected members are queried directly, with inherit passed on. For provided properties,
        /// the provider's attribute list is filtered to instances of type or its subclasses. An
        /// unresolved reference yields an empty sequence, and a type that is not an Attribute
        /// throws ArgumentException first.
        /// </summary>
        public IEnumerable<Attribute> GetAttributes(Type type, bool inherit = true)
        {
            if(!typeof(Attribute).IsAssignableFrom(type))
                throw new ArgumentException(string.Format("Type '{0}' is not an Attribute.", type.Name), "type");

            if(PropertyInfo != null)
                return PropertyInfo.GetCustomAttributes(type, inherit).Cast<Attribute>();

            if(FieldInfo != null)
                return FieldInfo.GetCustomAttributes(type, inherit).Cast<Attribute>();
                
            if(IsProvided)
                return PropertyProvider.GetPropertyAttributes(Name).Where(x => type.IsAssignableFrom(x.GetType()));

            return Enumerable.Empty<Attribute>();
        }

        /// <summary>
        /// The cast cannot fail, because every attribute returned by GetAttributes is assignable to
        /// T.
        /// </summary>
        public IEnumerable<T> GetAttributes<T>(bool inherit = true)
            where T : Attribute
        {
            return GetAttributes(typeof (T), inherit).Cast<T>();
        }

        /// <summary>
        /// An attribute on the member itself, or in the provider's list for that name, overrides
        /// one on the property's type. The result needs three things: the member is publicly
        /// readable, or readable at all when marked browsable; it is not effectively non-browsable;
        /// and it is marked browsable or publicly writable. Example: a public getter with a private
        /// setter and no attributes gives false. Adding Browsable(true) on the member gives true,
        /// even when the type carries Browsable(false).
        /// </summary>
        public bool Browsable
        {
            get
            {
                // Find all attributes marked as browsable. Local takes precedence over global, so prefer a local definition.
                BrowsableAttribute attributeLocal = null;
                BrowsableAttribute attributeGlobal = null;

                if (IsProvided)
                {
                    // SingleOrDefault throws if more than one BrowsableAttribute is found.
                    attributeLocal = PropertyProvider.GetPropertyAttributes(Name).OfType<BrowsableAttribute>().SingleOrDefault();
                    attributeGlobal = (BrowsableAttribute)PropertyProvider.GetPropertyType(Name).GetCustomAttributes(typeof(BrowsableAttribute), true).SingleOrDefault();
                }
                else
                {
                    // A reflected reference that has not resolved is never browsable.
                    if (MemberInfo == null || PropertyType == null)
                        return false;


                    // Local takes precedence over global
                    attributeLocal = (BrowsableAttribute)MemberInfo.GetCustomAttributes(typeof(BrowsableAttribute), true).SingleOrDefault();
                    attributeGlobal = (BrowsableAttribute)PropertyType.GetCustomAttributes(typeof(BrowsableAttribute), true).SingleOrDefault();
                }

                // Calculate valid state... can be browsable (or not), can be unspecified (null)
                bool globalIsBrowsable = attributeGlobal != null && attributeGlobal.Browsable;
                bool globalIsNotBrowsable = attributeGlobal != null && !attributeGlobal.Browsable;
                bool localIsBrowsable = attributeLocal != null && attributeLocal.Browsable;
                bool localIsNotBrowsable = attributeLocal != null && !attributeLocal.Browsable;

                bool machinePropertyBrowsable = (globalIsBrowsable && !localIsNotBrowsable) || localIsBrowsable;
                bool machinePropertyNotBrowsable = (globalIsNotBrowsable && !localIsBrowsable) || localIsNotBrowsable;

                return (CanPublicRead || CanRead && machinePropertyBrowsable)
                    && !machinePropertyNotBrowsable
                    && (machinePropertyBrowsable || CanPublicWrite);
            }
        }

        /// <summary>
        /// The copy gets its own copied parent chain. The Instance and Index objects themselves are
        /// shared with the original.
        /// </summary>
        public static PropertyReference Copy(PropertyReference property)
        {
            return new PropertyReference(property);
        }

        /// <summary>
        /// Only the copy receives the new instance; this reference keeps its own.
        /// </summary>
        public PropertyReference WithInstance(object instance)
        {
            return new PropertyReference(this)
            {
                Instance = instance
            };
        }

        /// <summary>
        /// Returns a copy whose topmost reference gets a copy of root as its parent, which extends
        /// the chain upward. Neither this chain nor root is changed.
        /// </summary>
        public PropertyReference AttachToRoot(PropertyReference root)
        {
            return new PropertyReference(this, root);
        }

        /// <summary>
        /// The copy keeps Instance and Index but becomes a root, so GetValue() then starts from its
        /// own Instance.
        /// </summary>
        public PropertyReference DetatchParent()
        {
            return new PropertyReference(this)
            {
                Parent = null
            };
        }

        /// <summary>
        /// Returns the shared cached reference itself, not a copy. Use Copy or WithInstance to get
        /// one that carries its own state.
        /// </summary>
        public static PropertyReference FromName(Type type, string name)
        {
            return GetCachedReference(type, name);
        }

        /// <summary>
        /// Builds a chain one name at a time. The first name resolves on root's runtime type, with
        /// root as Instance. Each later name resolves on the previous member's declared type and is
        /// attached below it, so members that exist only on a derived runtime type are not found.
        /// For names A and B, the result is B with parent A, and GetValue() reads root.A.B. Any
        /// name that fails to resolve makes the method return null, and an empty sequence throws
        /// from First.
        /// </summary>
        public static PropertyReference FromNames(object root, IEnumerable<string> names)
        {
            var property = new PropertyReference(root, names.First());
            if(!property.IsResolved)
                return null;

            foreach(var next in names.Skip(1))
            {
                var sub = new PropertyReference(property.PropertyType, next);
                if(!sub.IsResolved)
                    return null;
                property = sub.AttachToRoot(property);
            }

            return property;
        }

        /// <summary>
        /// The parent chain is copied recursively, so the copy shares no PropertyReference objects
        /// with the source. The root is attached only after that copy, because Root walks the new
        /// chain to find its top.
        /// </summary>
        PropertyReference(PropertyReference property, PropertyReference root = null)
        {
            MemberInfo = property.MemberInfo;
            Instance = property.Instance;
            Index = property.Index;
            Name = property.Name;

            if(property.Parent != null)
                Parent = new PropertyReference(property.Parent);

            if(root != null)
                Root.Parent = new PropertyReference(root);
        }

        /// <summary>
        /// The name is taken from memberInfo, so memberInfo must not be null. The parent is copied,
        /// not shared.
        /// </summary>
        public PropertyReference(object instance, MemberInfo memberInfo, object index = null, PropertyReference parent = null)
        {
            Instance = instance;
            MemberInfo = memberInfo;
            Name = memberInfo.Name;
            Index = index;

            if(parent != null)
                Parent = new PropertyReference(parent);
        }

        public PropertyReference()
        {}

        /// <summary>
        /// Resolves against instance's runtime type, and index's runtime type chooses the indexer
        /// overload. The chained constructor clears Instance, so it is set again here. A null
        /// instance gives no type and leaves the reference unresolved.
        /// </summary>
        public PropertyReference(object instance, string propertyName, object index = null, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            : this(instance == null ? null : instance.GetType(), propertyName, index == null ? null : index.GetType(), bindingFlags)
        {
            Instance = instance;
            Index = index;
        }

        /// <summary>
        /// With an index type, the member is an indexer chosen by its parameter types; otherwise a
        /// plain field or property of that name is looked up. A null type, or a name that is not
        /// found, leaves MemberInfo null. The reference then resolves only if a provider Instance
        /// is set on it.
        /// </summary>
        public PropertyReference(Type type, string propertyName, Type indexType = null, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        {
            Instance = null;
            Name = propertyName;
            MemberInfo = null;
            if(type != null)
            {
                if(indexType != null)
                    MemberInfo = GetIndexedProperty(type, propertyName, new[] { indexType }, bindingFlags);
                else
                    MemberInfo = MoreReflection.GetFieldOrProperty(type, propertyName, bindingFlags)?.MemberInfo;
            }
        }

        /// <summary>
        /// An empty or null name means the type's default member, taken from its
        /// DefaultMemberAttribute; First throws if the type has none. Among the properties with
        /// that name, the default binder picks the one whose index parameters accept indexTypes.
        /// </summary>
        PropertyInfo GetIndexedProperty(Type type, string propertyName, Type[] indexTypes, BindingFlags bindingFlags)
        {
            if(string.IsNullOrEmpty(propertyName))
            {
                // Get default member
                var defaultMemberAttribute = (DefaultMemberAttribute[])type.GetCustomAttributes(typeof(DefaultMemberAttribute), true);
                propertyName = defaultMemberAttribute.First().MemberName;
            }

            var matches = from p in type.GetProperties(bindingFlags)
                          where p.Name == propertyName
                          select p;
            return Type.DefaultBinder.SelectProperty(bindingFlags, matches.ToArray(), null, indexTypes, null);
        }

        /// <summary>
        /// Uses the same precedence as reading: provider type, then property type, then field type.
        /// Returns null when the reference is unresolved.
        /// </summary>
        public Type PropertyType
        {
            get
            {
                if(IsProvided)
                    return PropertyProvider.GetPropertyType(Name);

                if(PropertyInfo != null)
                    return PropertyInfo.PropertyType;

                if(FieldInfo != null)
                    return FieldInfo.FieldType;

                return null;
            }
        }

        /// <summary>
        /// Yields this reference first and then each ancestor up to the root. Parents below is the
        /// same walk without this reference. Both are evaluated lazily.
        /// </summary>
        public IEnumerable<PropertyReference> ParentsAndSelf
        {
            get
            {
                var p = this;
                while(p != null)
                {
                    yield return p;
                    p = p.Parent;
                }
            }
        }

        public IEnumerable<PropertyReference> Parents
        {
            get
            {
                var p = Parent;
                while(p != null)
                {
                    yield return p;
                    p = p.Parent;
                }
            }
        }

        /// <summary>
        /// Gets a boolean indicating if the current <see cref="PropertyReference"/> property or field can be read. Note that this returns true even for non-public getter.
        /// </summary>
        /// <value><c>true</c> if this instance can read; otherwise, <c>false</c>.</value>
        public bool CanRead
        {
            get
            {
                return (PropertyInfo != null && PropertyInfo.CanRead)
                    || (FieldInfo != null)
                    || IsProvided;
            }
        }

        /// <summary>
        /// Gets a boolean indicating if the current <see cref="PropertyReference"/> property or field can be written to.
        /// </summary>
        /// <value><c>true</c> if this instance can write; otherwise, <c>false</c>.</value>
        public bool CanWrite
        {
            get
            {
                // Read-only (IsInitOnly) fields are not writable. Provided properties count as
                // both readable and writable.
                return (PropertyInfo != null && PropertyInfo.CanWrite)
                    || (FieldInfo != null && !FieldInfo.IsInitOnly)
                    || IsProvided;
            }
        }

        /// <summary>
        /// Gets a boolean indicating if the current <see cref="PropertyReference"/> property or getter can be read publicly.
        /// </summary>
        /// <value><c>true</c> if this instance can read; otherwise, <c>false</c>.</value>
        public bool CanPublicRead
        {
            get
            {
                // GetGetMethod() with no arguments finds only a public getter. A property with a
                // private getter is therefore readable here but not publicly readable.
                return (PropertyInfo != null && PropertyInfo.CanRead && PropertyInfo.GetGetMethod() != null)
                    || (FieldInfo != null && FieldInfo.IsPublic)
                    || IsProvided;
            }
        }

        /// <summary>
        /// Gets a boolean indicating if the current <see cref="PropertyReference" /> property or setter can be written publicly.
        /// </summary>
        /// <value><c>true</c> if this instance can write; otherwise, <c>false</c>.</value>
        public bool CanPublicWrite
        {
            get
            {
                // GetSetMethod() with no arguments finds only a public setter, so a private setter
                // fails this check.
                return (PropertyInfo != null && PropertyInfo.CanWrite && PropertyInfo.GetSetMethod() != null)
                    || (FieldInfo != null && FieldInfo.IsPublic && !FieldInfo.IsInitOnly)
                    || IsProvided;
            }
        }

        /// <summary>
        /// Gets the description of the property.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                // Uses the first DescriptionAttribute found, inherited ones included, and returns
                // null when there is none.
                var attribute = this.GetAttributes<DescriptionAttribute>(/* inherit: */ true).FirstOrDefault();
                return (attribute != null) ? attribute.Description : null;
            }
        }

        /// <summary>
        /// Gets a boolean indicating whether <c>null</c> value is allowed for this property.
        /// </summary>
        public bool IsNullAllowed
        {
            get
            {
                // Non-nullable value types never accept null; reference types and nullable value
                // types accept it unless an AllowNull attribute says otherwise. PropertyType being
                // null, as for an unresolved reference, throws here.
                if(!PropertyType.IsValueType || Nullable.GetUnderlyingType(PropertyType) != null)
                {
                    var attribute = this.GetAttributes<AllowNullAttribute>(/* inherit: */ true).FirstOrDefault();
                    return (attribute != null) ? attribute.Allow : true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a boolean indicating whether <c>empty</c> value is allowed for this property.
        /// </summary>
        public bool IsEmptyAllowed
        {
            get
            {
                var attribute = this.GetAttributes<AllowEmptyAttribute>(/* inherit: */ true).FirstOrDefault();
                // Without an AllowEmpty attribute, empty values are allowed.
                return (attribute != null) ? attribute.Allow : true;
            }
        }

        #region static members

        /// <summary>
        /// Lists non-indexer properties followed by fields matching bindingFlags, each as an
        /// unbound reference with no instance or parent. The query is lazy, so each enumeration
        /// creates new references.
        /// </summary>
        public static IEnumerable<PropertyReference> FromType(Type type, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        {
            var properties = (from p in type.GetProperties(bindingFlags)
                              where p.GetIndexParameters().Length == 0
                              select new PropertyReference(null, p, null));

            var fields = from f in type.GetFields(bindingFlags)
                         select new PropertyReference(null, f, null);

            return properties.Concat(fields);
        }

        /// <summary>
        /// Creates the per-type dictionary and the reference on first request and returns the same
        /// object afterwards. Names that do not resolve are cached too, as unresolved references. A
        /// null name makes the dictionary lookup throw.
        /// </summary>
        static PropertyReference GetCachedReference(Type type, string name)
        {
            lock(cache)
            {
                Dictionary<string, PropertyReference> references;
                if(!cache.TryGetValue(type, out references))
                {
                    references = new Dictionary<string, PropertyReference>();
                    cache[type] = references;
                }

                PropertyReference property;
                if(!references.TryGetValue(name, out property))
                {
                    property = new PropertyReference(type, name, null, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    references[name] = property;
                }

                return property;
            }
        }

        #endregion

        public bool IsField
        {
            get { return FieldInfo != null; }
        }

        public bool IsProperty
        {
            get { return PropertyInfo != null; }
        }

        public bool IsProvided
        {
            // PropertyProvider is non-null only when no reflected member exists. This is therefore
            // true when Instance implements IPropertyProvider and the provider either claims every
            // unknown property or reports having this name.
            get { return PropertyProvider != null && ((PropertyProvider.ProvidesAllUnknownProperties() && MemberInfo == null) || PropertyProvider.HasProperty(Name)); }
        }

        public string Name { get; private set; }

        public string FullName
        {
            // Only the topmost reference contributes its Instance text. Example: B with index 3
            // under root A, whose Instance prints as obj, gives "obj.A.B[3]". A lone reference
            // with no instance gives just its name.
            get { return (Parent != null ? (Parent.FullName + ".") : (Instance != null ? (Instance.ToString() + ".") : "")) + Name + (Index != null ? "[" + Index.ToString() + "]" : ""); }
        }

        /// <summary>
        /// Follows Parent links recursively up to the reference that has no parent.
        /// </summary>
        public PropertyReference Root { get { return IsRoot ? this : Parent.Root; } }
        public PropertyInfo PropertyInfo { get { return MemberInfo as PropertyInfo; } }
        public FieldInfo FieldInfo { get { return MemberInfo as FieldInfo; } }
        public MemberInfo MemberInfo { get; private set; }
        public object Instance { get; private set; }
        public object Index { get; private set; }
        public PropertyReference Parent { get; private set; }
        public bool IsResolved { get { return MemberInfo != null || IsProvided; } }
        /// <summary>
        /// A reflected member always wins over a provider, because the provider is consulted only
        /// when MemberInfo is null.
        /// </summary>
        public IPropertyProvider PropertyProvider { get { return MemberInfo == null ? Instance as IPropertyProvider : null; } }
        public bool IsRoot { get { return Parent == null; } }
    }
}
