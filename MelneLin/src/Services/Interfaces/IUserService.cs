/*
 * Declares user account operations: cancellable email and password login, social login by
 * SocialAuthType, a cancellable Zendesk user search and store, and a synchronous Logout.
 */
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;

namespace MelneLin.Services.Interfaces
{
    public interface IUserService
    {
        Task SearchAndStoreZendeskUser(CancellationToken token);
        Task LoginAsync(string email, string password, CancellationToken token);
        Task LoginViaSocialAsync(SocialAuthType socialType, CancellationToken token);
        void Logout();
    }
}
