/*
 * Carries the start and end positions of a text selection, set once in the constructor and
 * read-only afterwards.
 */
using System;

namespace MelneLin.Android.Definitions.EventArgs
{
    public class SelectionChangedEventArgs : System.EventArgs
    {
        public SelectionChangedEventArgs(int selStart, int selEnd)
        {
            SelectionStart = selStart;
            SelectionEnd = selEnd;
        }

        public int SelectionStart { get; }
        public int SelectionEnd { get; }
    }
}
