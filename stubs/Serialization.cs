// Stand-in for UnityEngine's serialization: JsonUtility over public and [SerializeField] fields, the
// inspector attributes (no behaviour here) and ISerializationCallbackReceiver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class NonReorderableAttribute : Attribute { }
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(params Type[] types) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>
    /// Reads and writes public and [SerializeField] fields (backing fields of [field: SerializeField]
    /// properties too), nested serializable types, arrays, lists and enums (as numbers).
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => Write(obj).ToJsonString();

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) => Read(JsonNode.Parse(json), type, null);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Fill(objectToOverwrite, JsonNode.Parse(json).AsObject());

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(Object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute))) || field.IsDefined(typeof(SerializeField)))
                        yield return field;
        }

        /// <summary>
        /// Unlike Unity's JsonUtility, neither writing nor reading here ever calls
        /// OnBeforeSerialize or OnAfterDeserialize on an ISerializationCallbackReceiver.
        /// </summary>
        private static JsonNode Write(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case Enum:
                    return JsonValue.Create(Convert.ToInt32(value));
                case string or bool or int or float or double or long:
                    return JsonValue.Create(value);
                case IList list:
                    return new JsonArray(list.Cast<object>().Select(Write).ToArray());
            }
            var obj = new JsonObject();
            foreach (var field in Fields(value.GetType()))
                obj[field.Name] = Write(field.GetValue(value));
            return obj;
        }

        private static object Read(JsonNode node, Type type, object existing)
        {
            if (node == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum)
                return Enum.ToObject(type, node.GetValue<int>());
            if (node is JsonValue)
                return node.Deserialize(type);
            if (node is JsonArray array)
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = Array.CreateInstance(elementType, array.Count);
                for (int i = 0; i < array.Count; i++)
                    items.SetValue(Read(array[i], elementType, null), i);
                return type.IsArray ? items : Activator.CreateInstance(type, items);
            }
            var target = existing ?? Activator.CreateInstance(type, true);
            Fill(target, node.AsObject());
            return target;
        }

        private static void Fill(object target, JsonObject obj)
        {
            foreach (var field in Fields(target.GetType()))
                if (obj.TryGetPropertyValue(field.Name, out var node))
                    field.SetValue(target, Read(node, field.FieldType, field.FieldType.IsValueType ? null : field.GetValue(target)));
        }
    }
}
