// Stands in for the account service ("MyBrinotro"): sign-in over the user file Data/users.json,
// profile, scanners, applications, partners, password reset (the e-mailed link is written to the
// log), push tokens and the social sign-in redirect back to the app. State lives in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace Servers
{
    /// <summary>
    /// Keeps users, sessions and reset tokens in memory for as long as the process runs, and
    /// nothing is written back to the user file. Sign-in and social sign-in store a reference to
    /// the loaded user object under a fresh session token, and the list and push-token routes look
    /// the user up by that token. A password reset edits the same loaded object, so the next
    /// sign-in sees the new password.
    /// </summary>
    internal static class MyBrinotro
    {
        private static readonly string[] Providers = { "twitter", "facebook", "google" };

        public static void Map(WebApplication app)
        {
            var users = ServersApp.ReadData("users.json").AsArray().Select(x => x.AsObject()).ToList();
            var sessions = new ConcurrentDictionary<string, JsonObject>();
            var resetTokens = new ConcurrentDictionary<string, JsonObject>();
            var api = app.MapGroup("/mybrinotro/api/v1");

            JsonObject FindUser(string email) => users.FirstOrDefault(u =>
                string.Equals((string)u["email"], email?.Trim(), StringComparison.OrdinalIgnoreCase));
            JsonObject SignedIn(string authToken) => authToken != null && sessions.TryGetValue(authToken, out var u) ? u : null;
            string NewSession(JsonObject user)
            {
                var token = Guid.NewGuid().ToString("N");
                sessions[token] = user;
                return token;
            }
            IResult Unauthorized(string message) =>
                ServersApp.Json(new JsonObject { ["response"] = "error", ["msg"] = message }, 401);
            IResult Invalid(string field, string message) =>
                ServersApp.Json(new JsonObject { ["errors"] = new JsonObject { [field] = new JsonArray(message) } }, 422);
            IResult Ok() => ServersApp.Json(new JsonObject { ["response"] = "ok" });

            // GET lists for the user of the auth_token query parameter; an unknown token gives 401.
            void MapList(string path, string key, Func<JsonNode, HttpRequest, JsonNode> answer) =>
                api.MapGet(path, (HttpRequest request) =>
                {
                    var user = SignedIn(request.Query["auth_token"]);
                    return user == null
                        ? Unauthorized("Invalid auth token")
                        : ServersApp.Json(answer(user[key]?.DeepClone() ?? new JsonArray(), request));
                });

            api.MapPost("login.json", async (HttpRequest request) =>
            {
                var body = await ServersApp.ReadBodyAsync(request);
                var user = FindUser((string)body?["user"]?["email"]);
                if (user == null || (string)user["password"] != (string)body["user"]["password"])
                {
                    return Unauthorized("Invalid email or password.");
                }

                return ServersApp.Json(new JsonObject
                {
                    ["auth_token"] = NewSession(user),
                    ["identity"] = (string)user["info"]["identity"]
                });
            });

            MapList("info.json", "info", (info, _) => info);
            MapList("scanners.json", "scanners", (scanners, request) =>
            {
                // Certificate links kept as paths in the user file point at this server.
                foreach (var scanner in scanners.AsArray())
                {
                    var link = (string)scanner["certificate_link"];
                    if (link?.StartsWith("/") == true)
                    {
                        scanner["certificate_link"] = ServersApp.Origin(request) + link;
                    }
                }

                return new JsonObject { ["scanners"] = scanners };
            });
            MapList("applications.json", "applications", (applications, _) => new JsonObject { ["applications"] = applications });
            MapList("partners.json", "partners", (partners, request) =>
            {
                // Pages start at 0; without a page size the whole list is one page.
                int.TryParse(request.Query["page"], out var page);
                var perPage = int.TryParse(request.Query["per_page"], out var size) && size > 0 ? size : partners.AsArray().Count;
                return new JsonObject { ["partners"] = new JsonArray(partners.AsArray().Skip(Math.Max(page, 0) * perPage).Take(perPage)
                    .Select(x => x.DeepClone()).ToArray()) };
            });

            api.MapPost("send_reset_password.json", async (HttpRequest request) =>
            {
                var body = await ServersApp.ReadBodyAsync(request);
                var user = FindUser((string)body?["user"]?["email"]);
                if (user == null)
                {
                    return Invalid("email", "not found");
                }

                var token = Guid.NewGuid().ToString("N");
                resetTokens[token] = user;
                app.Logger.LogInformation("Reset password mail to {Email}: https://account.example/password/edit?reset_password_token={Token}",
                    (string)user["email"], token);
                return Ok();
            });

            api.MapPatch("reset_password.json", async (HttpRequest request) =>
            {
                var data = (await ServersApp.ReadBodyAsync(request))?["user"];
                var token = (string)data?["reset_password_token"];
                var password = (string)data?["password"];
                if (token == null || !resetTokens.TryGetValue(token, out var user))
                {
                    return Invalid("reset_password_token", "is invalid");
                }
                if (string.IsNullOrEmpty(password))
                {
                    return Invalid("password", "can't be blank");
                }
                if (password != (string)data["password_confirmation"])
                {
                    return Invalid("password_confirmation", "doesn't match Password");
                }

                // The token is spent only by a successful reset.
                resetTokens.TryRemove(token, out _);
                user["password"] = password;
                return Ok();
            });

            async System.Threading.Tasks.Task<IResult> FirebaseToken(HttpRequest request, bool add)
            {
                var body = await ServersApp.ReadBodyAsync(request);
                var user = SignedIn((string)body?["auth_token"]);
                if (user == null)
                {
                    return Unauthorized("Invalid auth token");
                }

                var firebaseToken = (string)body["firebase_token"];
                lock (user)
                {
                    var tokens = user["firebase_tokens"] as JsonArray ?? (JsonArray)(user["firebase_tokens"] = new JsonArray());
                    var present = tokens.FirstOrDefault(t => (string)t == firebaseToken);
                    if (present != null)
                    {
                        tokens.Remove(present);
                    }
                    if (add && !string.IsNullOrEmpty(firebaseToken))
                    {
                        tokens.Add(firebaseToken);
                    }
                }
                return Ok();
            }
            api.MapPost("firebase_token.json", (HttpRequest request) => FirebaseToken(request, true));
            api.MapDelete("firebase_token.json", (HttpRequest request) => FirebaseToken(request, false));

            // Social sign-in: the first user linked to the provider is signed in and sent back to
            // the app's callback scheme with access_token; error_code 1 when no account is linked,
            // 2 when the provider is not one the service knows.
            app.MapGet("/mybrinotro/auth/{provider}", (string provider, HttpRequest request) =>
            {
                string callback = request.Query["callback"];
                if (string.IsNullOrEmpty(callback))
                {
                    return Results.BadRequest();
                }

                var name = provider.EndsWith("_mobile") ? provider[..^"_mobile".Length] : null;
                if (!Providers.Contains(name))
                {
                    return Results.Redirect($"{callback}://callback?error_code=2");
                }

                var user = users.FirstOrDefault(u => u["social"]?.AsArray().Any(s => (string)s == name) == true);
                return Results.Redirect(user == null
                    ? $"{callback}://callback?error_code=1"
                    : $"{callback}://callback?access_token={NewSession(user)}");
            });

            // The certificate a scanner's certificate_link points at, as a small page.
            app.MapGet("/mybrinotro/certificates/{serial}", (string serial) =>
            {
                var scanner = users.SelectMany(u => u["scanners"]?.AsArray() ?? new JsonArray())
                    .FirstOrDefault(s => (string)s["serial_number"] == serial);
                return scanner == null
                    ? Results.NotFound()
                    : Results.Content(
                        $"<html><body><h1>Certificate</h1><p>Scanner {scanner["scanner_model"]}, serial number {serial}</p></body></html>",
                        "text/html");
            });
        }
    }
}
