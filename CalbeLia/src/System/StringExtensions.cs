/*
 * Shared JSON serialisation helpers and null-tolerant string checks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace System
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Auto type-name handling writes a $type entry where the runtime type differs from the
        /// declared one, and reading with the same settings restores it, so derived types
        /// round-trip.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

		public static string ToJson(this object content)
		{
		    return JsonConvert.SerializeObject(content, JsonSerializerSettings);
        }

		public static T FromJson<T>(this string json)
		{
		    return JsonConvert.DeserializeObject<T>(json, JsonSerializerSettings);
        }

	    public static async Task<T> FromJsonAsync<T>(this Task<string> jsonTask)
	    {
            return (await jsonTask).FromJson<T>();
	    }

        public static bool IsTrimmedNullOrEmpty(this string value)
        {
            if (value == null) return true;
            // Whitespace-only text such as "  " trims to empty and counts as empty.
            return value.Trim().IsNullOrEmpty();
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return String.IsNullOrEmpty(value);
        }

		public static string Concat(this IEnumerable<string> values, string separator)
		{
			// A null sequence gives an empty string instead of throwing.
			if (values != null)
		    {
				return String.Join(separator, values);
		    }

		    return string.Empty;
        }
	}
}
