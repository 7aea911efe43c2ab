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
        /// The greedy ".*" spans from the first "[" to the last ")" on a line, so text between two
        /// links on one line is removed as well.
        /// </summary>
        private readonly Regex rx = new Regex("\\!?\\[.*\\]\\s?\\(.*\\)", RegexOptions.Compiled);

        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null leaves reader.Value null, and this call throws.
            var str = reader.Value.ToString();

            return rx.Replace(str, string.Empty).Trim();
        }

        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }
}
