/*
 * Software settings states: initial, uploading a file, installing, restarting and connecting to
 * the scanner.
 */
namespace MelneLin.Definitions.Types
{
    public enum RaySoftwareSettingsStateType
    {
        Initial,
        UploadingFile,
        InstallingSoftware,
        RestartingScanner,
        ConnectingToScanner
    }
}
