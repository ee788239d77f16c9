// Does a game's part: starts native crash reporting, keeps a log for the next report, and may crash.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenvavia.Unity.Model;
using Zenvavia.Unity.Runtime.Native;

var attributes = new Dictionary<string, string>();
var attachments = new List<string>();
// The first argument is the server URL and "crash" is a flag, so both are skipped. An argument is
// split at its first "=" only, so "a=b=c" gives key "a" and value "b=c". Any argument without "="
// is taken as an attachment path.
foreach (var arg in args.Skip(1).Where(arg => arg != "crash"))
{
    var pair = arg.Split('=', 2);
    if (pair.Length == 2)
        attributes[pair[0]] = pair[1];
    else
        attachments.Add(arg);
}

try
{
    BelriTroNativeClient.Create(new ZenvaviaConfiguration { ServerUrl = args.FirstOrDefault() }, null, attributes, attachments);
}
catch (MissingSubmissionUrlException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}

var native = BelriTroNativeInterface.Instance;
Console.WriteLine($"Native crash handling supported: {native.IsPlatfromSupported}");
if (!native.IsPlatfromSupported)
    return 0;
native.CheckAndResetCrashState(out var didCrash);
Console.WriteLine($"Previous run crashed: {didCrash}");

var log = new NativeRingBuffer<byte>(16);
foreach (var arg in args)
{
    var bytes = Encoding.UTF8.GetBytes(arg + "\n");
    // Resize adds to the capacity, so growing by the whole line length always makes it fit. For
    // example, capacity 16 with 10 bytes used and a 9-byte line leaves 6 free, so the capacity
    // grows to 25.
    if (log.Capacity - log.Size < bytes.Length)
        log.Resize(bytes.Length);
    log.PushBack(bytes);
}
native.SetAttachmentBuffer("log.txt", log.NativePointer());
var text = new byte[log.Size];
log.PeekFront(text);
Console.Write("Log:\n" + Encoding.UTF8.GetString(text));

// FailFast ends the process without a normal exit, so the next run sees a crash.
if (args.Contains("crash"))
    Environment.FailFast("Crashing as asked");
return 0;
