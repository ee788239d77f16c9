/*
 * Checks the FIFO rules of NativeRingBuffer with small capacities so that writes wrap past the end
 * of storage. The tests cover failed pops, partial pushes on overflow, negative indexing, capped
 * erase counts and growth by Resize. Each test frees the native memory at its end.
 */
using System;
using Xunit;
using Zenvavia.Unity.Runtime.Native;

public class NativeRingBufferTests
{
    [Fact]
    public void KeepsFifoOrderAcrossTheWrap()
    {
        var buffer = new NativeRingBuffer<int>(4);
        buffer.PushBack(new[] { 1, 2, 3 });
        var front = new int[2];
        Assert.True(buffer.PopFront(front));
        Assert.Equal(new[] { 1, 2 }, front);

        // With one item left in a capacity of 4, three more items fit only by wrapping around.
        Assert.True(buffer.PushBack(new[] { 4, 5, 6 }));
        var rest = new int[4];
        Assert.True(buffer.PopFront(rest));
        Assert.Equal(new[] { 3, 4, 5, 6 }, rest);
        Assert.Equal(0, buffer.Size);
        buffer.FreeNativeMemory();
    }

    [Fact]
    public void FollowsTheRulesOfPushPopPeekIndexEraseAndClear()
    {
        var buffer = new NativeRingBuffer<int>(3);
        var output = new[] { 9, 9 };
        // Asking for more items than are stored fails and leaves the output array untouched.
        Assert.False(buffer.PopFront(output));
        Assert.Equal(new[] { 9, 9 }, output);

        // Four items into a capacity of 3 returns false but still stores the first three, and
        // index -1 reads the last one.
        Assert.False(buffer.PushBack(new[] { 1, 2, 3, 4 }));
        Assert.Equal(3, buffer.Size);
        Assert.Equal(3, buffer[-1]);

        buffer.PeekFront(output);
        Assert.Equal(new[] { 1, 2 }, output);
        Assert.Equal(3, buffer.Size);

        Assert.Equal(2, buffer.EraseFront(2));
        Assert.Equal(3, buffer[0]);
        // EraseFront returns how many items it removed, capped at Size: asking for 5 with one left
        // gives 1.
        Assert.Equal(1, buffer.EraseFront(5));
        Assert.Equal(0, buffer.Size);

        buffer.PushBack(7);
        buffer.Clear();
        Assert.Equal(0, buffer.Size);
        buffer.FreeNativeMemory();
    }

    [Fact]
    public void ResizeKeepsWrappedOrderAndRefusesNoGrowth()
    {
        var buffer = new NativeRingBuffer<int>(3);
        buffer.PushBack(new[] { 1, 2, 3 });
        buffer.EraseFront(2);
        buffer.PushBack(new[] { 4, 5 });

        // Resize adds to the capacity (3 + 2 = 5) and keeps the wrapped items 3, 4, 5 in order.
        buffer.Resize(2);
        Assert.Equal(5, buffer.Capacity);
        Assert.True(buffer.PushBack(new[] { 6, 7 }));
        var all = new int[5];
        buffer.PopFront(all);
        Assert.Equal(new[] { 3, 4, 5, 6, 7 }, all);

        // A growth of zero is refused with an exception.
        Assert.Throws<ArgumentException>(() => buffer.Resize(0));
        buffer.FreeNativeMemory();
    }
}
