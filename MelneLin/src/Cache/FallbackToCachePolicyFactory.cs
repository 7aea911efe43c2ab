/*
 * Builds FallbackToCachePolicy instances, resolving the cache provider for the result type from
 * the MvvmCross IoC container. A policy uses either one fixed key per known result type or a
 * caller-supplied key strategy.
 */
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Responses.Zendesk;
using MvvmCross;
using Polly;
using Polly.Caching;
using System;
using System.Collections.Generic;

namespace MelneLin.Cache
{
    public static class FallbackToCachePolicyFactory
    {
        /// <summary>
        /// Each mapped type has one fixed key, so every policy for that type reads and writes the
        /// same cache entry.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, string> _cacheTypeToPreferenceKeyMap = new Dictionary<Type, string>
        {
            {typeof(ScannersResponse), "MaScannersResponse"},
            {typeof(TicketsResponse), "ZendeskTickets"},
            {typeof(ApplicationsResponse), "MaApplicationsResponse"},
        };

        public static FallbackToCachePolicy<TResult> Create<TResult>()
        {
            // An unmapped type throws here, at creation, before any action runs.
            if (!_cacheTypeToPreferenceKeyMap.TryGetValue(typeof(TResult), out var cachePreferenceKey))
            {
                throw new NotImplementedException(
                    $"Unknown cache key for type {typeof(TResult)}. Did you add new PreferencesKeysType and mapping?");
            }

            return new FallbackToCachePolicy<TResult>(Mvx.IoCProvider.Resolve<IAsyncCacheProvider<TResult>>(), _ => cachePreferenceKey);
        }

        /// <summary>
        /// This overload skips the map, so any type with a registered provider works.
        /// </summary>
        public static FallbackToCachePolicy<TResult> Create<TResult>(Func<Context, string> cacheKeyStrategy)
        {
            return new FallbackToCachePolicy<TResult>(Mvx.IoCProvider.Resolve<IAsyncCacheProvider<TResult>>(), cacheKeyStrategy);
        }
    }
}
