using System;
using Newtonsoft.Json.Linq;

namespace EltaTo
{
    /// <summary>
    /// Reads values from JSON by the "/a/b" paths that the configured mappings hold.
    /// </summary>
    public static class JObjectPathExtension
    {
        /// <summary>
        /// The token at the path, or null when the path is absent or holds another kind of token.
        /// </summary>
        public static T Get<T>(this JObject jObject, string path) where T : JToken
        {
            if (jObject == null || path == null)
                return null;

            JToken token = jObject;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                token = (token as JObject)?[part];
            }
            return token as T;
        }

        /// <summary>
        /// The value at the key or path converted to T, or default when it is missing or cannot be
        /// converted.
        /// </summary>
        public static T SafeGetValue<T>(this JObject jObject, string key)
        {
            try
            {
                var token = jObject.Get<JToken>(key);
                return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
