using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Business.Brinotro3D;
using Business.Clients;
using Business.Definitions.Exceptions;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Responses.Zendesk;
using Business.Definitions.Types;
using Business.Definitions.Types.Brinotro3D;
using Business.Definitions.Types.MyBrinotro;
using Business.Definitions.Types.Zendesk;
using Business.MyBrinotro;
using Business.YouTube;
using Business.Zendesk;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// Starts the server stand-ins (stubs/Servers) on a free loopback port for the tests.
    /// </summary>
    public sealed class ServersFixture : IAsyncLifetime
    {
        /// <summary>
        /// Set only by InitializeAsync, so BaseUrl and the configuration reads work only after
        /// xUnit has called it.
        /// </summary>
        public WebApplication App { get; private set; }

        /// <summary>
        /// Read from the started app rather than from configuration, because with port 0 the real
        /// port is only known once the server listens.
        /// </summary>
        public string BaseUrl => App.Urls.First();

        public async Task InitializeAsync()
        {
            // Port 0 lets the operating system pick the port.
            App = Servers.ServersApp.Build(new[] { "--Port=0" });
            await App.StartAsync();
        }

        public async Task DisposeAsync()
        {
            // Stops the server and frees its port once every test in the class has run.
            await App.DisposeAsync();
        }
    }

    /// <summary>
    /// The Business services against the server stand-ins, with clients joined as App.cs joins them.
    /// </summary>
    public class ServicesTests : IClassFixture<ServersFixture>
    {
        /// <summary>
        /// Platform and Version go into every MyBrinotro request constructor.
        /// </summary>
        private const string Platform = "android";
        private const string Version = "1.0";
        private static readonly CancellationToken None = CancellationToken.None;
        private readonly ServersFixture _servers;

        public ServicesTests(ServersFixture servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// Sets the JSON Content-Type header and Newtonsoft serialization on the client, then
        /// returns the same client. The generic return keeps the concrete client type for the
        /// service constructors. camelCase true renames properties to camelCase. False leaves the
        /// resolver null, so the default names or attribute names are kept.
        /// NullValueHandling.Ignore leaves unset optional fields out of request bodies.
        /// </summary>
        private static TClient Join<TClient>(TClient client, bool camelCase = true) where TClient : IRestClient
        {
            client.AddDefaultHeader("Content-Type", "application/json");
            client.UseNewtonsoftJson(new JsonSerializerSettings
            {
                ContractResolver = camelCase ? new CamelCasePropertyNamesContractResolver() : null,
                NullValueHandling = NullValueHandling.Ignore
            });
            return client;
        }

        /// <summary>
        /// Basic authentication with the configured user and the given password; the test passes
        /// "wrong" to reach the Unauthorized path.
        /// </summary>
        private ZendeskClient Zendesk(string password)
        {
            var client = Join(new ZendeskClient(_servers.BaseUrl + "/zendesk/api/v2/"));
            client.Authenticator = new HttpBasicAuthenticator(_servers.App.Configuration["Zendesk:User"], password);
            return client;
        }

        /// <summary>
        /// The key goes on every request as a query parameter. camelCase is off for this client
        /// only.
        /// </summary>
        private YouTubeClient YouTube(string key)
        {
            var client = new YouTubeClient(_servers.BaseUrl + "/youtube/v3/");
            client.AddDefaultQueryParameter("key", key);
            return Join(client, camelCase: false);
        }

        /// <summary>
        /// Later calls reuse login.AuthToken, so the failed and successful sign-ins must run before
        /// the account, scanner, application, partner and push calls.
        /// </summary>
        [Fact]
        public async Task MyBrinotro_SignsIn_ReadsAccount_AndMapsErrors()
        {
            var client = Join(new MyBrinotroClient(_servers.BaseUrl + "/mybrinotro/api/v1/"));
            var users = new MyBrinotroUsersService(client, NullLogger<MyBrinotroUsersService>.Instance);

            // A wrong password must surface as a typed Unauthorized exception that carries the
            // server's message.
            var wrong = await Assert.ThrowsAsync<BusinessException<UnauthorizedErrorResponse>>(() => users.LoginAsync(
                new LoginRequest(Platform, Version) { User = new LoginUserData { Email = "anna.meyer@example.com", Password = "nope" } }, None));
            Assert.Equal(BusinessExceptionType.Unauthorized, wrong.Type);
            Assert.Equal("Invalid email or password.", wrong.Error.Message);

            var login = await users.LoginAsync(
                new LoginRequest(Platform, Version) { User = new LoginUserData { Email = "anna.meyer@example.com", Password = "Secret123" } }, None);
            var authorized = new AuthorizedRequest(Platform, Version) { AuthToken = login.AuthToken };
            Assert.Equal("Anna Meyer", (await users.GetInfoAsync(authorized, None)).Name);

            var scanners = (await new ScannersService(client, NullLogger<ScannersService>.Instance).GetScannersAsync(authorized, None)).Scanners;
            Assert.Equal(ScannerType.Ray, scanners.First().ScannerType);
            var studio = (await new ApplicationsService(client, NullLogger<ApplicationsService>.Instance).GetApplicationsAsync(authorized, None)).Applications.First();
            // Only calendar dates are compared, so the time of day of StartsAt does not matter.
            Assert.Equal(new DateTimeOffset(2021, 3, 5, 0, 0, 0, TimeSpan.Zero).Date, studio.Installations.First().StartsAt.Value.Date);
            Assert.Contains((await new PartnersService(client, NullLogger<PartnersService>.Instance)
                .GetPartnersAsync(new Definitions.Requests.MyBrinotro.PageableRequest(Platform, Version) { AuthToken = login.AuthToken }, None)).Partners, p => p.IsMyPartner == true);
            // The second page of one partner holds the second partner.
            Assert.Equal("Alpen 3D AG", Assert.Single((await new PartnersService(client, NullLogger<PartnersService>.Instance)
                .GetPartnersAsync(new Definitions.Requests.MyBrinotro.PageableRequest(Platform, Version, 1, 1) { AuthToken = login.AuthToken }, None)).Partners).Name);

            var push = new MaPushNotificationsService(client, NullLogger<MaPushNotificationsService>.Instance);
            Assert.True(await push.SendFirebaseTokenAsync(new SendFirebaseTokenRequest(Platform, Version) { AuthToken = login.AuthToken, FirebaseToken = "fcm-1" }, None));
            Assert.True(await push.DeleteFirebaseTokenAsync(new DeleteFirebaseTokenRequest(Platform, Version) { AuthToken = login.AuthToken, FirebaseToken = "fcm-1" }, None));

            // The token "expired" makes an authorized call fail the same way as a wrong password.
            var expired = await Assert.ThrowsAsync<BusinessException<UnauthorizedErrorResponse>>(() =>
                users.GetInfoAsync(new AuthorizedRequest(Platform, Version) { AuthToken = "expired" }, None));
            Assert.Equal(BusinessExceptionType.Unauthorized, expired.Type);
            // An unknown email comes back as an unprocessable-entity error whose Errors dictionary
            // is keyed by field name, here "email".
            var unknownEmail = await Assert.ThrowsAsync<BusinessException<UnprocessableEntityErrorResponse>>(() => users.SendResetPasswordAsync(
                new SendResetPasswordRequest(Platform, Version) { User = new SendResetPasswordData { Email = "nobody@example.com" } }, None));
            Assert.True(unknownEmail.Error.Errors.ContainsKey("email"));
            var badToken = await Assert.ThrowsAsync<BusinessException<UnprocessableEntityErrorResponse>>(() => users.ResetPasswordAsync(
                new ResetPasswordRequest(Platform, Version) { User = new ResetPasswordData { ResetPasswordToken = "used", Password = "a1", PasswordConfirmation = "a1" } }, None));
            Assert.Equal(BusinessExceptionType.UnprocessableEntity, badToken.Type);
        }

        /// <summary>
        /// Needs the configured password, the user found by email, and one upload token that
        /// collects two files, all before the ticket is created.
        /// </summary>
        [Fact]
        public async Task Zendesk_Tickets_Comments_Uploads_AndErrors()
        {
            // A wrong Zendesk password maps to Unauthorized with the BaseError body, not a
            // separate error type.
            var denied = await Assert.ThrowsAsync<BusinessException<BaseError>>(() =>
                new ZendeskUsersService(Zendesk("wrong"), NullLogger<ZendeskUsersService>.Instance).SearchUsersAsync("anna.meyer@example.com", None));
            Assert.Equal(BusinessExceptionType.Unauthorized, denied.Type);
            Assert.Equal("Couldn't authenticate you", denied.Error.Error);

            var client = Zendesk(_servers.App.Configuration["Zendesk:Password"]);
            var user = (await new ZendeskUsersService(client, NullLogger<ZendeskUsersService>.Instance).SearchUsersAsync("anna.meyer@example.com", None)).Users.Single();
            var uploads = new ZendeskUploadsService(client, NullLogger<ZendeskUploadsService>.Instance);
            var first = await uploads.UploadFilesAsync(new UploadRequest { Data = new byte[] { 1, 2, 3 }, FileName = "scan.jpg" }, None);
            // Passing the first upload's Token adds this file to the same upload, so the token now
            // stands for two attachments.
            var both = await uploads.UploadFilesAsync(new UploadRequest { Data = new byte[] { 4, 5 }, FileName = "log.txt", Token = first.Upload.Token }, None);
            Assert.Equal(2, both.Upload.Attachments.Count());

            var tickets = new TicketsService(client, NullLogger<TicketsService>.Instance);
            var created = await tickets.CreateTicketAsync(new CreateTicketRequest
            {
                Ticket = new CreateTicketData
                {
                    Comment = new CreateTicketComment { Body = "Scanner is slow", Uploads = new[] { both.Upload.Token } },
                    Requester = new Requester { Email = user.Email, Name = user.Name }
                }
            }, None);
            // A new ticket starts with status New.
            Assert.Equal(TicketStatusType.New, created.Ticket.Status);
            await tickets.UpdateTicketAsync(created.Ticket.Id, new CreateTicketRequest
            {
                Ticket = new CreateTicketData { Comment = new CreateTicketComment { Body = "Any news?", AuthorId = user.Id } }
            }, None);

            var comments = (await tickets.GetTicketCommentsAsync(created.Ticket.Id, None)).Comments.ToList();
            // The comments are expected in this order, so comments[1] is the ticket's creating
            // comment, which carries the uploaded files.
            Assert.Equal(new[] { "Any news?", "Scanner is slow" }, comments.Select(c => c.Body));
            var attachment = comments[1].Attachments.First(a => a.FileName == "scan.jpg");
            // Downloads the attachment from its ContentUrl with a plain HttpClient and expects the
            // exact bytes sent with the first upload.
            Assert.Equal(new byte[] { 1, 2, 3 }, await new HttpClient().GetByteArrayAsync(attachment.ContentUrl));

            var page = await tickets.GetUsersRequestedTicketsAsync(new UsersRequestedTicketsRequest(user.Id, 1, 2), None);
            Assert.Equal(created.Ticket.Id, page.Tickets.First().Id);
            // A total of 4 together with a non-null NextPage shows that the result is split into
            // pages.
            Assert.Equal(4, page.Count);
            Assert.NotNull(page.NextPage);
            // The markdown image link in the seeded agent comment is stripped by the converter.
            Assert.DoesNotContain("![", (await tickets.GetTicketCommentsAsync(501, None)).Comments.First().Body);

            // An unknown id maps to the NotFoundError body, whose nested Error carries the title.
            var missing = await Assert.ThrowsAsync<BusinessException<NotFoundError>>(() => tickets.GetTicketAsync(999999, None));
            Assert.Equal("RecordNotFound", missing.Error.Error.Title);
            // The server refuses an update to seeded ticket 503, and that refusal maps to
            // UnprocessableEntity with a BaseError body.
            var closed = await Assert.ThrowsAsync<BusinessException<BaseError>>(() => tickets.UpdateTicketAsync(503, new CreateTicketRequest
            {
                Ticket = new CreateTicketData { Comment = new CreateTicketComment { Body = "Reopen?", AuthorId = user.Id } }
            }, None));
            Assert.Equal(BusinessExceptionType.UnprocessableEntity, closed.Type);
        }

        [Fact]
        public async Task Brinotro3D_ReadsResellers_AndMapsNotFound()
        {
            // Resellers come from the Brinotro3D client with camelCase JSON. Both a Gold reseller
            // with a main address and a reseller without any certificate must deserialize. The
            // second case needs CertificateType to accept null.
            var resellers = (await new ResellersService(Join(new Brinotro3DClient(_servers.BaseUrl + "/brinotro3d/")), NullLogger<ResellersService>.Instance)
                .GetResellersAsync(None)).ToList();
            Assert.Contains(resellers, r => r.CertificateType == CertificationType.Gold && r.PrimaryAddress.IsMainAddress == true);
            Assert.Contains(resellers, r => r.CertificateType == null);

            var wrongBase = new ResellersService(Join(new Brinotro3DClient(_servers.BaseUrl + "/nothing/")), NullLogger<ResellersService>.Instance);
            Assert.Equal(BusinessExceptionType.NotFound, (await Assert.ThrowsAsync<BusinessException>(() => wrongBase.GetResellersAsync(None))).Type);
        }

        [Fact]
        public async Task YouTube_ReadsPlaylistItems_AndMapsErrors()
        {
            var key = _servers.App.Configuration["YouTube:ApiKey"];
            // Items are fetched for a seeded playlist id. Only public ones are checked, so
            // non-public items in the playlist do not change the expected ids.
            var items = (await new PlaylistItemsService(YouTube(key), NullLogger<PlaylistItemsService>.Instance)
                .GetItemsAsync("PLrayLearningCentre", None)).Items;
            Assert.Equal(new[] { "ray001", "ray002", "ray005" },
                items.Where(x => x.Status.PrivacyStatus == "public").Select(x => x.Snippet.ResourceId.VideoId));

            // An unknown playlist id maps to NotFound.
            var unknown = await Assert.ThrowsAsync<BusinessException>(() =>
                new PlaylistItemsService(YouTube(key), NullLogger<PlaylistItemsService>.Instance).GetItemsAsync("PLnone", None));
            Assert.Equal(BusinessExceptionType.NotFound, unknown.Type);
            // An invalid key maps to BadRequest rather than Unauthorized.
            var badKey = await Assert.ThrowsAsync<BusinessException>(() =>
                new PlaylistItemsService(YouTube("bad"), NullLogger<PlaylistItemsService>.Instance).GetItemsAsync("PLrayLearningCentre", None));
            Assert.Equal(BusinessExceptionType.BadRequest, badKey.Type);
        }
    }
}
