/*
 * Runs the given work directly on Android and returns its task, with no extra background
 * registration.
 */
using System;
using System.Threading.Tasks;
using MelneLin.Services.Interfaces;

namespace MelneLin.Android.Services;

public class PlatformBackgroundTaskService : IPlatformBackgroundTaskService
{
    public Task RunAsync(Func<Task> action)
    {
        return action();
    }
}
