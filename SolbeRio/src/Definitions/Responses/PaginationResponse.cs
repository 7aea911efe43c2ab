using System.Collections.Generic;

namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// One page of items; CanLoadMore tells whether items remain after it.
    /// </summary>
    public class PaginationResponse<T>
    {
        public IEnumerable<T> Items { get; set; }
        public bool CanLoadMore { get; set; }
    }
}
