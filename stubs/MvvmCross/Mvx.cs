// Stand-in for MvvmCross's static Mvx entry point: holds the app-wide IoC container.
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// App-wide access to the IoC container. Set by <see cref="MvxIoCProvider.Initialize"/> (the
    /// platform setup calls it first).
    /// </summary>
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; set; }
    }
}
