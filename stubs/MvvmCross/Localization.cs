// Stand-in for MvvmCross's localization (MvvmCross.Localization), its JSON dictionary text provider
// (MvvmCross.Plugin.JsonLocalization) and the Json plugin (MvvmCross.Plugin.Json), over Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Localization;
using Newtonsoft.Json;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }
}

namespace MvvmCross.Plugin.JsonLocalization
{
    /// <summary>
    /// Texts from flat JSON objects (<c>{"Key": "text"}</c>), each loaded under a namespace and type
    /// key; a later load replaces the texts it holds.
    /// </summary>
    public class MvxEmbeddedJsonDictionaryTextProvider : IMvxTextProvider
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            lock (_texts)
            {
                if (_texts.TryGetValue(MakeKey(namespaceKey, typeKey, name), out var text))
                    return text;
            }

            throw new KeyNotFoundException($"No text for '{name}' (namespace '{namespaceKey}', type '{typeKey}')");
        }

        public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
        {
            var entries = JsonConvert.DeserializeObject<Dictionary<string, string>>(rawJson)
                          ?? new Dictionary<string, string>();

            lock (_texts)
            {
                foreach (var entry in entries)
                    _texts[MakeKey(namespaceKey, typeKey, entry.Key)] = entry.Value;
            }
        }

        /// <summary>
        /// Reads the text of the embedded resource <paramref name="resourcePath"/> of the assembly
        /// named <paramref name="namespaceKey"/>.
        /// </summary>
        protected virtual string GetTextFromEmbeddedResource(string namespaceKey, string resourcePath)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == namespaceKey)
                           ?? throw new FileNotFoundException($"No loaded assembly '{namespaceKey}'");
            using var stream = assembly.GetManifestResourceStream(resourcePath)
                               ?? throw new FileNotFoundException($"No embedded resource '{resourcePath}' in '{namespaceKey}'");
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        private static string MakeKey(string namespaceKey, string typeKey, string name) =>
            $"{namespaceKey}|{typeKey}|{name}";
    }
}

namespace MvvmCross.Plugin.Json
{
    public interface IMvxJsonConverter
    {
    }

    public class MvxJsonConverter : IMvxJsonConverter
    {
    }
}
