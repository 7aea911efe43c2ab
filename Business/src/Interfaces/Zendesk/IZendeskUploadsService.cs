/*
 * Contract for uploading file bytes to Zendesk, returning an UploadResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;

namespace Business.Interfaces.Zendesk
{
    public interface IZendeskUploadsService
    {
        Task<UploadResponse> UploadFilesAsync(UploadRequest data, CancellationToken token);
    }
}
