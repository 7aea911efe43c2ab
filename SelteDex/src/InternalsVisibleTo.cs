using System.Runtime.CompilerServices;

// The tests call the internal WCF clients against a loopback endpoint.
[assembly: InternalsVisibleTo("SelteDex.Tests")]
