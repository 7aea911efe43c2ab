/*
 * A Material button with three kinds of state: Loading swaps its text and icon for a progress
 * indicator, Disabled turns it off, and every other state makes it a normal clickable button. The
 * text to show is kept in TextSource so it survives the loading phase.
 */
using MelneLin.Android.Helpers;
using MelneLin.Definitions.Types;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Google.Android.Material.Button;
using Google.Android.Material.ProgressIndicator;

namespace MelneLin.Android.Views.UiControls
{
    public class ExtendedButton : MaterialButton
    {
        private ButtonState _state;
        private string _textSource;
        private Drawable _icon;
        private CircularProgressIndicator _loader;

        public ExtendedButton(Context context) : base(context)
        {
            Init();
        }

        public ExtendedButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public ButtonState State
        {
            get => _state;
            set
            {
                // Setting the same state again does nothing, so a second Loading does not
                // overwrite the saved text with the blank placeholder.
                if (_state == value)
                {
                    return;
                }

                var previousState = _state;
                _state = value;

                switch (_state)
                {
                    case ButtonState.Loading:
                        // While loading, the button stays enabled but stops taking clicks.
                        Enabled = true;
                        Clickable = false;
                        // The current text and icon are saved here and put back when the state
                        // leaves Loading.
                        _textSource = Text;
                        Text = " ";
                        _icon = Icon;
                        Icon = null;
                        if (Loader == null)
                        {
                            // The indicator is created on first use and reused afterwards.
                            Loader = this.AddLoader();
                        }
                        Loader.Visibility = ViewStates.Visible;
                        break;
                    case ButtonState.Disabled:
                        Enabled = false;
                        Clickable = false;
                        // Disabled brings back a saved icon but leaves the text as it is.
                        Icon ??= _icon;
                        // Text is restored here only when coming from Loading, because only
                        // Loading replaced it.
                        if (previousState == ButtonState.Loading)
                        {
                            Text = _textSource;
                        }
                        if (Loader != null)
                        {
                            Loader.Visibility = ViewStates.Gone;
                        }
                        break;
                    default:
                        Enabled = true;
                        Clickable = true;
                        // Any state other than Loading and Disabled restores the saved text and
                        // icon and hides the indicator.
                        Text = _textSource;
                        Icon ??= _icon;
                        if (Loader != null)
                        {
                            Loader.Visibility = ViewStates.Gone;
                        }
                        break;
                }
            }
        }

        public string TextSource
        {
            get => _textSource;
            set
            {
                _textSource = value;
                // While loading, the new text is only saved, and it appears once the state leaves
                // Loading.
                if (State != ButtonState.Loading)
                {
                    Text = _textSource;
                }
            }
        }

        public CircularProgressIndicator Loader
        {
            get => _loader;
            set
            {
                _loader = value;
                if (_loader != null)
                {
                    // A newly set indicator starts hidden; only the Loading state makes it
                    // visible.
                    _loader.Visibility = ViewStates.Gone;
                }
            }
        }

        private void Init()
        {
            // Captures any text the base constructor set, such as text from layout attributes,
            // before State is first changed.
            _textSource = Text;
        }
    }
}
