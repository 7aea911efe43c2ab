using System;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace MelneLin.Android.TemplateSelectors
{
    /// <summary>
    /// Picks an item's layout by the item itself. With one function the layout id serves as the
    /// view type; with two, the first gives the view type and the second its layout.
    /// </summary>
    public class MultipleTemplateSelector<TItem> : IMvxTemplateSelector
    {
        private readonly Func<TItem, int> _viewTypeSelector;
        private readonly Func<int, int> _layoutSelector;

        public MultipleTemplateSelector(Func<TItem, int> layoutSelector)
            : this(layoutSelector, viewType => viewType)
        {
        }

        public MultipleTemplateSelector(Func<TItem, int> viewTypeSelector, Func<int, int> layoutSelector)
        {
            _viewTypeSelector = viewTypeSelector;
            _layoutSelector = layoutSelector;
        }

        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject) => _viewTypeSelector((TItem)forItemObject);

        public int GetItemLayoutId(int fromViewType) => _layoutSelector(fromViewType);
    }
}
