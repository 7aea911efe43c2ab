/*
 * Immutable action-sheet setup with an optional title, the buttons and a cancel label. The
 * string-list constructors wrap each string in a non-destructive SheetButton and delegate to the
 * SheetButton forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneLin.Definitions.Models
{
    public class SheetConfig
    {
        /// <summary>
        /// ToArray runs the mapping immediately, so later changes to the source list do not alter
        /// the sheet. A null list throws here.
        /// </summary>
        [Obsolete("Use SheetConfig(string title, IEnumerable<SheetButton> buttons, string cancelButton) ctor")]
        public SheetConfig(IEnumerable<string> buttons, string cancelButton)
            : this(buttons.Select(x => new SheetButton(x)).ToArray(), cancelButton)
        {
        }
        /// <summary>
        /// Stores the sequence as given, without copying. Title stays null in this form.
        /// </summary>
        public SheetConfig(IEnumerable<SheetButton> buttons, string cancelButton)
        {
            Buttons = buttons;
            CancelButton = cancelButton;
        }

        [Obsolete("Use SheetConfig(string title, IEnumerable<SheetButton> buttons, string cancelButton) ctor")]
        public SheetConfig(string title, IEnumerable<string> buttons, string cancelButton)
            : this(title, buttons.Select(x => new SheetButton(x)).ToArray(), cancelButton)
        {
        }
        public SheetConfig(string title, IEnumerable<SheetButton> buttons, string cancelButton)
            : this(buttons, cancelButton)
        {
            Title = title;
        }

        public string Title { get; }
        public IEnumerable<SheetButton> Buttons { get; }
        public string CancelButton { get; }
    }
}
