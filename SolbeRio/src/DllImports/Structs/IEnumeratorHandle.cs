namespace SolbeRio.DllImports.Structs
{
    /// <summary>
    /// Marks the native handles that EnumeratorsFactory can wrap in a GenericEnumerator.
    /// </summary>
    internal interface IEnumeratorHandle
    {
    }
}
