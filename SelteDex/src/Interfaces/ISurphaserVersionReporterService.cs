namespace SelteDex.Interfaces
{
    /// <summary>
    /// Version of the scanner's service interface; the app calls none of its operations.
    /// </summary>
    public interface ISurphaserVersionReporterService
    {
    }
}
