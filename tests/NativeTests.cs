/*
 * Drives the process-wide native interface and BelriTroNativeClient.Create, then reads the exit
 * flag file in the persistent data path. Each call under test is expected to leave its own line
 * there: "url", "attribute key=value", "file name path" or "buffer name". Create must also refuse
 * server URLs that are not absolute http or https.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Zenvavia.Unity.Model;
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
        native.SetAttribute("level", "2");
        native.SetAttachmentFile("save.dat", "/tmp/save.dat");
        native.SetAttachmentBuffer("log.txt", log.NativePointer());

        var text = ExitFlag();
        Assert.Contains("url https://reports.test/submit\n", text);
        Assert.Contains("attribute level=2\n", text);
        Assert.Contains("file save.dat /tmp/save.dat\n", text);
        // A file attachment is recorded with its name and path, while a buffer attachment line
        // ends right after its name.
        Assert.Contains("buffer log.txt\n", text);
        log.FreeNativeMemory();
    }

    [Theory]
    [InlineData(" ")]
    [InlineData("ftp://reports.test/submit")]
    public void CreateRefusesAServerUrlThatIsNotHttp(string url)
    {
        Assert.Throws<MissingSubmissionUrlException>(() => BelriTroNativeClient.Create(
            new ZenvaviaConfiguration { ServerUrl = url }, null, new Dictionary<string, string>(), new string[0]));
    }

    [Fact]
    public void CreateEnablesReportingWithAttributesAndAttachments()
    {
        var client = BelriTroNativeClient.Create(new ZenvaviaConfiguration { ServerUrl = "https://reports.test/crash" }, null,
            new Dictionary<string, string> { ["user"] = "ann", ["build"] = "42" }, new[] { "/var/log/game.log" });

        Assert.NotNull(client);
        var text = ExitFlag();
        Assert.Contains("url https://reports.test/crash\n", text);
        Assert.Contains("attribute user=ann\n", text);
        Assert.Contains("attribute build=42\n", text);
        // The attachment is named by the file name of its path, so "/var/log/game.log" is recorded
        // as game.log followed by the full path.
        Assert.Contains("file game.log /var/log/game.log\n", text);
    }
}
