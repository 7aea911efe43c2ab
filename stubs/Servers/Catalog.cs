// Stands in for the reseller directory ("Brinotro3D", GET reseller) and YouTube Data API v3's
// playlistItems: both answer from data files (Data/resellers.json, Data/playlists.json); YouTube
// checks the "key" query parameter against the "YouTube:ApiKey" setting.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;

namespace Servers
{
    /// <summary>
    /// Reads both data files once, when the routes are mapped, so edits to them show only after a
    /// restart. The playlist route checks the key first, then the part list, then the playlist id.
    /// It then pages that playlist's array by a numeric offset and copies only the requested parts
    /// into each item.
    /// </summary>
    internal static class Catalog
    {
        public static void Map(WebApplication app)
        {
            var resellers = ServersApp.ReadData("resellers.json");
            var playlists = ServersApp.ReadData("playlists.json").AsObject();
            var apiKey = app.Configuration["YouTube:ApiKey"];

            app.MapGet("/brinotro3d/reseller", () => ServersApp.Json(resellers));

            IResult YouTubeError(int code, string reason, string message) => ServersApp.Json(new JsonObject
            {
                ["error"] = new JsonObject
                {
                    ["code"] = code, ["message"] = message,
                    ["errors"] = new JsonArray(new JsonObject { ["message"] = message, ["reason"] = reason })
                }
            }, code);

            app.MapGet("/youtube/v3/playlistItems", (HttpRequest request) =>
            {
                if (string.IsNullOrEmpty(apiKey) || request.Query["key"] != apiKey)
                {
                    return YouTubeError(400, "keyInvalid", "API key not valid. Please pass a valid API key.");
                }

                // "part" may repeat or hold a comma-separated list; only the named parts are sent.
                var parts = request.Query["part"].SelectMany(p => p.Split(',')).Select(p => p.Trim()).ToList();
                if (parts.Count == 0)
                {
                    return YouTubeError(400, "required", "No filter selected. Expected one of: playlistId, id");
                }
                string playlistId = request.Query["playlistId"];
                if (string.IsNullOrEmpty(playlistId) || !playlists.TryGetPropertyValue(playlistId, out var playlist))
                {
                    return YouTubeError(404, "playlistNotFound", "The playlist identified with the request's playlistId parameter cannot be found.");
                }

                var items = playlist.AsArray();
                var max = int.TryParse(request.Query["maxResults"], out var m) ? Math.Clamp(m, 0, 50) : 5;
                // Here pageToken is a plain item offset such as "5", unlike YouTube, whose page
                // tokens are opaque strings.
                var offset = int.TryParse(request.Query["pageToken"], out var o) ? Math.Max(o, 0) : 0;
                var origin = ServersApp.Origin(request);
                var page = new JsonArray();
                foreach (var item in items.Skip(offset).Take(max))
                {
                    var answer = new JsonObject { ["kind"] = "youtube#playlistItem", ["id"] = item["id"]?.DeepClone() };
                    foreach (var part in parts.Where(p => item[p] != null))
                    {
                        answer[part] = item[part].DeepClone();
                    }
                    // Thumbnail URLs are kept as paths on this server in the data file.
                    foreach (var thumbnail in (answer["snippet"]?["thumbnails"]?.AsObject() ?? new JsonObject()).Select(t => t.Value))
                    {
                        thumbnail["url"] = origin + (string)thumbnail["url"];
                    }
                    page.Add(answer);
                }

                return ServersApp.Json(new JsonObject
                {
                    ["kind"] = "youtube#playlistItemListResponse",
                    ["nextPageToken"] = offset + max < items.Count ? (offset + max).ToString() : null,
                    ["items"] = page,
                    ["pageInfo"] = new JsonObject { ["totalResults"] = items.Count, ["resultsPerPage"] = max }
                });
            });
        }
    }
}
