/*
 * A text input layout whose IsError flag switches the box outline between the error outline colors
 * and the normal outline colors; the flag changes nothing but the outline color.
 */
using Android.Content;
using Android.Util;
using Google.Android.Material.TextField;

namespace MelneLin.Android.Views.UiControls
{
    public class ExtendedTextInputLayout : TextInputLayout
    {
        private bool _isError;

        public ExtendedTextInputLayout(Context context) : base(context)
        {
        }

        public ExtendedTextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool IsError
        {
            get => _isError;
            set
            {
                _isError = value;
                SetBoxStrokeColorStateList(Resources.GetColorStateList(value ? Resource.Color.mtrl_textinput_outline_color_error : Resource.Color.mtrl_textinput_outline_color, null));
            }
        }
    }
}
