/*
 * Wraps MvvmCross TryResolve so callers get the out instance directly and the success flag is
 * dropped.
 */
using MvvmCross.IoC;

namespace MelneLin.Helpers
{
    public static class IocExtensions
    {
        public static T TryResolve<T>(this IMvxIoCProvider provider) where T : class
        {
            provider.TryResolve<T>(out var instance);
            return instance;
        }
    }
}
