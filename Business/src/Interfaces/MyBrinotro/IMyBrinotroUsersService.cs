/*
 * Contract for MyBrinotro account calls. Login returns a LoginResponse, requesting and completing
 * a password reset each answer with a bool, and reading account info needs an AuthorizedRequest.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;

namespace Business.Interfaces.MyBrinotro
{
    public interface IMyBrinotroUsersService
    {
        Task<LoginResponse> LoginAsync(LoginRequest data, CancellationToken token);

        Task<bool> SendResetPasswordAsync(SendResetPasswordRequest data, CancellationToken token);

        Task<bool> ResetPasswordAsync(ResetPasswordRequest data, CancellationToken token);

        Task<InfoResponse> GetInfoAsync(AuthorizedRequest data, CancellationToken token);
    }
}
