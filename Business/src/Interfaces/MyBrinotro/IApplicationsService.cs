/*
 * Contract for fetching applications from MyBrinotro with an AuthorizedRequest, returning an
 * ApplicationsResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;

namespace Business.Interfaces.MyBrinotro
{
    public interface IApplicationsService
    {
        Task<ApplicationsResponse> GetApplicationsAsync(AuthorizedRequest data, CancellationToken token);
    }
}
