/*
 * Declares key-value preferences for int, bool and string values: checking and removing keys,
 * setting values, and reading with a caller-supplied default. Only the string read can return
 * null.
 */
using System;

namespace MelneLin.Services.Interfaces
{
    public interface IXamarinEssentialsPreferences
    {
        Boolean ContainsPreference(string key);
        void RemovePreference(string key);
        void SetPreference(string key, int value);
        void SetPreference(string key, bool value);
        void SetPreference(string key, string value);
        int GetPreference(string key, int defaultValue);
        Boolean GetPreference(string key, bool defaultValue);
        string? GetPreference(string key, string? defaultValue);
    }
}
