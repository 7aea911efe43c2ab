// Stand-in for MvvmCross's value converter bases (MvvmCross.Converters), used by bindings.
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Passes values through unchanged unless overridden.
    /// </summary>
    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value is TFrom from ? from : default, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            TypedConvertBack(value, targetType, parameter, culture);

        protected virtual object Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => value;

        /// <summary>
        /// A value already of the source type goes back as it is; anything else cannot be converted.
        /// </summary>
        protected virtual TFrom TypedConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is TFrom from ? from : throw new NotSupportedException($"{GetType().Name} cannot convert {value?.GetType().Name ?? "null"} back to {typeof(TFrom).Name}");
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value is TFrom from ? from : default, targetType, parameter, culture);

        /// <summary>
        /// MvvmCross's two-type base lets a subclass override a typed ConvertBack(TTo, ...). This
        /// stub has no such method, so ConvertBack always throws and a two-way binding through a
        /// converter derived from it cannot write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException($"{GetType().Name} converts one way only");

        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);
    }
}
