// Stand-in support for Anti-Cheat Toolkit's obscured types: Json.NET reads and writes them as plain values.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public class ObscuredJsonConverter : JsonConverter
    {
        private static readonly Random keys = new Random();

        internal static int NewKey()
        {
            lock (keys)
                return keys.Next(1, int.MaxValue);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredFloat)
                || objectType == typeof(ObscuredBool) || objectType == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObscuredInt i) writer.WriteValue((int)i);
            else if (value is ObscuredFloat f) writer.WriteValue((float)f);
            else if (value is ObscuredBool b) writer.WriteValue((bool)b);
            else writer.WriteValue((string)(ObscuredString)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            object v = reader.Value;
            bool none = reader.TokenType == JsonToken.Null || reader.TokenType == JsonToken.Undefined;
            if (objectType == typeof(ObscuredString)) return (ObscuredString)(none ? null : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            if (none) return Activator.CreateInstance(objectType);
            var c = System.Globalization.CultureInfo.InvariantCulture;
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(v, c);
            if (objectType == typeof(ObscuredFloat)) return (ObscuredFloat)Convert.ToSingle(v, c);
            return (ObscuredBool)Convert.ToBoolean(v, c);
        }
    }
}
