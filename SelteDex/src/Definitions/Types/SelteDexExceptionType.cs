/*
 * Kinds of scanner call failure carried in SelteDexException.Type; Unknown, listed first, is the
 * default value.
 */
namespace SelteDex.Definitions.Types
{
    public enum SelteDexExceptionType
    {
        Unknown,
        ReceiveFailure,
        Timeout,
        ImageSize
    }
}
