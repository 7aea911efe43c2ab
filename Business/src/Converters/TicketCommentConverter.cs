using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Business.Converters
{
    /// <summary>
    /// Reads a string and strips markdown-style links and images such as "![a](b)".
    /// </summary>
    public class TicketCommentConverter : JsonConverter<string>
    {
        /// <summary>
        /// The lazy ".*?" matches each link or image on its own, so text between two
        /// links on one line is kept.
        /// </summary>
        private readonly Regex rx = new Regex("\\!?\\[.*?\\]\\s?\\(.*?\\)", RegexOptions.Compiled);

        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null leaves reader.Value null, and it is read as null.
            var str = reader.Value?.ToString();
            if (str == null)
            {
                return null;
            }

            return rx.Replace(str, string.Empty).Trim();
        }

        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }
}
