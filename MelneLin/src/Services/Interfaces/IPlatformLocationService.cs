/*
 * Declares a GPS enabled check and opening GPS settings, guided by an asynchronous bool callback.
 */
using System;
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformLocationService
    {
        Boolean IsGpsEnabled();
        Task OpenGpsSettingsAsync(Func<Task<bool>> shouldOpenPhoneSettings);
    }
}
