namespace MelneLin.Definitions.Types
{
    /// <summary>
    /// Values of RayScanSettings.Sensitivity (the settings slider's position); any other value,
    /// such as 1, reads as medium.
    /// </summary>
    public enum RayScannerSensitivityTypes
    {
        Low = 0,
        High = 2
    }
}
