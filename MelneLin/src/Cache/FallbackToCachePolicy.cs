/*
 * Polly policy that runs an action and writes each successful result to a cache provider, under a
 * key derived from the execution context. When the action fails with a BusinessException whose
 * type is not ApiException, it returns the last cached value for that key instead. Any other
 * exception, and a qualifying one with nothing cached, propagates to the caller.
 */
using Business.Definitions.Exceptions;
using Business.Definitions.Types;
using Polly;
using Polly.Caching;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelneLin.Cache
{
    /// <summary>
    /// Policy based on source <see href="https://github.com/App-vNext/Polly/blob/v7.2.3/src/Polly/Fallback/FallbackPolicyT.cs"/>
    /// </summary>
    public class FallbackToCachePolicy<TResult> : AsyncPolicy<TResult>
    {
        private readonly IAsyncCacheProvider<TResult> _asyncCacheProvider;
        private readonly Func<Context, string> _cacheKeyStrategy;

        public FallbackToCachePolicy(IAsyncCacheProvider<TResult> asyncCacheProvider,
            Func<Context, string> cacheKeyStrategy,
            PolicyBuilder<TResult> policyBuilder = null)
            : base(policyBuilder)
        {
            _asyncCacheProvider = asyncCacheProvider;
            _cacheKeyStrategy = cacheKeyStrategy;
        }

        protected override async Task<TResult> ImplementationAsync(Func<Context, CancellationToken, Task<TResult>> action, Context context,
            CancellationToken cancellationToken, bool continueOnCapturedContext)
        {
            // The key is computed once, so the write on success and the read on failure use the
            // same entry.
            var cacheKey = _cacheKeyStrategy.Invoke(context);

            TResult result;

            try
            {
                result = await action.Invoke(context, cancellationToken).ConfigureAwait(continueOnCapturedContext);

                // A default Ttl is passed, so expiry is left to the provider.
                await _asyncCacheProvider.PutAsync(cacheKey, result, default(Ttl), cancellationToken, continueOnCapturedContext)
                    .ConfigureAwait(continueOnCapturedContext);
            }
            catch (BusinessException ex) when (ex.Type != BusinessExceptionType.ApiException)
            {
                // Reached only for non-API business errors. A qualifying BusinessException thrown
                // by PutAsync after a successful action also lands here, since the write is inside
                // the try.
                var (isCachedValueExist, cachedResult) =
                    await _asyncCacheProvider.TryGetAsync(cacheKey, cancellationToken, continueOnCapturedContext)
                        .ConfigureAwait(continueOnCapturedContext);

                if (!isCachedValueExist)
                {
                    // A bare throw rethrows the original exception with its stack trace.
                    throw;
                }

                result = cachedResult;
            }

            return result;
        }
    }
}
