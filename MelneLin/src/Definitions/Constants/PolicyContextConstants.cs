/*
 * Holds one policy-context key string, named for the resellers lookup.
 */
namespace MelneLin.Definitions.Constants
{
    public static class PolicyContextConstants
    {
        public const string RESELLERS_SERVICE_GET_RESELLERS = "ResellersServiceGetResellers";
    }
}
