using Android.Runtime;
using Android.Text;
using Java.Interop;
using Java.Lang;

namespace MelneLin.Android.InputFilters;

/// <summary>
/// Keeps letters, digits and whitespace. A whitespace character is dropped when the text next to
/// the edited range already has whitespace there.
/// </summary>
public class SingleWhiteSpaceInputFilter : Java.Lang.Object, IInputFilter
{
    public ICharSequence? FilterFormatted(ICharSequence? source, int start, int end, ISpanned? dest, int dstart, int dend)
    {
        if (source is null)
        {
            return null;
        }

        // An editable source, such as an input method's composing text, is filtered in place and
        // returned, as in CharInputFilter, so it keeps its spans. Its characters are read from a
        // plain copy while dropped ones are deleted from it.
        var editable = source as SpannableStringBuilder;
        if (editable != null)
        {
            source = new Java.Lang.String(source.ToString());
        }

        var sb = new Java.Lang.StringBuilder();

        var destLength = dest.Length();

        char? charAfter = dend < destLength
            ? dest.CharAt(dend)
            : null;

        char? charBefore = (dstart > 0)
                           && (destLength >= dstart)
            ? dest.CharAt(dstart - 1)
            : null;

        for (var i = start; i < end; i++)
        {
            var sourceChar = source.CharAt(i);

            // Checks only the neighbours in dest, not the characters kept earlier in this run.
            // Inserting "a  b" with no spaces around it keeps both spaces.
            var isRepeatedWhiteSpace = char.IsWhiteSpace(sourceChar) &&
                                          (charBefore != null && char.IsWhiteSpace(charBefore.Value) ||
                                           charAfter != null && char.IsWhiteSpace(charAfter.Value));

            if (Character.IsLetterOrDigit(sourceChar) ||
                (Character.IsWhitespace(sourceChar) && !isRepeatedWhiteSpace))
            {
                sb.Append(sourceChar.ToString());
            }
            else
            {
                // The characters kept so far come before this one in the editable source.
                editable?.Delete(start + sb.Length(), start + sb.Length() + 1);
            }
        }

        return (ICharSequence?)editable ?? sb;
    }
}
