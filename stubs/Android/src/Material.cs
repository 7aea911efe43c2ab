// Stand-in for Google.Android.Material (Button, TextField, BottomSheet, Card, ProgressIndicator,
// AppBar, Snackbar, Tabs, SwitchMaterial, FloatingActionButton, CheckBox) as the Android head calls
// it: views keep their state, toggle groups keep the checked buttons and raise ButtonChecked,
// bottom sheets keep their behaviour state and tell their callbacks, snackbars are recorded on
// the device screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Button
{
    public class MaterialButton : global::Android.Widget.Button, ICheckable
    {
        private bool _checked;
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(null, "icon") is string icon) Icon = ResourceTable.DrawableFrom(icon);
            Checkable = attrs?.GetAttributeValue(null, "checkable") == "true";
            _checked = attrs?.GetAttributeValue(null, "checked") == "true";
        }
        public MaterialButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public Drawable Icon { get; set; }
        public ColorStateList StrokeColor { get; set; }
        public bool Checkable { get; set; }
        public void SetIconResource(int iconResourceId) => Icon = iconResourceId == 0 ? null : ResourceTable.DrawableOf(iconResourceId);

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                RefreshDrawableState();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, value));
                (Parent as MaterialButtonToggleGroup)?.ChildCheckedChanged(this, value);
            }
        }

        public void Toggle() { if (Checkable || Parent is MaterialButtonToggleGroup) Checked = !Checked; }

        public override bool PerformClick()
        {
            if (Parent is MaterialButtonToggleGroup group) group.ChildClicked(this);
            else if (Checkable) Toggle();
            // This always returns true, unlike Android, which returns true only when a click
            // listener ran.
            return base.PerformClick() || true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(MaterialButton button, bool isChecked) { Button = button; IsChecked = isChecked; }
            public MaterialButton Button { get; }
            public bool IsChecked { get; }
        }
    }

    /// <summary>A group of checkable buttons: single or multiple selection, ButtonChecked raised per change.</summary>
    public class MaterialButtonToggleGroup : LinearLayout
    {
        private readonly List<IOnButtonCheckedListener> _listeners = new List<IOnButtonCheckedListener>();
        private bool _updating;

        public MaterialButtonToggleGroup(Context context) : base(context) { }
        public MaterialButtonToggleGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SingleSelection = attrs?.GetAttributeValue(null, "singleSelection") == "true";
            SelectionRequired = attrs?.GetAttributeValue(null, "selectionRequired") == "true";
            if (attrs?.GetAttributeValue(null, "checkedButton") is string cb && ResourceTable.ParseReference(cb) is int id) _initialChecked = id;
        }
        public MaterialButtonToggleGroup(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        private int _initialChecked = View.NoId;

        public event EventHandler<ButtonCheckedEventArgs> ButtonChecked;
        public bool SingleSelection { get; set; }
        public bool SelectionRequired { get; set; }
        public IList<int> CheckedButtonIds => Buttons.Where(b => b.Checked).Select(b => b.Id).ToList();
        private IEnumerable<MaterialButton> Buttons => Enumerable.Range(0, ChildCount).Select(GetChildAt).OfType<MaterialButton>();

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is MaterialButton b && b.Id == _initialChecked && !b.Checked) { _updating = true; b.Checked = true; _updating = false; }
        }

        public void Check(int id) { var b = Buttons.FirstOrDefault(x => x.Id == id); if (b != null) b.Checked = true; }
        public void AddOnButtonCheckedListener(IOnButtonCheckedListener l) => _listeners.Add(l);
        public void RemoveOnButtonCheckedListener(IOnButtonCheckedListener l) => _listeners.Remove(l);
        public void ClearOnButtonCheckedListeners() => _listeners.Clear();

        internal void ChildClicked(MaterialButton button)
        {
            if (button.Checked && SelectionRequired && CheckedButtonIds.Count == 1) return;
            button.Checked = !button.Checked;
        }

        internal void ChildCheckedChanged(MaterialButton button, bool isChecked)
        {
            if (_updating) return;
            if (isChecked && SingleSelection)
            {
                _updating = true;
                try { foreach (var other in Buttons.Where(b => b != button && b.Checked).ToList()) { other.Checked = false; Raise(other.Id, false); } }
                finally { _updating = false; }
            }
            Raise(button.Id, isChecked);
        }

        private void Raise(int id, bool isChecked)
        {
            foreach (var l in _listeners.ToList()) l.OnButtonChecked(this, id, isChecked);
            ButtonChecked?.Invoke(this, new ButtonCheckedEventArgs(this, id, isChecked));
        }

        public interface IOnButtonCheckedListener : global::Android.Runtime.IJavaObject
        {
            void OnButtonChecked(MaterialButtonToggleGroup group, int checkedId, bool isChecked);
        }

        public class ButtonCheckedEventArgs : EventArgs
        {
            public ButtonCheckedEventArgs(MaterialButtonToggleGroup group, int checkedId, bool isChecked) { Group = group; CheckedId = checkedId; IsChecked = isChecked; }
            /// <summary>The generated binding's names of the checked id and the checked flag.</summary>
            public int P1 => CheckedId;
            public bool P2 => IsChecked;
            public MaterialButtonToggleGroup Group { get; }
            public int CheckedId { get; }
            public bool IsChecked { get; }
        }
    }
}

