// Stand-in for the Unity engine, which can't be had here: only the members that the library calls.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static string persistentDataPath => Environment.CurrentDirectory;
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
    }
}

namespace AOT
{
    /// <summary>
    /// Marks a method that native code calls back into.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
