/*
 * Holds one preview image: its name, path and raw bytes, plus a creation time read from the file
 * name when the name contains a timestamp.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MelneLin.ViewModels.Ray
{
    public class PreviewImageItem
    {
        public PreviewImageItem(string filePath, byte[] data)
        {
            FileName = Path.GetFileName(filePath);
            FilePath = filePath;
            Data = data;

            // The first run of five underscore-separated two-digit groups is read as year, month,
            // day, hour and minute. When no such run exists or it isn't a valid date, CreateAt
            // stays null.
            string fileNameDateTime = Regex.Match(FileName, @"\d{2}_\d{2}_\d{2}_\d{2}_\d{2}").Value;

            if (DateTimeOffset.TryParseExact(fileNameDateTime,
                                             "yy_MM_dd_HH_mm",
                                             CultureInfo.InvariantCulture,
                                             DateTimeStyles.None,
                                             out DateTimeOffset parsedDate))
            {
                CreateAt = parsedDate;
            }
        }
        
        public string FileName { get; }

        public string FilePath { get; }

        public byte[] Data { get; }
        
        public DateTimeOffset? CreateAt { get; }
    }
}
