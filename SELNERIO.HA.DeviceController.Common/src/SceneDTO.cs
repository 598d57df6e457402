/*
 * Holds a scene's names and flags, with its conditions and triggers stored as raw JSON strings,
 * and rebuilds typed lists from that JSON on demand. Each read of sceneConditions or sceneTriggers
 * parses the string again through readTypedList and returns a new list, so changes made to a
 * returned list are not written back to the raw string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace SELNERIO.HA.DeviceController.Common
{
    public class SceneDTO
    {
        public Guid sceneId { get; set; }
        public String sceneName { get; set; }
        public String scriptName { get; set; }
        public String scriptNamePost { get; set; }

        public String sceneConditionsRaw { get; set; }
        public String sceneTriggersRaw { get; set; }

        /// <summary>
        /// Serializers that honour IgnoreDataMember skip these computed lists, so only the raw
        /// strings are stored.
        /// </summary>
        [IgnoreDataMember]
        public List<SceneCondition> sceneConditions {
            get
            {
                // A null string gives an empty list, but JSON whose top level is null gives null
                // from readTypedList.
                if (sceneConditionsRaw == null)
                {
                    return new List<SceneCondition>();
                }
                else
                {
                    return readTypedList<SceneCondition>(sceneConditionsRaw ?? "", typeof(SceneCondition), typeof(SceneConditionTime), typeof(SceneConditionDevice), typeof(SceneConditionDayOfWeek));
                }
            }
        }

        [IgnoreDataMember]
        public List<SceneTrigger> sceneTriggers
        {
            get
            {
                if (sceneTriggersRaw == null)
                {
                    return new List<SceneTrigger>();
                }
                else
                {
                    return readTypedList<SceneTrigger>(sceneTriggersRaw ?? "", typeof(SceneTrigger), typeof(SceneTimeTrigger), typeof(SceneDeviceTrigger));
                }
            }
        }

        /// <summary>
        /// Parses JSON that carries embedded type names: the top level may be a bare array or a
        /// wrapper object holding the array under "$values", and each element's "$type" picks one
        /// of knownTypes.
        /// </summary>
        private static List<T> readTypedList<T>(String raw, params Type[] knownTypes)
        {
            JToken root = JsonConvert.DeserializeObject<JToken>(raw);
            if (root == null || root.Type == JTokenType.Null)
            {
                return null;
            }
            if (root.Type == JTokenType.Object)
            {
                root = root["$values"];
            }

            var list = new List<T>();
            // A top level that is neither null, an array, nor an object holding an array under
            // "$values" throws here.
            foreach (JToken item in (JArray)root)
            {
                JObject obj = item as JObject;
                if (obj == null)
                {
                    list.Add(item.ToObject<T>());
                    continue;
                }

                // Without "$type" the element becomes T itself; with it, the text before the first
                // comma (the full type name without its assembly) must equal the FullName of a
                // known type, or the whole read throws.
                Type type = typeof(T);
                JToken typeToken = obj["$type"];
                if (typeToken != null)
                {
                    String typeName = ((String)typeToken).Split(',')[0].Trim();
                    type = knownTypes.FirstOrDefault(t => t.FullName == typeName);
                    if (type == null)
                    {
                        throw new JsonSerializationException(String.Format("Type specified in JSON '{0}' is not supported.", (String)typeToken));
                    }
                    obj.Remove("$type");
                }
                list.Add((T)obj.ToObject(type));
            }
            return list;
        }

        public bool mobileVisible { get; set; }
        public bool enabled { get; set; }
    }
}
