/*
 * RestSharp client bound at construction to the Zendesk base URL.
 */
using RestSharp;

namespace Business.Clients
{
    public class ZendeskClient : RestClient, IZendeskClient
    {
        public ZendeskClient(string baseUrl) : base(baseUrl)
        {
        }
    }
}
