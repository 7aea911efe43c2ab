/*
 * Json.NET ISO date converter whose date format string is fixed when it is constructed.
 */
using Newtonsoft.Json.Converters;

namespace Business.Converters
{
    public class DateTimeConverter : IsoDateTimeConverter
    {
        public DateTimeConverter(string format)
        {
            this.DateTimeFormat = format;
        }
    }
}
