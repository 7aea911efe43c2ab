/*
 * MvvmCross value converter that turns a bound value into a display value through a supplied
 * delegate. On the way back it handles enum targets and int-to-bool targets itself, and falls back
 * to the base converter for anything else.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MelneLin.Converters
{
    public class AnyExpressionConverter<TBindingType, TResult> : MvxValueConverter<TBindingType>
    {
        private readonly Func<TBindingType, TResult> _expr;
        private readonly bool _isShouldInvertBoolOnConvertBack;

        public AnyExpressionConverter(Func<TBindingType, TResult> expr, bool isShouldInvertBoolOnConvertBack = false)
        {
            _expr = expr;
            _isShouldInvertBoolOnConvertBack = isShouldInvertBoolOnConvertBack;
        }

        protected override object Convert(TBindingType value, Type targetType, object parameter, CultureInfo culture)
        {
            return _expr.Invoke(value);
        }

        protected override TBindingType TypedConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any enum type has Enum as its base type. The value's string form is parsed, so
            // either a name or a numeric string works.
            if (targetType.BaseType == typeof(Enum))
            {
                return (TBindingType)Enum.Parse(targetType, value.ToString());
            }
            // Nonzero means true: 3 gives true, or false when inversion is set. 0 gives false, or
            // true when inverted.
            if (targetType == typeof(bool) && value is int intValue)
            {
                var convertedToBool = intValue != 0;

                if (_isShouldInvertBoolOnConvertBack)
                {
                    convertedToBool = !convertedToBool;
                }
                
                return (TBindingType)(object)convertedToBool;
            }

            return base.TypedConvertBack(value, targetType, parameter, culture);
        }
    }
}
