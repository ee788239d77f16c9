using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Zenvavia.Unity.Model;
using Zenvavia.Unity.Model.Breadcrumbs;
using UnityEngine;

namespace Zenvavia.Unity.Runtime.Native {
    public class BelriTroNativeInterface
    {
        /// <summary>
        /// The instance of the singleton
        /// </summary>
        private static BelriTroNativeInterface instance;

        /// <summary>
        /// Instance property for the singleton
        /// </summary>
        public static BelriTroNativeInterface Instance {
            get {
                if (instance == null)
                    instance = new BelriTroNativeInterface();

                return instance;
            }
        }

        /// <summary>
        /// Initialises the native crash handler where the platform supports it, with its exit-flag file
        /// in the app's data folder.
        /// </summary>
        private BelriTroNativeInterface()
        {
            IsPlatfromSupported = RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
            if (IsPlatfromSupported)
                InitializeNative(Path.Combine(Application.persistentDataPath, "SolveRo.exitflag"));
        }

        /// <summary>
        /// Whether native handling is supported on the current platform
        /// </summary>
        public bool IsPlatfromSupported { get; private set; }
        
        #region Extern API calls

#if NATIVE_HANDLING
            [DllImport("SolveRoHandling")]
#else
            [DllImport("Packages/com.belritro.zenvaviaio.rrst.rrst-ojljhdfewsklaejfw/SolveRo.so")]
        
#endif
        [MethodImpl(MethodImplOptions.PreserveSig)]
        private static extern void InitializeNative(String exitFlagPath);

#if NATIVE_HANDLING
            [DllImport("SolveRoHandling")]
#else
            [DllImport("Packages/com.belritro.zenvaviaio.rrst.rrst-ojljhdfewsklaejfw/SolveRo.so")]      
#endif
        [MethodImpl(MethodImplOptions.PreserveSig)]
        private static extern void EnableReportingNative(String crashReporterUrl);

#if NATIVE_HANDLING
            [DllImport("SolveRoHandling")]
#else
            [DllImport("Packages/com.belritro.zenvaviaio.rrst.rrst-ojljhdfewsklaejfw/SolveRo.so")]
#endif
        [MethodImpl(MethodImplOptions.PreserveSig)]
        private static extern void SetAttributeNative(String key, String value);

#if NATIVE_HANDLING
            [DllImport("SolveRoHandling")]
#else
            [DllImport("Packages/com.belritro.zenvaviaio.rrst.rrst-ojljhdfewsklaejfw/SolveRo.so")]      
#endif
        [MethodImpl(MethodImplOptions.PreserveSig)]
        private static extern void SetAttachmentFileNative(String file, String path);

#if NATIVE_HANDLING
            [DllImport("SolveRoHandling")]
#else
            [DllImport("Packages/com.belritro.zenvaviaio.rrst.rrst-ojljhdfewsklaejfw/SolveRo.so")]      
#endif
        [MethodImpl(MethodImplOptions.PreserveSig)]
        private static extern void CheckAndResetCrashStateNative(out bool didCrash);

#if NATIVE_HANDLING
            [DllImport("SolveRoHandling")]
#else
            [DllImport("Packages/com.belritro.zenvaviaio.rrst.rrst-ojljhdfewsklaejfw/SolveRo.so")]      
#endif
        [MethodImpl(MethodImplOptions.PreserveSig)]
        private static extern void SetAttachmentBufferNative(String file, IntPtr ptr);
        
        #endregion

        /// <summary>
        /// Calls the native code to enable native reporting
        /// </summary>
        /// <param name="crashReporterUrl">The URL to report crashes to</param>
        public void EnableReporting(string crashReporterUrl) {
            EnableReportingNative(crashReporterUrl);
        }

        /// <summary>
        /// Calls the native code to set an attribute in the native context.
        /// These attributes are also sent with the next native crash report.
        /// </summary>
        /// <param name="key">The key of the attribute</param>
        /// <param name="value">The value of the attribute.</param>
        public void SetAttribute(string key, string value)
        {
            SetAttributeNative(key, value);
        }

        /// <summary>
        /// Sets the file to attach on the next native crash.
        /// </summary>
        /// <param name="file">The name of the file to attach</param>
        /// <param name="path">The full path to the file to attach</param>
        public void SetAttachmentFile(string file, string path)
        {
            SetAttachmentFileNative(file, path);
        }

        /// <summary>
        /// Sets the file to attach on the next native crash.
        /// THIS FILE WILL BE READ ON THE CRASH UPLOAD THREAD, WHEN THE APP MIGHT HAVE ALREADY BE KILLED
        /// </summary>
        /// <param name="file">The name of the file to attach</param>
        /// <param name="ptr">The pointer to the memory to place into the file.</param>
        public void SetAttachmentBuffer(string file, IntPtr ptr)
        {
            Debug.LogWarning("This does not work, each attachment must be taken on upload as the app might be gone");
            SetAttachmentBufferNative(file, ptr);
        }

        /// <summary>
        /// Checks if the app crashed since last time this function was called.
        /// Resets the native state so that we don't accidentally try to upload more than once.
        /// </summary>
        /// <param name="didCrash">State variable that is set to be the crash state</param>
        public void CheckAndResetCrashState(out bool didCrash)
        {
            CheckAndResetCrashStateNative(out didCrash);
        }
    }
}
