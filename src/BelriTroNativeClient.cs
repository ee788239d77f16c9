using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Zenvavia.Unity.Model;
using Zenvavia.Unity.Model.Attributes;
using Zenvavia.Unity.Model.Breadcrumbs;
using Zenvavia.Unity.Runtime.Native.Base;
using UnityEngine;

[assembly: InternalsVisibleTo("Zenvavia.Unity.Tests")]
[assembly: InternalsVisibleTo("Example")]

namespace Zenvavia.Unity.Runtime.Native {
    internal sealed class BelriTroNativeClient : INativeClient, IDynamicAttributeProvider
    {
        /// <summary>
        /// Creates the client and enables native reporting to the configured server, with the given attributes
        /// and attachment files. Returns null where the platform doesn't support native handling.
        /// </summary>
        public static BelriTroNativeClient Create(ZenvaviaConfiguration config, ZenvaviaBreadcrumbs breadcrumbs,
            IDictionary<string, string> attributes, ICollection<string> attachments)
        {
            if (!BelriTroNativeInterface.Instance.IsPlatfromSupported)
                return null;

            var client = new BelriTroNativeClient();
            client.HandleNativeCrashes(config);
            foreach (var attribute in attributes)
                client.SetAttribute(attribute.Key, attribute.Value);
            foreach (var path in attachments)
                BelriTroNativeInterface.Instance.SetAttachmentFile(Path.GetFileName(path), path);
            return client;
        }
        #region Detect crashes using native handling
        /// <summary>
        /// Handles native crashes using the native handling solution
        /// </summary>
        private void HandleNativeCrashes(ZenvaviaConfiguration configuration)
        {
            // Check if url is valid
            if (string.IsNullOrWhiteSpace(configuration.GetValidServerUrl()))
            {
                // Reporting is never enabled without a server URL; the check comes before the
                // native call.
                throw new MissingSubmissionUrlException();
            }

            // Set url in native context
            BelriTroNativeInterface.Instance.EnableReporting(configuration.GetValidServerUrl());
        }
        #endregion

        #region IDynamicAttributeProvider

        /// <summary>
        /// Sets the attribute in C++ land. Doesn't matter if it's the native client as there is nly one client.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetAttribute(string key, string value)
        {
            // Set attribute in native land
            BelriTroNativeInterface.Instance.SetAttribute(key, value);
        }

        /// <summary>
        /// Gets the attributes attached for the next crash.
        /// </summary>
        public void GetAttributes(IDictionary<string, string> data)
        {
            // Leaves data untouched; attributes already sent to native code are not read back.
            Debug.LogWarning("Getting attributes returns only what's in managed land, " +
                             "native attributes need to be added somehow");
        }

        /// <summary>
        /// No-op - there is only one native client per process
        /// </summary>
        public void Disable()
        {
            
        }

        /// <summary>
        /// Empty: the native client does no work per frame.
        /// </summary>
        public void Update(float time)
        {
        }

        /// <summary>
        /// Empty: this client keeps no ANR thread to pause.
        /// </summary>
        public void PauseAnrThread(bool stopAnr)
        {
        }
        #endregion
    }
}
