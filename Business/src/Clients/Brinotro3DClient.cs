/*
 * RestSharp client bound at construction to the Brinotro3D base URL.
 */
using RestSharp;

namespace Business.Clients
{
    public class Brinotro3DClient : RestClient, IBrinotro3DClient
    {
        public Brinotro3DClient(string baseUrl) : base(baseUrl)
        {
        }
    }
}
