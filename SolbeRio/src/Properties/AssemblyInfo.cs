using System.Runtime.CompilerServices;

// The tests reach the native-free parts (event payloads, cubemap maths) directly.
[assembly: InternalsVisibleTo("SolbeRio.Tests")]
