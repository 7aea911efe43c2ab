/*
 * Runs service calls through a shared retry policy and turns any failure that survives the retries
 * into a SelteDexException. Derived services therefore see one exception type, with a category
 * taken from the original error.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Polly;
using SelteDex.Definitions.Exceptions;
using SelteDex.Definitions.Types;

namespace SelteDex
{
    public abstract class BaseService
    {
        private readonly Policy _retryPolicy;

        protected BaseService()
        {

            // Any exception triggers a retry. Two retries 100 ms apart give at most three
            // attempts, so a call that fails twice and then succeeds returns normally after about
            // 200 ms of waiting.
            _retryPolicy = Policy.Handle<Exception>()
                .WaitAndRetry(2, _ => TimeSpan.FromMilliseconds(100d));
        }

        protected TResponse Execute<TResponse>(Func<TResponse> action)
        {
            try
            {
                return _retryPolicy.Execute(action);
            }
            catch (Exception e)
            {
                HandleException(e);
            }

            // Reached only if HandleException returns, but it always throws.
            return default;
        }

        protected void Execute(Action action)
        {
            try
            {
                _retryPolicy.Execute(action);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        
        private void HandleException(Exception ex)
        {
            // Only WebExceptions with ReceiveFailure or Timeout status get a specific category.
            // Everything else, including WebExceptions with other statuses, becomes Unknown, and
            // the original exception is passed to the new one.
            throw ex switch
            {
                WebException {Status: WebExceptionStatus.ReceiveFailure} webException => new SelteDexException(
                    SelteDexExceptionType.ReceiveFailure, webException),
                WebException {Status: WebExceptionStatus.Timeout} webException => new SelteDexException(
                    SelteDexExceptionType.Timeout, webException),
                _ => new SelteDexException(SelteDexExceptionType.Unknown, ex)
            };
        }

    }
}