namespace Google.Android.Material.TextField
{
    /// <summary>A text field frame: hint, error, helper text and an end icon whose click goes to its listener.</summary>
    public class TextInputLayout : LinearLayout
    {
        private View.IOnClickListener _endIconListener;
        public TextInputLayout(Context context) : base(context) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = global::Android.Widget.Orientation.Vertical;
            if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "hint") is string h) Hint = ResourceTable.ResolveString(h);
            if (attrs?.GetAttributeValue(null, "endIconMode") is string m) EndIconMode = m switch { "password_toggle" => EndIconPasswordToggle, "clear_text" => EndIconClearText, "custom" => EndIconCustom, "dropdown_menu" => EndIconDropdownMenu, _ => EndIconNone };
        }
        public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public const int EndIconNone = 0, EndIconPasswordToggle = 1, EndIconClearText = 2, EndIconDropdownMenu = 3, EndIconCustom = -1;
        public string Hint { get; set; }
        public string Error { get; set; }
        public int EndIconMode { get; set; }
        public Drawable EndIconDrawable { get; private set; }
        public ColorStateList BoxStrokeColorStateList { get; private set; }
        public EditText EditText => FindEditText(this);
        private static EditText FindEditText(ViewGroup g)
        {
            for (var i = 0; i < g.ChildCount; i++)
            {
                var c = g.GetChildAt(i);
                if (c is EditText e) return e;
                if (c is ViewGroup cg && FindEditText(cg) is EditText ee) return ee;
            }
            return null;
        }

        public void SetEndIconDrawable(int resId) => EndIconDrawable = resId == 0 ? null : ResourceTable.DrawableOf(resId);
        public void SetEndIconOnClickListener(View.IOnClickListener listener) => _endIconListener = listener;
        public void SetBoxStrokeColorStateList(ColorStateList colors) => BoxStrokeColorStateList = colors;

        /// <summary>The device taps the end icon: the listener runs, or the password toggle / clear does its job.</summary>
        public bool PerformEndIconClick()
        {
            if (_endIconListener != null) { _endIconListener.OnClick(this); return true; }
            if (EndIconMode == EndIconClearText && EditText != null) { EditText.Text = string.Empty; return true; }
            if (EndIconMode == EndIconPasswordToggle && EditText != null)
            {
                EditText.TransformationMethod = EditText.TransformationMethod == null ? global::Android.Text.Method.PasswordTransformationMethod.Instance : null;
                return true;
            }
            return false;
        }
    }

    public class TextInputEditText : global::Android.Widget.EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public override string Hint { get => base.Hint ?? (Parent as TextInputLayout ?? (Parent as View)?.Parent as TextInputLayout)?.Hint; set => base.Hint = value; }
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>The state of a bottom sheet (expanded, collapsed, hidden, ...); a change tells the callbacks at once.</summary>
    public class BottomSheetBehavior : AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.Behavior
    {
        public const int StateDragging = 1, StateSettling = 2, StateExpanded = 3, StateCollapsed = 4, StateHidden = 5, StateHalfExpanded = 6;
        private readonly List<BottomSheetCallback> _callbacks = new List<BottomSheetCallback>();
        private int _state = StateCollapsed;

        public BottomSheetBehavior() { }
        public BottomSheetBehavior(Context context, IAttributeSet attrs) { }

        internal View Sheet { get; set; }

        /// <summary>The behaviour of a view in a CoordinatorLayout (made for it when it has none).</summary>
        public static BottomSheetBehavior From(View view)
        {
            // If the view has no CoordinatorLayout params or a different behaviour, one is made or
            // kept in a tag, unlike Material, which throws IllegalArgumentException.
            if (view.LayoutParameters is AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams lp)
            {
                if (!(lp.Behavior is BottomSheetBehavior b)) lp.Behavior = b = new BottomSheetBehavior();
                b.Sheet = view;
                return b;
            }
            var tagged = view.GetTag(TagKey) as BottomSheetBehavior;
            if (tagged == null) { tagged = new BottomSheetBehavior { Sheet = view }; view.SetTag(TagKey, tagged); }
            return tagged;
        }

        private const int TagKey = 0x7f3fffff;

        public int State
        {
            get => _state;
            set
            {
                // A change is applied at once and reported only as the final state, with no
                // dragging or settling steps in between, unlike Material, which animates through
                // StateSettling.
                if (_state == value) return;
                if (value == StateHidden && !Hideable) return;
                _state = value;
                if (Sheet != null) Sheet.Visibility = value == StateHidden ? ViewStates.Gone : ViewStates.Visible;
                foreach (var c in _callbacks.ToList()) { c.OnSlide(Sheet, value == StateExpanded ? 1f : value == StateHidden ? -1f : 0f); c.OnStateChanged(Sheet, value); }
            }
        }

        public int PeekHeight { get; set; }
        /// <summary>
        /// The animate flag is ignored.
        /// </summary>
        public void SetPeekHeight(int peekHeight, bool animate) => PeekHeight = peekHeight;
        private bool _hideable;
        /// <summary>A hidden sheet that may no longer hide collapses.</summary>
        public bool Hideable { get => _hideable; set { _hideable = value; if (!value && _state == StateHidden) State = StateCollapsed; } }
        /// <summary>
        /// SkipCollapsed, FitToContents, HalfExpandedRatio and Draggable are only stored; no code
        /// here reads them.
        /// </summary>
        public bool SkipCollapsed { get; set; }
        public bool FitToContents { get; set; } = true;
        public float HalfExpandedRatio { get; set; } = 0.5f;
        public bool Draggable { get; set; } = true;
        public void AddBottomSheetCallback(BottomSheetCallback callback) => _callbacks.Add(callback);
        public void RemoveBottomSheetCallback(BottomSheetCallback callback) => _callbacks.Remove(callback);

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnSlide(View bottomSheet, float slideOffset);
            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }

    /// <summary>A dialog that slides from the bottom; hiding its sheet dismisses it.</summary>
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        private readonly FrameLayout _sheet;
        private readonly BottomSheetBehavior _behavior;

        public BottomSheetDialog(Context context) : this(context, 0) { }
        public BottomSheetDialog(Context context, int theme) : base(context, theme)
        {
            var coordinator = new AndroidX.CoordinatorLayout.Widget.CoordinatorLayout(context);
            _sheet = new FrameLayout(context) { Id = DesignBottomSheetId };
            coordinator.AddView(_sheet, new AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            base.SetContentView(coordinator);
            _behavior = BottomSheetBehavior.From(_sheet);
            _behavior.Hideable = true;
            _behavior.AddBottomSheetCallback(new HideDismisses(this));
        }

        /// <summary>The id of the sheet frame (Resource.Id.design_bottom_sheet when the head names it).</summary>
        public static int DesignBottomSheetId => ResourceTable.IdFor("id", "design_bottom_sheet");

        public BottomSheetBehavior Behavior => _behavior;
        public override void SetContentView(View view)
        {
            _sheet.RemoveAllViews();
            if (view != null) { (view.Parent as ViewGroup)?.RemoveView(view); _sheet.AddView(view); }
        }

        public override void Show()
        {
            if (_behavior.State == BottomSheetBehavior.StateHidden) _behavior.State = BottomSheetBehavior.StateCollapsed;
            base.Show();
        }

        private sealed class HideDismisses : BottomSheetBehavior.BottomSheetCallback
        {
            private readonly BottomSheetDialog _d;
            public HideDismisses(BottomSheetDialog d) { _d = d; }
            public override void OnSlide(View bottomSheet, float slideOffset) { }
            public override void OnStateChanged(View bottomSheet, int newState) { if (newState == BottomSheetBehavior.StateHidden && _d.IsShowing) _d.Cancel(); }
        }
    }

    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public BottomSheetDialogFragment() { }
        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new BottomSheetDialog(RequireContext(), Theme);
    }
}

