// Stand-in for Mono.Android's Android.Widget and Android.Text (+ .Style, .Method) namespaces as
// the Android head calls them: text views hold Text/Hint (through input filters, raising the text
// events), compound buttons hold Checked and raise CheckedChange, progress bars hold progress,
// toasts are recorded on the device screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    /// <summary>
    /// Text, buttons and bars keep their values in memory and raise events, with sizes from simple
    /// rules. A text view is as wide as its measured string and as tall as its newline count times
    /// 1.2 times TextSize. Setting text runs the filters, then watchers and events in before, on
    /// and after order, then requests layout. Checked, SeekBar progress and rating setters return
    /// early on an unchanged value, so no event fires.
    /// </summary>
    public enum SpanTypes { ExclusiveExclusive = 33 }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, TextVariationEmailAddress = 32, TextVariationPassword = 128,
        TextVariationVisiblePassword = 144, TextFlagMultiLine = 131072, TextFlagCapSentences = 16384
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public interface IEditable : ISpannable
    {
        void Clear();
        IEditable Delete(int st, int en);
    }

    public interface IInputFilter : Android.Runtime.IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public interface ITextWatcher : Android.Runtime.IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    /// <summary>Text with spans (kept, not drawn).</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        protected System.Text.StringBuilder Chars;
        protected readonly List<(Java.Lang.Object what, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string text) { Chars = new System.Text.StringBuilder(text ?? string.Empty); }
        public SpannableString(ICharSequence text) : this(text?.ToString())
        {
            if (text is SpannableString s) Spans.AddRange(s.Spans);
        }

        public int Length() => Chars.Length;
        public char CharAt(int index) => Chars[index];
        /// <summary>
        /// Spans are dropped from the subsequence, while Android's SpannableString keeps those
        /// inside the range.
        /// </summary>
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(Chars.ToString(start, end - start));
        public IEnumerator<char> GetEnumerator() => Chars.ToString().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => Chars.ToString();
        /// <summary>
        /// Flags and bounds are not checked, where Android throws IndexOutOfBoundsException for a
        /// range outside the text. Setting the same object again moves its span.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { Spans.RemoveAll(s => ReferenceEquals(s.what, what)); Spans.Add((what, start, end)); }
    }

    public class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder() : base(string.Empty) { }
        public SpannableStringBuilder(ICharSequence text) : base(text) { }
        public void Clear() { Chars.Clear(); Spans.Clear(); }
        /// <summary>
        /// Span positions are not shifted after a delete, unlike Android's SpannableStringBuilder.
        /// </summary>
        public IEditable Delete(int st, int en) { Chars.Remove(st, en - st); return this; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(Paint p) : base(p) { }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { }
    public class StyleSpan : CharacterStyle { public StyleSpan(TypefaceStyle style) { Style = style; } public TypefaceStyle Style { get; } }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod : Android.Runtime.IJavaObject { }
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod { public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod(); }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0 }

    public interface ICheckable : Android.Runtime.IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public class TextView : View
    {
        private ICharSequence _text = new Java.Lang.String(string.Empty);
        private string _hint;
        private IInputFilter[] _filters = new IInputFilter[0];
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        private IOnEditorActionListener _editorListener;
        private ColorStateList _textColors = ColorStateList.ValueOf(unchecked((int)0xDE000000));
        private ColorStateList _hintColors = ColorStateList.ValueOf(unchecked((int)0x61000000));
        private int _selectionStart, _selectionEnd;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { ReadTextAttributes(attrs); }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        private void ReadTextAttributes(IAttributeSet a)
        {
            if (a == null) return;
            string V(string n) => a.GetAttributeValue(LayoutAttributeSet.AndroidNs, n);
            if (V("text") is string t) _text = new Java.Lang.String(ResourceTable.ResolveString(t));
            if (V("hint") is string h) _hint = ResourceTable.ResolveString(h);
            if (V("textColor") is string c && ResourceTable.ParseReference(c) is int cid) _textColors = Resources.GetColorStateList(cid, null);
            else if (V("textColor") is string c2 && ResourceTable.ParseColor(c2) is int argb) _textColors = ColorStateList.ValueOf(argb);
            if (V("maxLines") is string ml && int.TryParse(ResourceTable.ResolveString(ml), out var m)) MaxLines = m;
            if (V("inputType") is string it) InputType = ParseInputType(it);
            if (V("textSize") is string ts) TextSize = ResourceTable.ParseDimension(ts) ?? TextSize;
            if (V("imeOptions") is string io) ImeOptions = io.Contains("actionDone") ? ImeAction.Done : io.Contains("actionNext") ? ImeAction.Next : io.Contains("actionSearch") ? ImeAction.Search : io.Contains("actionSend") ? ImeAction.Send : ImeAction.Unspecified;
            if (V("maxLength") is string mlen && int.TryParse(ResourceTable.ResolveString(mlen), out var maxLen)) _filters = new IInputFilter[] { new InputFilterLengthFilter(maxLen) };
        }

        private static InputTypes ParseInputType(string s)
        {
            var t = InputTypes.Null;
            foreach (var p in s.Split('|'))
                t |= p.Trim() switch
                {
                    "text" => InputTypes.ClassText,
                    "number" => InputTypes.ClassNumber,
                    "phone" => InputTypes.ClassPhone,
                    "textEmailAddress" => InputTypes.ClassText | InputTypes.TextVariationEmailAddress,
                    "textPassword" => InputTypes.ClassText | InputTypes.TextVariationPassword,
                    "textVisiblePassword" => InputTypes.ClassText | InputTypes.TextVariationVisiblePassword,
                    "textMultiLine" => InputTypes.ClassText | InputTypes.TextFlagMultiLine,
                    "textCapSentences" => InputTypes.ClassText | InputTypes.TextFlagCapSentences,
                    _ => InputTypes.Null,
                };
            return t;
        }

        #region text
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public virtual string Text { get => _text?.ToString() ?? string.Empty; set => SetText(new Java.Lang.String(value ?? string.Empty), BufferType.Normal); }
        public ICharSequence TextFormatted { get => _text; set => SetText(value ?? new Java.Lang.String(string.Empty), BufferType.Normal); }

        /// <summary>Sets the text through the input filters; watchers and text events run when it changed.</summary>
        public virtual void SetText(ICharSequence text, BufferType type)
        {
            text ??= new Java.Lang.String(string.Empty);
            var old = _text ?? new Java.Lang.String(string.Empty);
            foreach (var f in _filters)
            {
                var filtered = f.FilterFormatted(text, 0, text.Length(), new SpannableString(old.ToString()), 0, old.Length());
                if (filtered != null) text = filtered;
            }
            // Equal text of the same type is stored with no watcher or event. Android's setText
            // notifies watchers every time.
            if (text.ToString() == old.ToString() && text.GetType() == old.GetType()) { _text = text; return; }
            foreach (var w in _watchers.ToList()) w.BeforeTextChanged(old, 0, old.Length(), text.Length());
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old.ToString(), 0, old.Length(), text.Length()));
            _text = text;
            _selectionStart = _selectionEnd = text.Length();
            OnTextChanged(text, 0, old.Length(), text.Length());
            foreach (var w in _watchers.ToList()) w.OnTextChanged(text, 0, old.Length(), text.Length());
            TextChanged?.Invoke(this, new TextChangedEventArgs(text.ToString(), 0, old.Length(), text.Length()));
            // Watchers and the AfterTextChanged event get a new copy of the text, so changing it
            // there leaves the view's text as it was. An Android EditText hands out its live
            // Editable instead.
            var editable = new SpannableStringBuilder(text);
            foreach (var w in _watchers.ToList()) w.AfterTextChanged(editable);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            RequestLayout();
        }

        protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

        public virtual string Hint { get => _hint; set => _hint = value; }
        protected void SetSelectionInternal(int start, int end)
        {
            _selectionStart = start; _selectionEnd = end;
            OnSelectionChanged(start, end);
        }
        protected virtual void OnSelectionChanged(int selStart, int selEnd) { }
        #endregion

        #region appearance
        public int CurrentHintTextColor => _hintColors.DefaultColor;
        public void SetTextColor(Color color) => _textColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => _textColors = colors ?? _textColors;
        /// <summary>
        /// Fixed at 42 whatever the density or theme. Setting stores the number as given, with no
        /// sp-to-pixel scaling, and it is never passed to Paint.
        /// </summary>
        public float TextSize { get; set; } = 42f;
        public int MaxLines { get; set; } = int.MaxValue;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        /// <summary>
        /// Counts newline-separated lines up to MaxLines, with no wrapping. Example: a\nb\nc with
        /// MaxLines 2 gives 2, and empty text gives 1.
        /// </summary>
        public int LineCount => Math.Max(1, Math.Min(MaxLines, Text.Split('\n').Length));
        public int LineHeight => (int)(TextSize * 1.2f);
        public TextPaint Paint { get; } = new TextPaint();
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }
        public int GetLineBounds(int line, Rect bounds) { bounds?.Set(0, line * LineHeight, Width, (line + 1) * LineHeight); return (line + 1) * LineHeight - LineHeight / 5; }

        private protected override int ContentSize(bool horizontal, int depth)
            => horizontal ? (int)(Paint.MeasureText(Text) + 0.5f) : LineCount * LineHeight;
        #endregion

        #region editor action
        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorListener = l;

        public interface IOnEditorActionListener : Android.Runtime.IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public enum BufferType { Normal = 0 }
        #endregion

        public override string ToString() => base.ToString() + " \"" + Text + "\"";
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            => end - start <= Max ? null : source.SubSequenceFormatted(start, start + Max);
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public void SetSelection(int index) => SetSelectionInternal(index, index);
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "clickable") != "false") Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
    }

    /// <summary>A two-state button: a click toggles Checked and raises CheckedChange.</summary>
    public abstract class CompoundButton : Button, ICheckable
    {
        private bool _checked;
        private IOnCheckedChangeListener _listener;
        private bool _broadcasting;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { _checked = attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "checked") == "true"; }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                RefreshDrawableState();
                if (_broadcasting) return;
                _broadcasting = true;
                try
                {
                    _listener?.OnCheckedChanged(this, value);
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                    OnCheckedChangedInternal(value);
                }
                finally { _broadcasting = false; }
            }
        }

        private protected virtual void OnCheckedChangedInternal(bool isChecked) { }

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            // Always returns true, while Android returns whether a click listener handled the
            // click.
            return base.PerformClick() || true;
        }

        public interface IOnCheckedChangeListener : Android.Runtime.IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override void Toggle() { if (!Checked) Checked = true; }
        private protected override void OnCheckedChangedInternal(bool isChecked) { if (isChecked) (Parent as RadioGroup)?.Check(Id); }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
    }

    public class ImageView : View
    {
        private Drawable _drawable;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(null, "src") is string src) _drawable = ResourceTable.DrawableFrom(src);
            else if (attrs?.GetAttributeValue(null, "srcCompat") is string src2) _drawable = ResourceTable.DrawableFrom(src2);
        }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public Drawable Drawable => _drawable;
        public virtual void SetImageResource(int resId) => _drawable = resId == 0 ? null : ResourceTable.DrawableOf(resId);
        public virtual void SetImageDrawable(Drawable drawable) => _drawable = drawable;
        public virtual void SetImageBitmap(Bitmap bm) => _drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
        public virtual void SetImageURI(Android.Net.Uri uri) => _drawable = uri == null ? null : new UriDrawable(uri);
        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType;
        private ScaleType _scaleType = ScaleType.FitCenter;
        public Matrix ImageMatrix { get; set; } = new Matrix();
        public ColorStateList ImageTintList { get; set; }

        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string _name;
            private ScaleType(string name) { _name = name; }
            public static readonly ScaleType Matrix = new ScaleType("MATRIX");
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public override string ToString() => _name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
    }

    public class ProgressBar : View
    {
        private int _progress;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "max") is string m && int.TryParse(ResourceTable.ResolveString(m), out var max)) Max = max;
            if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "progress") is string p && int.TryParse(ResourceTable.ResolveString(p), out var pr)) _progress = pr;
            if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "indeterminate") == "true") Indeterminate = true;
        }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public virtual int Progress { get => _progress; set => SetProgressValue(value, false); }
        public virtual int Max { get; set; } = 100;
        public virtual int Min { get; set; }
        public virtual bool Indeterminate { get; set; }
        /// <summary>
        /// The animate argument is ignored.
        /// </summary>
        public void SetProgress(int progress, bool animate) => SetProgressValue(progress, false);
        /// <summary>
        /// Clamped to Min through Max, with a Max below Min treated as Min. Example: Min 0, Max
        /// 100, value 150 gives 100. Later changes to Max or Min do not re-clamp the stored
        /// progress as Android does.
        /// </summary>
        private protected virtual void SetProgressValue(int value, bool fromUser) => _progress = Math.Clamp(value, Min, Math.Max(Min, Max));
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SeekBar : AbsSeekBar
    {
        private IOnSeekBarChangeListener _listener;
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        private protected override void SetProgressValue(int value, bool fromUser)
        {
            var old = Progress;
            base.SetProgressValue(value, fromUser);
            if (old == Progress) return;
            _listener?.OnProgressChanged(this, Progress, fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }

        public interface IOnSeekBarChangeListener : Android.Runtime.IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public class RatingBar : AbsSeekBar
    {
        private float _rating;
        public RatingBar(Context context) : base(context) { }
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
        public float Rating
        {
            get => _rating;
            // Any float is stored, with no clamping to the star count or step size and no link to
            // Progress as in Android's RatingBar.
            set { if (System.Math.Abs(_rating - value) < float.Epsilon) return; _rating = value; RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, value, false)); }
        }
        public class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser) { RatingBar = ratingBar; Rating = rating; FromUser = fromUser; }
            public RatingBar RatingBar { get; }
            public float Rating { get; }
            public bool FromUser { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        public new class LayoutParams : MarginLayoutParams
        {
            public const int UnspecifiedGravity = -1;
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams f) Gravity = f.Gravity; }
            /// <summary>
            /// layout_gravity is not read from the attributes, unlike Android.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public GravityFlags Gravity { get; set; } = (GravityFlags)UnspecifiedGravity;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "orientation") == "vertical") Orientation = Orientation.Vertical;
        }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        private protected override bool IsStacked(bool horizontal) => horizontal == (Orientation == Orientation.Horizontal);
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) { Weight = l.Weight; Gravity = l.Gravity; } }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "layout_weight") is string w && float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) Weight = f;
            }
            public float Weight { get; set; }
            /// <summary>
            /// Defaults to 0 and is never read from layout_gravity, where Android's LinearLayout
            /// default is -1.
            /// </summary>
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
        /// <summary>
        /// Orientation comes from the base's XML reading, so a RadioGroup without
        /// android:orientation is horizontal here. Android defaults it to vertical.
        /// </summary>
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int CheckedRadioButtonId { get; private set; } = View.NoId;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void Check(int id)
        {
            if (CheckedRadioButtonId == id) return;
            CheckedRadioButtonId = id;
            for (var i = 0; i < ChildCount; i++) if (GetChildAt(i) is RadioButton rb) rb.Checked = rb.Id == id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }
        public class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; } public int CheckedId { get; } }
    }

    public sealed class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A toast: Show records its text on the device screen.</summary>
    public class Toast : Java.Lang.Object
    {
        public Toast(Context context) { Context = context; }
        public Context Context { get; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };
        public void Show() => DeviceScreen.AddMessage(new ShownMessage("toast", Text ?? (View as TextView)?.Text));
        public void Cancel() { }
    }
}

namespace Android.Widget
{
    /// <summary>The glow at a scrolled edge: pulls and releases are counted, nothing is drawn.</summary>
    public class EdgeEffect : Java.Lang.Object
    {
        private float _pull;
        public EdgeEffect(Context context) { }
        public bool IsFinished => _pull <= 0f;
        public void SetSize(int width, int height) { }
        public void OnPull(float deltaDistance) => _pull += Math.Abs(deltaDistance);
        /// <summary>
        /// Pull is only the sum of absolute deltas. Release clears it at once with no recede, and
        /// Draw always returns false without drawing.
        /// </summary>
        public void OnRelease() => _pull = 0f;
        public bool Draw(Canvas canvas) => false;
        public Color Color { get; set; }
    }
}
