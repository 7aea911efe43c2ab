/*
 * Immutable text for a dialog: a title, a message and one or two button labels.
 */
namespace MelneLin.Definitions.Models
{
    public class DialogConfig
    {
        /// <summary>
        /// The one-button form leaves NegativeButton null.
        /// </summary>
        public DialogConfig(string title, string message, string positiveButton)
        {
            Title = title;
            Message = message;
            PositiveButton = positiveButton;
        }

        /// <summary>
        /// Chains to the one-button constructor first, then adds the negative button label.
        /// </summary>
        public DialogConfig(string title, string message, string positiveButton, string negativeButton) 
            : this(title, message, positiveButton)
        {
            NegativeButton = negativeButton;
        }

        public string Title { get; }
        public string Message { get; }
        public string PositiveButton { get; }
        public string NegativeButton { get; }
    }
}
