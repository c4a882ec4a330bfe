// Stand-in for the Ixtarex engine's Database (not the engine's source): the game's tables, read
// from the CSV files of Game/data (copied next to the program as data/). One file is one
// table: its name is the file name, its first line the field names, an empty cell reads null.
// As in a spreadsheet, a cell holding a whole number reads as an int, another number as a double.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Ixtarex.Engine
{
    public class Database
    {
        private static Database current;

        /// <summary>
        /// One table: its field names and its rows, one cell per field.
        /// </summary>
        public class Table
        {
            public Table(string name, string[] fields, List<object[]> rows)
            {
                Name = name;
                Fields = fields;
                Rows = rows;
            }

            public string Name { get; private set; }
            public string[] Fields { get; private set; }
            public List<object[]> Rows { get; private set; }

            /// <summary>The index of a field, or -1 when the table has no such field.</summary>
            public int GetFieldIndex(string field)
            {
                return Array.IndexOf(Fields, field);
            }
        }

        public Database(string folder)
        {
            Tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
            if (!Directory.Exists(folder))
                return;
            foreach (var path in Directory.GetFiles(folder, "*.csv"))
            {
                var lines = File.ReadAllLines(path).Where(x => x.Trim().Length > 0).ToList();
                var fields = lines[0].Split(',').Select(x => x.Trim()).ToArray();
                var rows = lines.Skip(1)
                    .Select(line => line.Split(',').Select(x => x.Trim()).Select(x => x.Length == 0 ? null : Cell(x)).ToArray())
                    .Select(cells => cells.Length < fields.Length ? cells.Concat(new object[fields.Length - cells.Length]).ToArray() : cells)
                    .ToList();
                var name = Path.GetFileNameWithoutExtension(path);
                Tables[name] = new Table(name, fields, rows);
            }
        }

        private static object Cell(string text)
        {
            int whole;
            double number;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                return whole;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            return text;
        }

        /// <summary>The game's database, read once from the data folder next to the program.</summary>
        public static Database Current
        {
            get { return current ?? (current = new Database(Path.Combine(AppContext.BaseDirectory, "data"))); }
        }

        public Dictionary<string, Table> Tables { get; private set; }

        /// <summary>Loads a table into its typed collection; null when there is no such table.</summary>
        public T GetTable<T>(string tableName) where T : TableLoader.TableBase, new()
        {
            Table table;
            if (string.IsNullOrEmpty(tableName) || !Tables.TryGetValue(tableName, out table))
                return null;
            return TableLoader.TableLoader.LoadTable<T>(table);
        }

        /// <summary>
        /// Converts a cell (or any value) to the given type: numbers are read with the invariant
        /// culture, enums by name, booleans from true/false, yes/no or 1/0. False when the value
        /// does not convert.
        /// </summary>
        public static bool TryConvert(Type type, object value, ref object result)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                result = null;
                return !underlying.IsValueType || underlying != type;
            }
            if (underlying.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            var text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            try
            {
                if (underlying == typeof(string))
                    result = text;
                else if (underlying.IsEnum)
                    result = Enum.Parse(underlying, text, true);
                else if (underlying == typeof(bool))
                {
                    var lower = text.ToLowerInvariant();
                    if (lower != "true" && lower != "false" && lower != "yes" && lower != "no" && lower != "1" && lower != "0")
                        return false;
                    result = lower == "true" || lower == "yes" || lower == "1";
                }
                else
                    result = Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }
    }
}
