/*
 * Maps an input string to a registered key. Add with no pattern stores an exact-match entry; with
 * a pattern it stores a regex entry. Find tests entries until one matches and returns that entry's
 * key, or null when none match.
 */
namespace Game
{
    class KeySet {
        class StringEntry : IEntry {
            public string Key { get; private set; }
            public StringEntry(string key) {
                Key = key;
            }
            public virtual bool Compare(string value) {
                // string.Compare is case-sensitive and culture-aware; a result of 0 means equal.
                return string.Compare(Key, value) == 0;
            }
        }

        class RegexEntry : IEntry {
            public string Key { get; private set; }
            public System.Text.RegularExpressions.Regex Regex { get; private set; }
            public RegexEntry(string key, string regex = null) {
                Key = key;
                if(regex == null)
                    regex = key;
                Regex = new System.Text.RegularExpressions.Regex(regex);
            }
            public virtual bool Compare(string value) {
                var matches = Regex.Match(value);
                // Regex.Match is unanchored, so the pattern may match anywhere in the value. Empty
                // matches are rejected: pattern "a*" against "bbb" succeeds with length 0, so this
                // returns false.
                return matches.Success && matches.Length > 0;
            }
        }

        interface IEntry {
            bool Compare(string value);
            string Key { get; }
        }

        /// <summary>
        /// Entries use reference equality, so adding the same key twice stores two entries.
        /// </summary>
        System.Collections.Generic.HashSet<IEntry> entries = new System.Collections.Generic.HashSet<IEntry>();

        public void Add(string key, string regex = null) {
            if(regex == null)
                entries.Add(new StringEntry(key));
            else
                entries.Add(new RegexEntry(key, regex));
        }

        public string Find(string value) {
            string key = null;
            var iter = entries.GetEnumerator();
            // HashSet order is not defined, so when several entries match, which key is returned
            // is not fixed.
            while(key == null && iter.MoveNext()) {
                var entry = iter.Current;
                if(entry.Compare(value))
                    key = entry.Key;
            }
            return key;
        }
    }
}
