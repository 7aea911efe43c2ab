/*
 * Exposes TimeSpan's From factories as ITimeSpanService instance methods, passing each int
 * argument straight through.
 */
using System;
using MelneLin.Services.Interfaces;

namespace MelneLin.Services
{
    public class TimeSpanService : ITimeSpanService
    {
        public TimeSpan FromHours(int hours) => TimeSpan.FromHours(hours);

        public TimeSpan FromMinutes(int minutes) => TimeSpan.FromMinutes(minutes);

        public TimeSpan FromSeconds(int seconds) => TimeSpan.FromSeconds(seconds);

        public TimeSpan FromMilliseconds(int milliseconds) => TimeSpan.FromMilliseconds(milliseconds);
    }
}
