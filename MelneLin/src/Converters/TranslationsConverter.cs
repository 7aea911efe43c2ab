/*
 * Looks up localized text from the bound text provider, using the converter parameter as the
 * resource key; a missing or non-string parameter yields null.
 */
using System;
using System.Globalization;
using MelneLin.Helpers;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace MelneLin.Converters
{
    public class TranslationsConverter : MvxValueConverter<IMvxTextProvider, string>
    {
        protected override string Convert(IMvxTextProvider value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is string resourceKey)
            {
                return value.GetText(resourceKey);
            }

            return null;
        }
    }
}
