// Stand-in for MimeTypeMapOfficial's MimeTypes.MimeTypeMap (not served): GetExtension as the core
// calls it, looked up in the table of the served MimeTypes package (its MimeTypes.MimeTypes class).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MimeTypes
{
    public static class MimeTypeMap
    {
        /// <summary>
        /// Types whose usual extension is not the first the table lists for them.
        /// </summary>
        private static readonly Dictionary<string, string> PreferredExtensions =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "image/jpeg", "jpg" },
                { "text/plain", "txt" },
                { "audio/mpeg", "mp3" },
            };

        /// <summary>
        /// The extension, with its leading dot, of a MIME type (e.g. ".png" for "image/png"). An
        /// unknown type throws ArgumentException, or gives an empty string when throwErrorOnFail is
        /// false.
        /// </summary>
        public static string GetMimeType(string fileName) => MimeTypes.GetMimeType(fileName);

        /// <summary>
        /// The extension, see above.
        /// </summary>
        public static string GetExtension(string mimeType, bool throwErrorOnFail = true)
        {
            if (mimeType == null)
            {
                throw new ArgumentNullException(nameof(mimeType));
            }

            // Parameters such as "; charset=utf-8" are not part of the type.
            var type = mimeType.Split(';')[0].Trim();
            var extension = PreferredExtensions.TryGetValue(type, out var preferred)
                ? preferred
                : MimeTypes.GetMimeTypeExtensions(type).FirstOrDefault();

            if (extension != null)
            {
                return "." + extension;
            }

            if (throwErrorOnFail)
            {
                throw new ArgumentException("Requested mime type is not registered: " + mimeType);
            }

            return string.Empty;
        }
    }
}