namespace Google.Android.Material.Card
{
    public class MaterialCardView : AndroidX.CardView.Widget.CardView, ICheckable
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialCardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        /// <summary>
        /// Checked and Toggle act whatever the card's checkable or enabled state and raise no
        /// listener, unlike Material, which ignores toggles on a card that is not checkable.
        /// </summary>
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
    }
}

namespace Google.Android.Material.ProgressIndicator
{
    public abstract class BaseProgressIndicator : ProgressBar
    {
        protected BaseProgressIndicator(Context context) : base(context) { }
        protected BaseProgressIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// TrackThickness is only stored; nothing is drawn.
        /// </summary>
        public int TrackThickness { get; set; }
    }

    public class LinearProgressIndicator : BaseProgressIndicator
    {
        public LinearProgressIndicator(Context context) : base(context) { }
        public LinearProgressIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearProgressIndicator(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }

    public class CircularProgressIndicator : BaseProgressIndicator
    {
        public CircularProgressIndicator(Context context) : base(context) { }
        public CircularProgressIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CircularProgressIndicator(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.AppBar
{
    public class MaterialToolbar : AndroidX.AppCompat.Widget.Toolbar
    {
        public MaterialToolbar(Context context) : base(context) { }
        public MaterialToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialToolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Snackbar
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
    }

    /// <summary>A snackbar: Show records its text and action on the device screen; the device's tap runs the action.</summary>
    public class Snackbar : BaseTransientBottomBar
    {
        /// <summary>
        /// This stub has no Make or Show, so View stays null and Text is never set, unlike
        /// Material, where Snackbar.Make builds the bar from a view, a text and a duration.
        /// </summary>
        public View View { get; }
        public string Text { get; private set; }
    }
}

namespace Google.Android.Material.SwitchMaterial
{
    public class SwitchMaterial : global::Android.Widget.Switch
    {
        public SwitchMaterial(Context context) : base(context) { }
        public SwitchMaterial(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SwitchMaterial(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.CheckBox
{
    public class MaterialCheckBox : global::Android.Widget.CheckBox
    {
        public MaterialCheckBox(Context context) : base(context) { }
        public MaterialCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }
}
