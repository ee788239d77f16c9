using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenvavia.Unity.Runtime.Native;

/// <summary>
/// Tests of the process-wide native crash handler, kept in one class so that they don't run at once.
/// </summary>
public class NativeTests
{
    static string ExitFlag() => File.ReadAllText(Path.Combine(Application.persistentDataPath, "SolveRo.exitflag"));

    [Fact]
    public void ExitFlagFileHoldsTheContextOfTheNextReport()
    {
        var native = BelriTroNativeInterface.Instance;
        var log = new NativeRingBuffer<byte>(8);
        native.EnableReporting("https://reports.test/submit");
        native.SetAttribute("level", "1");
        native.SetAttribute("level", "2");
        native.SetAttachmentFile("save.dat", "/tmp/save.dat");
        native.SetAttachmentBuffer("log.txt", log.NativePointer());

        var text = ExitFlag();
        Assert.Contains("url https://reports.test/submit\n", text);
        Assert.Contains("attribute level=2\n", text);
        Assert.DoesNotContain("level=1", text);
        Assert.Contains("file save.dat /tmp/save.dat\n", text);
        Assert.Contains("buffer log.txt\n", text);
        log.FreeNativeMemory();
    }
}
