using System;
using System.IO;

namespace RalroNix.Tests
{
    /// <summary>
    /// Writes the settings file that the libvslib.so stand-in reads.
    /// </summary>
    static class NativeSettings
    {
        public static readonly string Path = Environment.GetEnvironmentVariable("VSLIB_REGISTRY");

        public static void Write(params string[] lines)
        {
            File.WriteAllLines(Path, lines);
        }
    }
}
