// Stands in for the four servers the app talks to (the account service, Zendesk, the reseller
// directory and YouTube's playlist items): one ASP.NET Core program bound to 127.0.0.1 on the port
// set in appsettings.json ("Port"), each service under its own path prefix.
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Servers
{
    public static class ServersApp
    {
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the program with every service mapped; "--Port=0" picks a free port.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            var app = builder.Build();
            app.Urls.Add($"http://127.0.0.1:{app.Configuration.GetValue("Port", 5080)}");

            MyBrinotro.Map(app);
            Zendesk.Map(app);
            Catalog.Map(app);

            return app;
        }

        internal static JsonNode ReadData(string fileName)
        {
            return JsonNode.Parse(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", fileName)),
                documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
        }

        /// <summary>
        /// The JSON body of the request, or null when it is missing or malformed.
        /// </summary>
        internal static async Task<JsonNode> ReadBodyAsync(HttpRequest request)
        {
            try
            {
                return await JsonNode.ParseAsync(request.Body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        internal static IResult Json(JsonNode node, int statusCode = 200)
        {
            return Results.Text(node?.ToJsonString(WriteOptions) ?? "{}", "application/json", Encoding.UTF8, statusCode);
        }

        internal static string Origin(HttpRequest request)
        {
            return $"{request.Scheme}://{request.Host}";
        }

        internal static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
        }
    }
}
