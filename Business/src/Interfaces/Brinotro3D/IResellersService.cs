/*
 * Contract for fetching the Brinotro3D reseller list, which takes no paging input.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Responses.Brinotro3D;

namespace Business.Interfaces.Brinotro3D
{
    public interface IResellersService
    {
        Task<IEnumerable<ResellerItemResponse>> GetResellersAsync(CancellationToken token);
    }
}
