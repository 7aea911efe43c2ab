using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Types;
using SolbeRio.DllImports;
using SolbeRio.Interfaces;

namespace SolbeRio
{
    /// <summary>
    /// Initialises the API used to communicate with the scanner
    /// </summary>
    public class InitService : IInitService
    {
        private nint _apiResponseStringPtr = System.IntPtr.Zero;
        private bool _isInitialised;

        /// <summary>
        /// Initialises the API with the supplied apiKey, and creates a challenge/response handshake to ensure the key is correct. 
        /// </summary>
        /// <param name="apiKey">The API key supplied for this software</param>
        /// <returns>True if the initialisation is completed successfully</returns>
        /// <exception cref="SolbeRioException">Thrown when the initialisation has not been completed. If thrown, check that the API key is correct.</exception>
        public async Task<bool> InitAsync(string apiKey)
        {
            if (_isInitialised)
            {
                return true;
            }

            // Frees a response string left over from an earlier handshake before the callback
            // allocates a new one.
            TryFreeStringPtr();

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            Api.Rtc360_Api_New((challenge) =>
            {
                // If hashing throws, this empty string is still marshalled and returned to the
                // native side, while the awaiting task faults.
                var hexResponse = string.Empty;
                try
                {
                    // The response is the SHA-1 of the key followed by the challenge, as ASCII
                    // bytes; characters outside ASCII become '?' and give a different hash.
                    var apiKeyChallenge = apiKey + challenge;
                    var apiKeyChallengeBytes = System.Text.Encoding.ASCII.GetBytes(apiKeyChallenge);
                    using var sha1 = SHA1.Create();
                    var hash = sha1.ComputeHash(apiKeyChallengeBytes);

                    hexResponse = ByteArrayToString(hash);
                    tcs.SetResult(true);
                }
                catch (System.Exception e)
                {
                    tcs.SetException(e);
                }

                // Alrinor: "it dynamically allocates the string, you should keep it alive until you get the init ack in the response callback."
                _apiResponseStringPtr = Marshal.StringToHGlobalAnsi(hexResponse);
                // The pointer stays allocated until Clear or the next InitAsync, since the native
                // side reads it after the callback returns.
                return _apiResponseStringPtr;
            });

            return await tcs.Task.ContinueWith(_ =>
            {
                // Set before the error check, so a failed handshake still counts as initialised
                // and Clear will release the API.
                _isInitialised = true;

                if (Api.Rtc360_Api_GetLastError() != DllImports.Enums.Rtc360_Error.Rtc360_Error_None)
                {
                    throw new SolbeRioException(SolbeRioExceptionType.InitError);
                }

                return _isInitialised;
            }).ConfigureAwait(false);
        }

        public void Clear()
        {
            if (!_isInitialised)
            {
                return;
            }

            Api.Rtc360_Api_Release();
            _isInitialised = false;
            TryFreeStringPtr();
        }

        private void TryFreeStringPtr()
        {
            if (_apiResponseStringPtr == System.IntPtr.Zero)
            {
                return;
            }

            Marshal.FreeHGlobal(_apiResponseStringPtr);
            _apiResponseStringPtr = System.IntPtr.Zero;
        }

        private string ByteArrayToString(byte[] arr)
        {
            // The capacity is a hint only; each byte adds two lowercase hex digits, so a 20-byte
            // SHA-1 hash gives 40 characters.
            var sb = new StringBuilder(arr.Length);
            foreach (byte b in arr)
            {
                sb.AppendFormat("{0:x2}", b);
            }

            return sb.ToString();
        }
    }
}
