/*
 * Declares an exception type that passes its message, and optionally a causing exception, straight
 * to the base Exception constructors.
 */
using System;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    /// <summary>
    /// K3Cloud API客户端异常
    /// </summary>
    public class K3CloudWebApiClientException : Exception
    {
        public K3CloudWebApiClientException(string message) : base(message)
        {
        }

        /// <summary>
        /// The wrapped exception stays available as InnerException, so the original failure is
        /// kept.
        /// </summary>
        public K3CloudWebApiClientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
