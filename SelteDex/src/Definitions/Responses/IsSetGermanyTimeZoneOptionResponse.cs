namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Whether the Germany time zone option is set.
    /// </summary>
    public class IsSetGermanyTimeZoneOptionResponse
    {
        public bool IsSetGermanyTimeZoneOption { get; set; }
    }
}
