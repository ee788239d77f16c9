/*
 * Runs the built example as a child process in a fresh temporary folder and checks that a crash in
 * one run leaves the exit flag file there and is reported by the next run.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class ExampleTests
{
    static (int ExitCode, string Output) RunExample(string folder, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        foreach (var arg in args)
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        // Standard error is drained in the background so that a full error pipe can't block the
        // child while standard output is read to its end.
        process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    [Fact]
    public void NextRunReportsTheCrashOfTheRunBefore()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        const string url = "https://reports.test/submit";

        Assert.NotEqual(0, RunExample(folder, url, "crash").ExitCode);
        Assert.Contains("url " + url, File.ReadAllText(Path.Combine(folder, "SolveRo.exitflag")));
        Assert.Contains("Previous run crashed: True", RunExample(folder, url).Output);
        // A third run reporting False shows that checking the crash state also resets it.
        Assert.Contains("Previous run crashed: False", RunExample(folder, url).Output);
        Directory.Delete(folder, true);
    }
}
