/*
 * Abstract base for certification entries, whose subclasses fill Text from a text provider.
 */
using MvvmCross.Localization;

namespace MelneLin.ViewModels.Resellers
{
    public abstract class CertificationItem
    {
        public string Text { get; protected set; }
        
        public abstract void SetText(IMvxTextProvider textProvider);
    }
}
