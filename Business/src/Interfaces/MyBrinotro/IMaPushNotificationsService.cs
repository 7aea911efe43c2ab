/*
 * Contract for sending and deleting a Firebase token with MyBrinotro, each call answering with a
 * bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Requests.MyBrinotro;

namespace Business.Interfaces.MyBrinotro
{
    public interface IMaPushNotificationsService
    {
        Task<bool> SendFirebaseTokenAsync(SendFirebaseTokenRequest data, CancellationToken token);

        Task<bool> DeleteFirebaseTokenAsync(DeleteFirebaseTokenRequest data, CancellationToken token);
    }
}
