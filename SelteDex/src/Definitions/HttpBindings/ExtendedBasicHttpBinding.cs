using System.ServiceModel;

namespace SelteDex.Definitions.HttpBindings
{
    /// <summary>
    /// SOAP 1.1 binding whose message size and reader quotas are raised to their maximum, so the
    /// scan service's raw image lines fit in one reply.
    /// </summary>
    public class ExtendedBasicHttpBinding : BasicHttpBinding
    {
        public ExtendedBasicHttpBinding()
        {
            MaxReceivedMessageSize = int.MaxValue;
            MaxBufferSize = int.MaxValue;
            ReaderQuotas.MaxArrayLength = int.MaxValue;
            ReaderQuotas.MaxStringContentLength = int.MaxValue;
            ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            ReaderQuotas.MaxDepth = int.MaxValue;
        }
    }
}
