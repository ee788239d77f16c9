using System.Runtime.InteropServices;
using UnityEngine;

namespace Zenvavia.Unity.Runtime.Native
{
    /// <summary>
    /// Struct that holds the header of our native buffer, stores variables
    /// like start and size.
    /// Internal use only.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct RingBufferHeader
    {
        /// <summary>
        /// Explicit offsets fix a 12-byte header of three 4-byte ints, which NativeRingBuffer skips
        /// to reach its data.
        /// </summary>
        [FieldOffset(0)]
        public int start;
        [FieldOffset(4)]
        public int size;
        [FieldOffset(8)]
        public int capacity;
    }
}
