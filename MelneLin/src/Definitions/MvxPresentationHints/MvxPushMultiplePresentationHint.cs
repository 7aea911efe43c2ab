/*
 * Presentation hint naming several view models to push together, with animation off by default. It
 * passes a null bundle to the base hint.
 */
using MvvmCross.ViewModels;
using System.Collections.Generic;

namespace MelneLin.Definitions.MvxPresentationHints
{
    public class MvxPushMultiplePresentationHint : MvxPresentationHint
    {
        public MvxPushMultiplePresentationHint(IEnumerable<IMvxViewModel> targetViewModels, bool animated = false)
            : base((MvxBundle)null)
        {
            TargetViewModels = targetViewModels;
            Animated = animated;
        }

        public IEnumerable<IMvxViewModel> TargetViewModels { get; }

        public bool Animated { get; }
    }
}
