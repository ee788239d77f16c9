using System;

namespace Zenvavia.Unity.Model
{
    /// <summary>
    /// Settings of the crash reporting client.
    /// </summary>
    public class ZenvaviaConfiguration
    {
        /// <summary>
        /// The URL that crash reports are submitted to.
        /// </summary>
        public string ServerUrl;

        /// <summary>
        /// Returns the server URL when it is an absolute http or https URL, else an empty string.
        /// </summary>
        public string GetValidServerUrl()
        {
            return Uri.TryCreate(ServerUrl, UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? ServerUrl
                : string.Empty;
        }
    }
}
