/*
 * RestSharp client bound at construction to the YouTube base URL.
 */
using RestSharp;

namespace Business.Clients
{
    public class YouTubeClient : RestClient, IYouTubeClient
    {
        public YouTubeClient(string baseUrl) : base(baseUrl)
        {
        }
    }
}
