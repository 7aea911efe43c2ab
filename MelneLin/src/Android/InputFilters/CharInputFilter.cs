/*
 * Android input filter that keeps only the characters a caller-supplied predicate accepts. When
 * the incoming text is a SpannableStringBuilder, rejected characters are deleted in place and the
 * same object is returned, so its spans survive. Any other source has its accepted characters
 * copied into a new buffer.
 */
using System;
using System.Text;
using Android.Text;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using StringBuilder = Java.Lang.StringBuilder;

namespace MelneLin.Android.InputFilters;

public class CharInputFilter : Java.Lang.Object, IInputFilter
{
    private readonly Func<char, bool> _conditionToMet;

    public CharInputFilter(Func<char, bool> conditionToMet)
    {
        _conditionToMet = conditionToMet;
    }

    public ICharSequence? FilterFormatted(ICharSequence? source, int start, int end, ISpanned? dest, int dstart, int dend)
    {
        if (source is null)
            return null;

        if (source is SpannableStringBuilder spannableStringBuilder)
        {
            // The loop walks backwards so each deletion only shifts characters already checked;
            // deleting index 3 leaves indexes 0 to 2 where the next steps expect them.
            for (var i = end - 1; i >= start; i--)
            {
                if (!_conditionToMet(source.CharAt(i)))
                {
                    spannableStringBuilder.Delete(i, i + 1);
                }
            }

            return source;
        }

        var sb = new StringBuilder();

        for (var i = start; i < end; i++)
        {
            var c = source.CharAt(i);

            if (_conditionToMet(c))
            {
                sb.Append(c.ToString());
            }
        }

        return sb;
    }
}
