// Stand-in for UnityJsonConverters (UnityJsonConverters): a Newtonsoft.Json converter writing Unity vectors as {"x":..,"y":..,"z":..}.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UnityJsonConverters
{
    public class VectorConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            Type t = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return t == typeof(Vector2) || t == typeof(Vector3);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            if (value is Vector2 v2)
            {
                writer.WritePropertyName("x"); writer.WriteValue(v2.x);
                writer.WritePropertyName("y"); writer.WriteValue(v2.y);
            }
            else if (value is Vector3 v3)
            {
                writer.WritePropertyName("x"); writer.WriteValue(v3.x);
                writer.WritePropertyName("y"); writer.WriteValue(v3.y);
                writer.WritePropertyName("z"); writer.WriteValue(v3.z);
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return Nullable.GetUnderlyingType(objectType) != null ? null : Activator.CreateInstance(objectType);
            JObject o = JObject.Load(reader);
            float x = (float?)o["x"] ?? 0, y = (float?)o["y"] ?? 0, z = (float?)o["z"] ?? 0;
            Type t = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return t == typeof(Vector2) ? (object)new Vector2(x, y) : new Vector3(x, y, z);
        }
    }
}
