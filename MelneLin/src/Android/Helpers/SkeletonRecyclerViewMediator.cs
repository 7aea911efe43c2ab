using System;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Helpers
{
    /// <summary>
    /// Swaps a list between its placeholder adapter and its real adapter: the placeholder is shown
    /// while IsSkeleton is true.
    /// </summary>
    public class SkeletonRecyclerViewMediator
    {
        private readonly RecyclerView _recyclerView;
        private readonly RecyclerView.Adapter _skeletonAdapter;
        private readonly RecyclerView.Adapter _adapter;
        /// <summary>
        /// Null until the first assignment, so the first value always sets the list's adapter.
        /// </summary>
        private bool? _isSkeleton;

        public SkeletonRecyclerViewMediator(
            RecyclerView recyclerView,
            RecyclerView.Adapter skeletonAdapter,
            RecyclerView.Adapter adapter)
        {
            _recyclerView = recyclerView;
            _skeletonAdapter = skeletonAdapter;
            _adapter = adapter;
        }

        /// <summary>
        /// Raised after the adapters are swapped, with the new IsSkeleton value.
        /// </summary>
        public event EventHandler<bool> IsSkeletonChanged;

        public bool IsSkeleton
        {
            get => _isSkeleton == true;
            set
            {
                if (_isSkeleton == value)
                {
                    return;
                }

                _isSkeleton = value;
                _recyclerView.SetAdapter(value ? _skeletonAdapter : _adapter);
                IsSkeletonChanged?.Invoke(this, value);
            }
        }
    }
}
