/*
 * Equality comparer built from two delegates, so collections and LINQ can use ad hoc equality. The
 * delegates must agree: items the equality delegate calls equal must get the same hash, and null
 * handling is left to them.
 */
using System;
using System.Collections.Generic;

namespace MelneLin.Definitions.EqualityComparers
{
    public class DefaultEqualityComparer<TItem> : IEqualityComparer<TItem>
    {
        private readonly Func<TItem, TItem, bool> _equalsAction;
        private readonly Func<TItem, int> _getHashCodeAction;

        public DefaultEqualityComparer(Func<TItem, TItem, bool> equalsAction,
            Func<TItem, int> getHashCodeAction)
        {
            _equalsAction = equalsAction;
            _getHashCodeAction = getHashCodeAction;
        }

        public bool Equals(TItem x, TItem y)
        {
            return _equalsAction.Invoke(x, y);
        }

        public int GetHashCode(TItem obj)
        {
            return _getHashCodeAction.Invoke(obj);
        }
    }
}
