/*
 * Contract for fetching scanners from MyBrinotro with an AuthorizedRequest, returning a
 * ScannersResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;

namespace Business.Interfaces.MyBrinotro
{
    public interface IScannersService
    {
        Task<ScannersResponse> GetScannersAsync(AuthorizedRequest data, CancellationToken token);
    }
}
