/*
 * Binding converter that yields true for any non-null value, except that an empty string counts as
 * absent and gives false.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MelneLin.Converters
{
    public class IsNotNullConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string stringValue)
            {
                return !string.IsNullOrEmpty(stringValue);
            }

            return value != null;
        }
    }
}
