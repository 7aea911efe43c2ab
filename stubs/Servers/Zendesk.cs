// Stands in for the Zendesk support API (v2): user search, a user's requested tickets with paging,
// tickets, comments, ticket creation and update with a comment and upload tokens, and uploads whose
// bytes are served back at the attachment's content_url. Basic auth is checked against the
// "Zendesk" settings. It starts from Data/zendesk.json and keeps its state in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;

namespace Servers
{
    /// <summary>
    /// Loads users and tickets once and moves each ticket's comments into a map keyed by ticket id.
    /// One lock guards those lists, the upload batches and the stored file bytes. New users,
    /// tickets, comments and attachments take their ids from one shared counter, which starts them
    /// at 1001. An upload returns a token that a later ticket creation or update spends to attach
    /// its files, while the bytes stay reachable at the attachment's content_url.
    /// </summary>
    internal static class Zendesk
    {
        private class Upload
        {
            public List<JsonObject> Attachments { get; } = new List<JsonObject>();
        }

        public static void Map(WebApplication app)
        {
            var data = ServersApp.ReadData("zendesk.json");
            var users = data["users"].AsArray().Select(x => x.AsObject()).ToList();
            var tickets = data["tickets"].AsArray().Select(x => x.AsObject()).ToList();
            var comments = tickets.ToDictionary(t => (long)t["id"], t => t["comments"].AsArray().Select(x => x.AsObject()).ToList());
            tickets.ForEach(t => t.Remove("comments"));
            var uploads = new Dictionary<string, Upload>();
            var files = new Dictionary<string, (string Type, byte[] Bytes)>();
            long nextId = 1000;
            var gate = new object();
            var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(
                $"{app.Configuration["Zendesk:User"]}:{app.Configuration["Zendesk:Password"]}"));

            IResult Error(int status, string error, string description) =>
                ServersApp.Json(new JsonObject { ["error"] = error, ["description"] = description }, status);
            IResult NotFound() => ServersApp.Json(new JsonObject
            {
                ["error"] = new JsonObject { ["title"] = "RecordNotFound", ["message"] = "Not found" }
            }, 404);
            JsonObject UserByEmail(string email, string name)
            {
                var user = users.FirstOrDefault(u => string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase));
                if (user == null && !string.IsNullOrEmpty(email))
                {
                    user = new JsonObject
                    {
                        ["id"] = ++nextId, ["name"] = name ?? email, ["email"] = email, ["created_at"] = ServersApp.Now(),
                        ["updated_at"] = ServersApp.Now(), ["verified"] = false, ["active"] = true, ["tags"] = new JsonArray()
                    };
                    users.Add(user);
                }
                return user;
            }
            // Adds a comment, joining the attachments of its upload tokens (each token is spent).
            void AddComment(JsonObject ticket, JsonNode comment, long authorId)
            {
                var attachments = new JsonArray();
                foreach (var token in comment["uploads"]?.AsArray().Select(x => (string)x) ?? Enumerable.Empty<string>())
                {
                    if (uploads.Remove(token, out var upload))
                    {
                        upload.Attachments.ForEach(a => attachments.Add(a.DeepClone()));
                    }
                }
                comments[(long)ticket["id"]].Add(new JsonObject
                {
                    ["id"] = ++nextId, ["type"] = "Comment", ["author_id"] = (long?)comment["author_id"] ?? authorId,
                    ["body"] = (string)comment["body"], ["public"] = true, ["created_at"] = ServersApp.Now(),
                    ["attachments"] = attachments
                });
                ticket["updated_at"] = ServersApp.Now();
            }
            // One page of a list with Zendesk's next_page/previous_page links and total count.
            JsonObject Page(string key, IEnumerable<JsonObject> items, HttpRequest request)
            {
                var all = items.ToList();
                int.TryParse(request.Query["page"], out var page);
                int.TryParse(request.Query["per_page"], out var perPage);
                page = Math.Max(page, 1);
                perPage = perPage < 1 ? 100 : Math.Min(perPage, 100);
                string Link(int p) => $"{ServersApp.Origin(request)}{request.Path}?page={p}&per_page={perPage}";
                return new JsonObject
                {
                    [key] = new JsonArray(all.Skip((page - 1) * perPage).Take(perPage).Select(x => x.DeepClone()).ToArray()),
                    ["next_page"] = page * perPage < all.Count ? Link(page + 1) : null,
                    ["previous_page"] = page > 1 ? Link(page - 1) : null,
                    ["count"] = all.Count
                };
            }
            IEnumerable<JsonObject> Sort(IEnumerable<JsonObject> items, HttpRequest request, string defaultKey)
            {
                var key = request.Query["sort_by"].FirstOrDefault() ?? defaultKey;
                return request.Query["sort_order"] == "desc"
                    ? items.OrderByDescending(x => (string)x[key]).ThenByDescending(x => (long)x["id"])
                    : items.OrderBy(x => (string)x[key]).ThenBy(x => (long)x["id"]);
            }

