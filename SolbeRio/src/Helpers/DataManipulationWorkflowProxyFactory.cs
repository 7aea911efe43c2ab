/*
 * Shares one reference-counted DataManipulationWorkflow proxy per session. Each GetProxy call adds
 * a subscriber and creates the proxy if none exists, and the release callback handed to the proxy
 * releases the workflow once the count drops to zero.
 */
using SolbeRio.DllImports;

namespace SolbeRio.Helpers
{
    class DataManipulationWorkflowProxyFactory
    {
        private readonly Session _session;
        private readonly object _locker = new object();
        private DataManipulationWorkflow.Proxy? _proxy;
        private int _subscribersCount;

        internal DataManipulationWorkflowProxyFactory(Session session)
        {
            _session = session;
        }

        internal DataManipulationWorkflow.Proxy GetProxy()
        {
            lock (_locker)
            {
                _subscribersCount++;

                _proxy ??= new DataManipulationWorkflow.Proxy(_session, ReleaseProxyInstance);

                return _proxy;
            }
        }

        private void ReleaseProxyInstance()
        {
            lock (_locker)
            {
                // Once the count reaches zero, the proxy is cleared and the next GetProxy builds a
                // fresh one.
                if (--_subscribersCount > 0)
                {
                    return;
                }

                _proxy?.Workflow.Release();
                _proxy = null;
            }
        }
    }
}
