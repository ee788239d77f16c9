using System;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

namespace Zenvavia.Unity.Runtime.Native
{
    /// <summary>
    /// A C# wrapper around a native ring buffer. The ring buffer can hold arbitrarly typed values, as long as
    /// the type is an unmanaged type. Unmanaged includes the managed types sbyte, byte, short, ushort, int, uint,
    /// long, ulong, char, float, double, decimal, and bool. It also includes any pointers, primitives, or
    /// non-generic structs that only have fields of unmanaged types.
    ///
    /// Most things should only ever have one of these in memory.
    ///
    /// NativeRingBuffer uses reference semantics around the native memory buffer. Two structs may both see the
    /// same values
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct NativeRingBuffer<T> where T : unmanaged
    {
        /// <summary>
        /// The only field: start, size and capacity live in the native block's header, so copies of
        /// this struct share and change the same state.
        /// </summary>
        private IntPtr _ptr;

        /// <summary>
        /// Allocates the native block: the header, then room for capacity values.
        /// </summary>
        /// <param name="capacity">The number of values the buffer can hold.</param>
        public NativeRingBuffer(int capacity)
        {
            _ptr = Marshal.AllocHGlobal(sizeof(RingBufferHeader) + capacity * sizeof(T));
            _Start = 0;
            _Size = 0;
            _Capacity = capacity;
        }

        private int _Start
        {
            get => GetVariables()->start;
            set => GetVariables()->start = value;
        }

        private int _Size
        {
            get => GetVariables()->size;
            set => GetVariables()->size = value;
        }

        private int _Capacity
        {
            get => GetVariables()->capacity;
            set => GetVariables()->capacity = value;
        }

        /// <summary>
        /// Index one past the last value; with start 6, size 3 and capacity 8 it is (6 + 3) % 8 =
        /// 1. Capacity zero throws here.
        /// </summary>
        private int _End => (_Start + _Size) % _Capacity;


        private unsafe RingBufferHeader* GetVariables()
        {
            return (RingBufferHeader*)_ptr.ToPointer();
        }

        private int GetStart()
        {
            return GetVariables()->start;
        }

        private int GetSize()
        {
            return GetVariables()->size;
        }

        private int GetCapacity()
        {
            return GetVariables()->capacity;
        }

        private void SetStart(int value)
        {
            GetVariables()->start = value;
        }

        private void SetSize(int value)
        {
            GetVariables()->size = value;
        }

        private void SetCapacity(int value)
        {
            GetVariables()->capacity = value;
        }

        private unsafe T* GetDataPtr()
        {
            // Values start right after the 12-byte header, so the block must hold
            // sizeof(RingBufferHeader) + capacity * sizeof(T) bytes.
            return (T*)((byte*)GetVariables() + sizeof(RingBufferHeader));
        }

        private Span<T> GetDataSpan()
        {
            return new Span<T>(GetDataPtr(), GetCapacity());
        }


        /// <summary>
        /// Copies from the front without moving start or size, so PeekFront and PopFront share it.
        /// Output slots past Size are left as they were.
        /// </summary>
        private void PopFrontLinear(Span<T> output)
        {
            int start = GetStart();
            int count = output.Length;
            if (count > GetSize())
                count = GetSize();
            var bufferSpan = GetDataSpan();
            // The copy is split where the data wraps: with start 6, capacity 8 and count 5, six
            // and seven come first, then slots 0 to 2.
            int firstCount = Math.Min(count, bufferSpan.Length - start);
            bufferSpan.Slice(start, firstCount).CopyTo(output);
            bufferSpan.Slice(0, count - firstCount).CopyTo(output.Slice(firstCount));
        }

        private void PushBackLinear(ReadOnlySpan<T> input)
        {
            // On overflow the values that fit are kept and capacity grows by the whole input
            // length, but the part that did not fit is not written again.
            bool didFit = PushBack(input);
            if (!didFit)
                Resize(input.Length);
        }

        private T Get(int index)
        {
            int capacity = GetCapacity();
            // A negative index counts back from the end: -1 with size 5 becomes 4. The result is
            // wrapped once, so indexes beyond capacity are not folded.
            if (index < 0)
                index += GetSize();

            int bufferIndex = GetStart() + index;
            if (bufferIndex < 0)
                bufferIndex += capacity;

            if (bufferIndex >= capacity)
                bufferIndex -= capacity;

            var dataSpan = GetDataSpan();
            return dataSpan[bufferIndex];
        }

        #region Public API
        /// <summary>
        /// Returns the number of items in the buffer.
        /// </summary>
        public int Size
        {
            get => GetSize();
        }

        /// <summary>
        /// Returns the maximum number of items the buffer can hold.
        /// (includes the number of items already in the buffer)
        /// </summary>
        public int Capacity
        {
            get => GetCapacity();
        }

        /// <summary>
        /// Removes as many values that will fit into the span from the front of the buffer.
        /// </summary>
        /// <param name="dataSpan">The span the data will be copied into.</param>
        /// <returns>True if the pop was successful. False if the buffer is empty.</returns>
        public bool PopFront(Span<T> dataSpan)
        {
            // An empty buffer returns false and leaves the output untouched.
            if (GetSize() <= 0)
                return false;

            PopFrontLinear(dataSpan);

            int count = dataSpan.Length;
            if (count > GetSize())
                count = GetSize();
            // Count must match what PopFrontLinear copied, so the same clamp to Size is applied
            // before moving start.
            if (count > GetCapacity())
                count = GetCapacity();

            int start = _Start + count;
            // Count is at most capacity, so subtracting once is enough to wrap start back into
            // range.
            if (start >= _Capacity)
                start -= _Capacity;

            _Start = start;
            _Size -= count;

            return true;
        }

        /// <summary>
        /// Adds a span of data onto the back of the buffer.
        /// </summary>
        /// <param name="dataSpan">The data to add.</param>
        /// <returns>True if it fit in the remaining space.</returns>
        public bool PushBack(ReadOnlySpan<T> dataSpan)
        {
            if (dataSpan.Length == 0)
                return true;

            var bufferSpan = GetDataSpan();
            // Free slots; values beyond this are dropped and the call returns false rather than
            // growing the buffer.
            int space = bufferSpan.Length - _Size;
            bool didFit = dataSpan.Length <= space;

            // write at most as much as we can, and then write the rest at the beginning
            int currentEnd = _End;
            int count = Mathf.Min(space, dataSpan.Length);
            int copyAmount = bufferSpan.Length - currentEnd;
            // An end of capacity stands for slot 0, so the whole buffer may be written from there
            // in one piece.
            if (copyAmount == 0)
                copyAmount = bufferSpan.Length;

            if (copyAmount > count)
                copyAmount = count;

            var inputCopyLeft = dataSpan.Slice(0, copyAmount);
            var bufferSlice = bufferSpan.Slice(currentEnd, copyAmount);
            inputCopyLeft.CopyTo(bufferSlice);

            // Whatever did not fit before the physical end goes to the start of the buffer; this
            // is empty when there was no wrap.
            var inputCopyRight = dataSpan.Slice(copyAmount, count - copyAmount);
            var bufferSlice2 = bufferSpan.Slice(0, count - copyAmount);
            inputCopyRight.CopyTo(bufferSlice2);

            // increment the size appropriately, by how much we wrote:
            _Size += count;

            return didFit;
        }

        public bool PushBack(T data)
        {
            return PushBack(new[] { data });
        }

        public int EraseFront(int count)
        {
            int popCount = GetSize();
            if (popCount > count)
                popCount = count;

            // The popped values are copied into a scratch array and then thrown away; the return
            // is the number removed, never more than Size.
            PopFront(new T[popCount]);
            return popCount;
        }

        /// <summary>
        /// Resize the buffer to a larger size, copying old data into the new buffer.
        /// </summary>
        /// <param name="count">The minimum add to the capacity.</param>
        public void Resize(int count)
        {
            if (count <= 0)
                throw new ArgumentException("count must be non-zero and positive");

            // Capacity grows by exactly count, so the new capacity is old capacity + count.
            int oldCapacity = _Capacity;
            int newCapacity = count + oldCapacity;

            // native alloc a new buffer:
            IntPtr oldPtr = _ptr;
            int oldStart = _Start;
            int oldSize = _Size;

            _ptr = Marshal.AllocHGlobal(sizeof(RingBufferHeader) + newCapacity * sizeof(T));

            // The new block is raw memory from AllocHGlobal, so the header must be set before
            // PushBack reads it.
            _Start = 0;
            _Size = 0;
            _Capacity = newCapacity;

            Debug.Log("Re-Inserting old data into new buffer, size: " + _Size + " capacity " + _Capacity + " zzz " + oldSize);

            // Old values are pushed back in order, so they start at index 0 in the new block; the
            // second push holds the part that had wrapped.
            Span<T> oldDataSpan = new((byte*)oldPtr + sizeof(RingBufferHeader), oldCapacity);
            int firstSize = Math.Min(oldSize, oldCapacity - oldStart);
            PushBack(oldDataSpan.Slice(oldStart, firstSize));
            PushBack(oldDataSpan.Slice(0, oldSize - firstSize));

            Debug.Log("Finished");
            Debug.Log("Free old native buffer");
            // Any other copy of this struct still holds the old pointer and is left pointing at
            // freed memory.
            Marshal.FreeHGlobal(oldPtr);
            Debug.Log("end");
        }

        /// <summary>
        /// Removes all values from the buffer.
        /// </summary>
        public void Clear()
        {
            // Only the header is reset; the old values stay in memory and are overwritten by later
            // pushes.
            _Start = 0;
            _Size = 0;
        }


        /// <summary>
        /// Gets a value at the specified index.
        /// </summary>
        /// <param name="index">The index. If negative, starts at the back</param>
        public T this[int index] => Get(index);

        /// <summary>
        /// Peeks the front of the buffer
        /// </summary>
        /// <param name="output">The output.</param>
        public void PeekFront(Span<T> output)
        {
            PopFrontLinear(output);
        }

        /// <summary>
        /// Releases the native memory this buffer uses
        /// </summary>
        public void FreeNativeMemory()
        {
            // Any other copy of this struct still holds the freed pointer.
            Marshal.FreeHGlobal(_ptr);
            _ptr = IntPtr.Zero;
        }

        public nint NativePointer()
        {
            return _ptr;
        }

        #endregion
    }
}
