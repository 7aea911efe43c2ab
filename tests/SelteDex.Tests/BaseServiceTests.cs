/*
 * Checks the retry wrapper Execute through a subclass that exposes it. A call that always throws a
 * WebException is tried three times and then surfaces as a SelteDexException whose type follows
 * the web status. A call that fails twice and then succeeds returns its value.
 */
using System;
using System.Net;
using SelteDex.Definitions.Exceptions;
using SelteDex.Definitions.Types;
using Xunit;

namespace SelteDex.Tests
{
    public class BaseServiceTests
    {
        private class Service : BaseService
        {
            /// <summary>
            /// Run only forwards to Execute so that the tests can reach it.
            /// </summary>
            public int Run(Func<int> action) => Execute(action);
        }

        [Theory]
        [InlineData(WebExceptionStatus.ReceiveFailure, SelteDexExceptionType.ReceiveFailure)]
        [InlineData(WebExceptionStatus.Timeout, SelteDexExceptionType.Timeout)]
        [InlineData(WebExceptionStatus.ConnectFailure, SelteDexExceptionType.Unknown)]
        public void LastFailureIsTranslated(WebExceptionStatus status, SelteDexExceptionType expected)
        {
            var calls = 0;
            var inner = new WebException("failed", status);

            var exception = Assert.Throws<SelteDexException>(() => new Service().Run(() =>
            {
                calls++;
                throw inner;
            }));

            // ReceiveFailure and Timeout keep matching types while ConnectFailure falls to
            // Unknown, and the last WebException is kept as InnerException.
            Assert.Equal(expected, exception.Type);
            Assert.Same(inner, exception.InnerException);
            // One call and two retries.
            Assert.Equal(3, calls);
        }

        [Fact]
        public void RetryReturnsLaterSuccess()
        {
            var calls = 0;

            // calls is 1 and then 2 while throwing and 3 when the value is returned, so a result
            // of 3 shows that both failures were retried.
            var result = new Service().Run(() => ++calls < 3 ? throw new InvalidOperationException() : calls);

            Assert.Equal(3, result);
        }
    }
}
