/*
 * WebClient subclass whose request hook returns the base request unchanged, so it behaves as
 * WebClient.
 */
using System.Net;

namespace MelneLin.Definitions.Clients
{
    public class IgnoreCertificateValidationWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(System.Uri address)
        {
            var wr = base.GetWebRequest(address);

            return wr;
        }
    }
}
