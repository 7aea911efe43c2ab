namespace SolbeRio.Definitions.Types
{
    /// <summary>
    /// Kind of a <see cref="Exceptions.SolbeRioException"/>. Sdk and Device sort the native errors
    /// (Device for a scanner that does not answer in time, Sdk for the rest); InitException and
    /// DeviceNotFoundException are the same values as InitError and DeviceNotFound.
    /// </summary>
    public enum SolbeRioExceptionType
    {
        Sdk,
        Device,
        InitError,
        DeviceNotFound,
        InvalidArgument,
        ResourceMissingError,
        InitException = InitError,
        DeviceNotFoundException = DeviceNotFound
    }
}
