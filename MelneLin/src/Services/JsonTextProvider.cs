/*
 * Feeds JSON localization text to the MvvmCross dictionary provider, either from a stream or from
 * resource paths read as plain files.
 */
using System.IO;
using MvvmCross.Plugin.JsonLocalization;

namespace MelneLin.Services
{
    public class JsonTextProvider : MvxEmbeddedJsonDictionaryTextProvider
    {
        public void LoadJsonFromStream(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                LoadJsonFromText(null, null, reader.ReadToEnd());
            }
        }

        protected override string GetTextFromEmbeddedResource(string namespaceKey, string resourcePath)
        {
            // namespaceKey is ignored, and resourcePath is read as a file path.
            return File.ReadAllText(resourcePath);
        }
    }
}
