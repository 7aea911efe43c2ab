/*
 * Paints the untyped remainder of an XML-supplied mask pattern after the entered text, in the hint
 * color, and raises an event on each cursor or selection change.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using MelneLin.Android.Definitions.EventArgs;
using Google.Android.Material.TextField;

namespace MelneLin.Android.Views.UiControls;

public class ExtendedTextInputEditText : TextInputEditText
{
    private TextPaint? _maskPaint;

    public ExtendedTextInputEditText(Context context) : base(context)
    {
    }

    /// <summary>
    /// Mask stays null when the attribute is absent or the context-only constructor is used, which
    /// disables mask drawing.
    /// </summary>
    public ExtendedTextInputEditText(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
        var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.ExtendedTextInputEditText);

        Mask = typedArray.GetString(Resource.Styleable.ExtendedTextInputEditText_mask);

        typedArray.Recycle();
    }

    public string? Mask { get; }

    public override void Draw(Canvas canvas)
    {
        base.Draw(canvas);

        if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(Text)) return;
        // Example: mask "00/00" with text "12" draws "/00" starting right after "12"; text as long
        // as the mask draws nothing.
        if (Mask!.Length <= Text!.Length) return;

        // Created once, copying the view's paint so font and size match the typed text.
        _maskPaint ??= new(Paint)
        {
            Color = new Color(CurrentHintTextColor)
        };

        // GetLineBounds returns the first line's baseline, used as the y coordinate.
        canvas.DrawText(Mask.Substring(Text.Length, Mask.Length - Text.Length), Paint!.MeasureText(Text) + PaddingStart, GetLineBounds(0, null), _maskPaint);
    }

    protected override void OnSelectionChanged(int selStart, int selEnd)
    {
        base.OnSelectionChanged(selStart, selEnd);

        SelectionChanged?.Invoke(this, new(selStart, selEnd));
    }

    public event EventHandler<SelectionChangedEventArgs>? SelectionChanged;
}
