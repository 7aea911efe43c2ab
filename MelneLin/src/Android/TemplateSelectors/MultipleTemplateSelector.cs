using System;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace MelneLin.Android.TemplateSelectors
{
    /// <summary>
    /// Picks an item's layout by the item itself, either directly or through a kind of item and
    /// the layout of that kind. The layout id also serves as the row's view type, so adapters that
    /// inflate the view type get the layout.
    /// </summary>
    public class MultipleTemplateSelector<TItem> : IMvxTemplateSelector
    {
        private readonly Func<TItem, int> _layoutSelector;

        public MultipleTemplateSelector(Func<TItem, int> layoutSelector)
        {
            _layoutSelector = layoutSelector;
        }

        public MultipleTemplateSelector(Func<TItem, int> itemTypeSelector, Func<int, int> layoutByItemType)
            : this(item => layoutByItemType(itemTypeSelector(item)))
        {
        }

        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject) => _layoutSelector((TItem)forItemObject);

        public int GetItemLayoutId(int fromViewType) => fromViewType;
    }
}
