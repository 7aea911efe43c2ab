/*
 * Pulls a password-reset token out of an app link's query string.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace MelneLin.Helpers
{
    public static class AppLinksHelper
    {
        #region Public helpers
        public static string GetResetPasswordTokenFromUriQuery(string query)
        {
            // The anchors require the whole query to be exactly reset_password_token= followed by
            // the token, so a leading ? or another parameter means no match and null is returned.
            return Regex.Matches(query, @"^reset_password_token=(?<token>.+)$")
                        .Cast<Match>()
                        .SelectMany(x => x.Groups.Cast<Group>())
                        .FirstOrDefault(x => x.Name == "token")?.Value;
        }
        #endregion

    }
}