            // Only the one exact Basic header built from the settings passes. Zendesk also accepts
            // API-token and OAuth credentials, and those get 401 here.
            var api = app.MapGroup("/zendesk/api/v2").AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization == expected
                    ? await next(context)
                    : Error(401, "Couldn't authenticate you", null));

            api.MapGet("users/search", (HttpRequest request) =>
            {
                string query = request.Query["query"];
                lock (gate)
                {
                    // Matches only an exact email or part of the name, unlike Zendesk's search,
                    // which parses its query syntax such as field:value terms.
                    return ServersApp.Json(Page("users", users.Where(u => !string.IsNullOrEmpty(query)
                        && (string.Equals((string)u["email"], query, StringComparison.OrdinalIgnoreCase)
                            || ((string)u["name"]).Contains(query, StringComparison.OrdinalIgnoreCase))), request));
                }
            });

            api.MapGet("users/{userId:long}/tickets/requested", (long userId, HttpRequest request) =>
            {
                lock (gate)
                {
                    return users.Any(u => (long)u["id"] == userId)
                        ? ServersApp.Json(Page("tickets", Sort(tickets.Where(t => (long)t["requester_id"] == userId), request, "created_at"), request))
                        : NotFound();
                }
            });

            api.MapGet("tickets/{id:long}", (long id) =>
            {
                lock (gate)
                {
                    var ticket = tickets.FirstOrDefault(t => (long)t["id"] == id);
                    return ticket == null ? NotFound() : ServersApp.Json(new JsonObject { ["ticket"] = ticket.DeepClone() });
                }
            });

            api.MapGet("tickets/{id:long}/comments", (long id, HttpRequest request) =>
            {
                lock (gate)
                {
                    return comments.TryGetValue(id, out var list)
                        ? ServersApp.Json(Page("comments", Sort(list, request, "created_at"), request))
                        : NotFound();
                }
            });

            api.MapPost("tickets", async (HttpRequest request) =>
            {
                var data = (await ServersApp.ReadBodyAsync(request))?["ticket"];
                var comment = data?["comment"];
                var body = (string)comment?["body"];
                lock (gate)
                {
                    var requester = UserByEmail((string)data?["requester"]?["email"], (string)data?["requester"]?["name"]);
                    if (string.IsNullOrWhiteSpace(body) || requester == null)
                    {
                        return Error(422, "RecordInvalid", "Record validation errors");
                    }

                    var id = ++nextId;
                    var ticket = new JsonObject
                    {
                        ["id"] = id, ["url"] = $"{ServersApp.Origin(request)}/zendesk/api/v2/tickets/{id}.json",
                        ["created_at"] = ServersApp.Now(), ["updated_at"] = ServersApp.Now(), ["type"] = null,
                        ["subject"] = (string)comment["subject"] ?? new string(body.Trim().Split('\n')[0].Take(50).ToArray()),
                        ["description"] = body, ["priority"] = (string)comment["priority"], ["status"] = "new",
                        ["requester_id"] = (long)requester["id"], ["assignee_id"] = null,
                        ["email_cc_ids"] = new JsonArray((data["email_ccs"]?.AsArray() ?? new JsonArray())
                            .Where(cc => (string)cc["action"] != "delete")
                            .Select(cc => UserByEmail((string)cc["user_email"], null))
                            .Where(u => u != null).Select(u => (JsonNode)(long)u["id"]).ToArray()),
                        ["tags"] = new JsonArray(), ["custom_fields"] = new JsonArray(), ["fields"] = new JsonArray()
                    };
                    tickets.Add(ticket);
                    comments[id] = new List<JsonObject>();
                    AddComment(ticket, comment, (long)requester["id"]);
                    return ServersApp.Json(new JsonObject { ["ticket"] = ticket.DeepClone() }, 201);
                }
            });

            api.MapPut("tickets/{id:long}", async (long id, HttpRequest request) =>
            {
                var comment = (await ServersApp.ReadBodyAsync(request))?["ticket"]?["comment"];
                lock (gate)
                {
                    var ticket = tickets.FirstOrDefault(t => (long)t["id"] == id);
                    if (ticket == null)
                    {
                        return NotFound();
                    }
                    if ((string)ticket["status"] == "closed")
                    {
                        return Error(422, "RecordInvalid", "Status: closed prevents ticket update");
                    }
                    if (comment != null)
                    {
                        var requesterId = (long)ticket["requester_id"];
                        AddComment(ticket, comment, requesterId);
                        // A comment from the requester reopens a ticket waiting on them or solved.
                        if (((long?)comment["author_id"] ?? requesterId) == requesterId
                            && (string)ticket["status"] is "pending" or "solved")
                        {
                            ticket["status"] = "open";
                        }
                    }
                    return ServersApp.Json(new JsonObject { ["ticket"] = ticket.DeepClone() });
                }
            });

            api.MapPost("uploads", async (HttpRequest request) =>
            {
                string fileName = request.Query["filename"];
                string token = request.Query["token"];
                if (string.IsNullOrEmpty(fileName))
                {
                    return Error(400, "InvalidParameter", "filename is required");
                }

                using var buffer = new MemoryStream();
                await request.Body.CopyToAsync(buffer);
                if (!new FileExtensionContentTypeProvider().TryGetContentType(fileName, out var contentType))
                {
                    contentType = "application/octet-stream";
                }
                lock (gate)
                {
                    if (!string.IsNullOrEmpty(token) && !uploads.ContainsKey(token))
                    {
                        return NotFound();
                    }
                    // A known token adds this file to that upload batch; without one a batch starts.
                    if (string.IsNullOrEmpty(token))
                    {
                        token = Guid.NewGuid().ToString("N");
                        uploads[token] = new Upload();
                    }

                    var fileToken = Guid.NewGuid().ToString("N");
                    files[fileToken] = (contentType, buffer.ToArray());
                    var attachment = new JsonObject
                    {
                        ["id"] = ++nextId, ["file_name"] = fileName,
                        ["content_url"] = $"{ServersApp.Origin(request)}/zendesk/attachments/token/{fileToken}/?name={Uri.EscapeDataString(fileName)}",
                        ["content_type"] = contentType, ["size"] = buffer.Length, ["deleted"] = false, ["thumbnails"] = new JsonArray()
                    };
                    uploads[token].Attachments.Add(attachment);
                    return ServersApp.Json(new JsonObject
                    {
                        ["upload"] = new JsonObject
                        {
                            ["token"] = token, ["attachment"] = attachment.DeepClone(),
                            ["attachments"] = new JsonArray(uploads[token].Attachments.Select(a => a.DeepClone()).ToArray())
                        }
                    }, 201);
                }
            });

            // Attachment content, reached by its token URL without basic auth.
            app.MapGet("/zendesk/attachments/token/{fileToken}", (string fileToken) =>
            {
                lock (gate)
                {
                    return files.TryGetValue(fileToken, out var file) ? Results.Bytes(file.Bytes, file.Type) : Results.NotFound();
                }
            });
        }
    }
}
