/*
 * Stores a signed-in user and a support-desk user through one UserContext. It then reads them back
 * through a second context over secure storage in the same fresh app-data folder, and checks that
 * after Reset a third context restores nothing.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Services;
using Xunit;

namespace MelneLin.Tests
{
    /// <summary>
    /// The signed-in user survives a restart through secure storage (the Essentials wrapper over
    /// the stand-in's files).
    /// </summary>
    public class UserContextTests
    {
        public UserContextTests() => AppData.UseFreshFolder();

        private static UserContext NewContext() =>
            new UserContext(new SecureStorageService(new XamarinEssentialsWrapper()));

        [Fact]
        public async Task StoredUsersAreRestoredAndResetClearsThem()
        {
            var context = NewContext();
            // Each context is built on a new wrapper, so a successful restore shows that the data
            // went to storage and was not kept in the object.
            await context.StoreAsync(new MyBrinotroUser { Email = "ann@example.com", AuthToken = "t1" });
            await context.StoreAsync(new ZendeskUser { Id = 42, Email = "ann@example.com" });

            var restored = NewContext();
            await restored.RestoreAsync();

            Assert.True(restored.IsAuthenticated);
            Assert.Equal("t1", restored.MaUser.AuthToken);
            Assert.Equal(42, restored.ZendeskUser.Id);

            // Reset is checked through a new context rather than the same one, because its effect
            // has to reach storage.
            restored.Reset();
            var afterReset = NewContext();
            await afterReset.RestoreAsync();

            Assert.False(afterReset.IsAuthenticated);
            Assert.Null(afterReset.ZendeskUser);
        }
    }
}
