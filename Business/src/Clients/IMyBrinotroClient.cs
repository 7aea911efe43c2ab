using RestSharp;

namespace Business.Clients
{
    /// <summary>
    /// REST client bound to this API's base URL; services take it by this type.
    /// </summary>
    public interface IMyBrinotroClient : IRestClient
    {
    }
}
