/*
 * Adds a batch of subscriptions to a CompositeDisposable so they are disposed together with it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace MelneLin.Helpers
{
    public static class CompositeDisposableExtensions
    {
        #region Public helpers
        public static void AddSubscriptions(this CompositeDisposable compositeDisposable, IEnumerable<IDisposable> items)
        {
            // A null batch is ignored. Otherwise each item is added through the ForEach helper.
            if (items != null)
            {
                items.ForEach(compositeDisposable.Add);
            }
        }
        #endregion
    }
}
