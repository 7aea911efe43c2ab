/*
 * Maps a page state to a button state: Loading shows the button as loading, and every other page
 * state, including any added to the enum later, gives Default.
 */
using System;
using System.Globalization;
using MelneLin.Definitions.Types;
using MvvmCross.Converters;

namespace MelneLin.Converters
{
    public class PageStateToButtonStateConverter : MvxValueConverter<PageStateType, ButtonState>
    {
        protected override ButtonState Convert(PageStateType value, Type targetType, object parameter, CultureInfo culture)
        {
            return value switch
            {
                PageStateType.Loading => ButtonState.Loading,
                _                     => ButtonState.Default
            };
        }
    }
}
