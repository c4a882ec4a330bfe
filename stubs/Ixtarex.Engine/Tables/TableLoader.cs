// Stand-in for the Ixtarex engine's table loader (not the engine's source): fills typed
// collections from Database tables. Each row becomes one element; each writable property or field
// reads the cell of the field its ColumnName gives, or of its own name, and an empty or missing
// cell leaves the member's default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixtarex.Engine.TableLoader
{
    /// <summary>A row that a keyed table stores under its Id.</summary>
    public interface GenericElement<K>
    {
        K Id { get; }
    }

    /// <summary>A typed collection filled from one table.</summary>
    public abstract class TableBase
    {
        /// <summary>Empties the collection, then fills it from the table.</summary>
        public void FillDataWithTable(Database.Table table)
        {
            Clear();
            FillDataWithTableImpl(table);
        }

        protected abstract void FillDataWithTableImpl(Database.Table table);

        public abstract void Clear();

        /// <summary>Builds one element of the given type from each row of the table.</summary>
        protected static IEnumerable<object> ReadRows(Type elementType, Database.Table table)
        {
            var members = elementType.GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => (x is PropertyInfo && ((PropertyInfo)x).CanWrite && ((PropertyInfo)x).GetIndexParameters().Length == 0) || (x is FieldInfo && !((FieldInfo)x).IsInitOnly))
                .ToList();
            foreach (var row in table.Rows)
            {
                var element = Activator.CreateInstance(elementType);
                foreach (var member in members)
                {
                    var column = member.GetCustomAttribute<ColumnNameAttribute>()?.Name ?? member.Name;
                    var index = table.GetFieldIndex(column);
                    if (index < 0 || row[index] == null)
                        continue;
                    var property = member as PropertyInfo;
                    var type = property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
                    object value = null;
                    if (!Database.TryConvert(type, row[index], ref value))
                    {
                        Log.Warning("table " + table.Name + ": '" + row[index] + "' is no " + type.Name + " for " + column);
                        continue;
                    }
                    if (property != null)
                        property.SetValue(element, value);
                    else
                        ((FieldInfo)member).SetValue(element, value);
                }
                yield return element;
            }
        }
    }

    /// <summary>Rows stored by their Id.</summary>
    public class GenericTable<K, V> : TableBase, IEnumerable<V>
    {
        public GenericTable() : this(null)
        {
        }

        protected GenericTable(IEqualityComparer<K> comparer)
        {
            Table = new Dictionary<K, V>(comparer ?? EqualityComparer<K>.Default);
        }

        public Dictionary<K, V> Table { get; private set; }

        /// <summary>The row of that id, or the default when there is none.</summary>
        public V this[K id]
        {
            get
            {
                V value;
                if (id == null || !Table.TryGetValue(id, out value))
                    return default(V);
                return value;
            }
        }

        public virtual void AddElement(object element)
        {
            Table[((GenericElement<K>)element).Id] = (V)element;
        }

        public override void Clear()
        {
            Table.Clear();
        }

        protected override void FillDataWithTableImpl(Database.Table table)
        {
            foreach (var element in ReadRows(typeof(V), table))
                AddElement(element);
        }

        public IEnumerator<V> GetEnumerator()
        {
            return Table.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Rows stored by a string Id, looked up without regard to case.</summary>
    public class CaseInsensitiveTable<V> : GenericTable<string, V>
    {
        public CaseInsensitiveTable() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>Rows kept in table order, without key lookup.</summary>
    public class GenericListTable<V> : TableBase, IEnumerable<V>
    {
        private readonly List<V> list = new List<V>();

        public override void Clear()
        {
            list.Clear();
        }

        protected override void FillDataWithTableImpl(Database.Table table)
        {
            list.AddRange(ReadRows(typeof(V), table).Cast<V>());
        }

        public IEnumerator<V> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Loads tables into their typed collections.</summary>
    public static class TableLoader
    {
        /// <summary>Makes the typed collection of one table.</summary>
        public static T LoadTable<T>(Database.Table table) where T : TableBase, new()
        {
            var result = new T();
            result.FillDataWithTable(table);
            return result;
        }
    }
}
