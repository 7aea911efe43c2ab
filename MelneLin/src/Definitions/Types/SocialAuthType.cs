/*
 * Social sign-in providers are Twitter, Facebook or Google, and Twitter is 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum SocialAuthType
    {
        Twitter,
        Facebook,
        Google
    }
}
