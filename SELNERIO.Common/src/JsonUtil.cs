/*
 * Parses a JSON object into a string-keyed dictionary with Json.NET; nested objects and arrays
 * stay as Json.NET tokens.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

namespace SELNERIO.Common
{
    public class JsonUtil
    {
        public static Dictionary<string, object> getMetaDictionary(string json)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }
    }
}
