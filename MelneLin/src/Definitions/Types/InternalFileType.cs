/*
 * Kinds of internal files, including one general and two per-platform license entries.
 */
namespace MelneLin.Definitions.Types
{
    public enum InternalFileType
    {
        Secrets,
        Data,
        Localization,
        License,
        LicenseIos,
        LicenseAndroid
    }
}
