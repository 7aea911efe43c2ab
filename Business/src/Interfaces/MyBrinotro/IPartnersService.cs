/*
 * Contract for fetching MyBrinotro partners one page at a time through a PageableRequest.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;

namespace Business.Interfaces.MyBrinotro
{
    public interface IPartnersService
    {
        Task<PartnersResponse> GetPartnersAsync(PageableRequest data, CancellationToken token);
    }
}
