/*
 * RestSharp client bound at construction to the MyBrinotro base URL.
 */
using RestSharp;

namespace Business.Clients
{
    public class MyBrinotroClient : RestClient, IMyBrinotroClient
    {
        public MyBrinotroClient(string baseUrl) : base(baseUrl)
        {
        }
    }
}
