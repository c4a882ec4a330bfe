using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtarex.Util
{
    /// <summary>
    /// JSON helpers: loading a JSON object from text, and reading a value that may be missing or of
    /// another type without throwing.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Parses the text of one JSON object.
        /// </summary>
        public static JObject LoadObject(string json)
        {
            return JObject.Parse(json);
        }

        /// <summary>
        /// The value under key converted to T; defaultValue when the key is missing, holds null, or
        /// does not convert (a number reads as a string and a numeric string as a number).
        /// </summary>
        public static T SafeGet<T>(this JObject obj, string key, T defaultValue)
        {
            var token = obj?[key];
            if (token == null || token.Type == JTokenType.Null)
                return defaultValue;
            try
            {
                return token.ToObject<T>();
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is JsonException)
            {
                return defaultValue;
            }
        }

        public static string SafeGetString(this JObject obj, string key, string defaultValue)
        {
            return obj.SafeGet(key, defaultValue);
        }

        public static int SafeGetInt(this JObject obj, string key, int defaultValue)
        {
            return obj.SafeGet(key, defaultValue);
        }
    }
}
