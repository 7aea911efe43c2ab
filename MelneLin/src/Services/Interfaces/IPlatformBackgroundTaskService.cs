/*
 * Declares running an asynchronous delegate through a platform background task service.
 */
using System;
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformBackgroundTaskService
    {
        Task RunAsync(Func<Task> action);
    }
}
