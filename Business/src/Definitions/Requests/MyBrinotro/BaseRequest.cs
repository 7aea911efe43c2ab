/*
 * Base for MyBrinotro requests, with platform and version fixed at construction and read-only.
 */
namespace Business.Definitions.Requests.MyBrinotro
{
    public abstract class BaseRequest
    {
        protected BaseRequest(string platform, string version)
        {
            Platform = platform;
            Version = version;
        }

        public string Platform { get; }
        public string Version { get; }
    }
}
