namespace MelneLin.Android.Helpers
{
    /// <summary>
    /// Names of grouped translation keys: a key is the group's name and the member's name joined
    /// by a dot, for example "RayTimeZoneSettings.Header".
    /// </summary>
    public static class TranslationsModel
    {
        public static class RayTimeZoneSettings
        {
            public const string Header = nameof(Header);
            public const string Select = nameof(Select);
        }
    }
}
