/*
 * Maps a JSON null to DateTime.MinValue on read, and writes DateTime.MinValue back as null, so a
 * missing date comes back as the same value after a round trip.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace AutoGRAPHMobile.Server
{
    public class CarDateTimeConverter : DateTimeConverterBase
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
                return DateTime.MinValue;
            else
                return (DateTime)reader.Value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if ((DateTime)value == DateTime.MinValue)
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteValue(value);
            }
        }
    }
}
