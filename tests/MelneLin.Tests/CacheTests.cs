/*
 * Checks that a fallback policy stores a successful response under a key in the preferences and,
 * on a later failure, returns that stored copy only for some kinds of failure. Each test writes
 * through one policy and reads through a second one built on the same key, so the kept value has
 * to outlive the policy instance that stored it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Exceptions;
using Business.Definitions.Responses.Zendesk;
using Business.Definitions.Types;
using MelneLin.Cache;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MelneLin.Tests
{
    /// <summary>
    /// A response is kept in the preferences; a later request that fails for a reason other than
    /// the API itself gets the kept copy.
    /// </summary>
    public class CacheTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each case.
        /// </summary>
        public CacheTests() => AppData.UseFreshFolder();

        /// <summary>
        /// The key selector ignores its argument, so every call made through one policy reads and
        /// writes the same entry.
        /// </summary>
        private static FallbackToCachePolicy<TicketsResponse> NewPolicy(string key) =>
            new FallbackToCachePolicy<TicketsResponse>(
                new PreferencesCacheProvider<TicketsResponse>(NullLogger<PreferencesCacheProvider<TicketsResponse>>.Instance),
                _ => key);

        private static Task<TicketsResponse> Fail(Exception exception) => Task.FromException<TicketsResponse>(exception);

        [Theory]
        [InlineData(BusinessExceptionType.NoNetwork, true)]
        [InlineData(BusinessExceptionType.ApiException, false)]
        public async Task FailedRequestFallsBackToTheKeptResponse(BusinessExceptionType type, bool fallsBack)
        {
            await NewPolicy("tickets").ExecuteAsync(_ => Task.FromResult(new TicketsResponse { Count = 3 }), CancellationToken.None);

            // A new policy reads what the first one kept, as after a restart.
            var request = NewPolicy("tickets").ExecuteAsync(_ => Fail(new BusinessException(type)), CancellationToken.None);

            // NoNetwork gives back the kept Count of 3, while ApiException is rethrown even though
            // a copy is kept.
            if (fallsBack)
                Assert.Equal(3, (await request).Count);
            else
                await Assert.ThrowsAsync<BusinessException>(() => request);
        }

        [Fact]
        public async Task NothingKeptOrOtherErrorsRethrow()
        {
            await NewPolicy("tickets").ExecuteAsync(_ => Task.FromResult(new TicketsResponse { Count = 3 }), CancellationToken.None);

            // Nothing is kept under "other", so even a NoNetwork failure comes back as the
            // original exception.
            await Assert.ThrowsAsync<BusinessException>(() =>
                NewPolicy("other").ExecuteAsync(_ => Fail(new BusinessException(BusinessExceptionType.NoNetwork)), CancellationToken.None));
            // A failure that is not a BusinessException is rethrown, although "tickets" holds a
            // kept copy.
            await Assert.ThrowsAsync<InvalidOperationException>(() =>
                NewPolicy("tickets").ExecuteAsync(_ => Fail(new InvalidOperationException()), CancellationToken.None));
        }
    }
}
