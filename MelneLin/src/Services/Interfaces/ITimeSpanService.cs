/*
 * Declares creating a TimeSpan from whole hours, minutes, seconds or milliseconds, each taking an
 * int.
 */
using System;

namespace MelneLin.Services.Interfaces
{
    public interface ITimeSpanService
    {
        TimeSpan FromHours(int hours);
        TimeSpan FromMinutes(int minutes);
        TimeSpan FromSeconds(int seconds);
        TimeSpan FromMilliseconds(int milliseconds);
    }
}
