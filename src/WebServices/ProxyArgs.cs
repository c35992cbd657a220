using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;

namespace WebServices
{
    /// <summary>
    /// Helper class to keep track of how many times something has been tried on via a proxy and how many times the service has been tried,
    /// as well as any relevant arguments for the service call (origins, destinations and user state, for instance).
    /// </summary>
    class ProxyArgs
    {
        /// <summary>
        /// The number of times a service request has been attempted by a proxy.
        /// </summary>
        internal int ProxyAttempts;
        /// <summary>
        /// The number of times a service request has been attempted at a particular URL.
        /// </summary>
        internal int ServiceAttempts;
        /// <summary>
        /// The arguments specific to a given webservice request.
        /// </summary>
        internal object Args;

        /// <summary>
        /// Constructor for ProxyArgs: sets the attempt number as the starting count for both ProxyAttempts and ServiceAttempts.
        /// </summary>
        /// <param name="attempt"></param>
        /// <param name="args"></param>
        internal ProxyArgs(int attempt, object args)
        {
            // Both counters start from the same value, so a request built with 0 counts from zero
            // for proxy and direct tries alike.
            ProxyAttempts = attempt;
            ServiceAttempts = attempt;
            // Args is held as a plain object; each caller must cast it back to the type it stored.
            Args = args;
        }
    }
}
