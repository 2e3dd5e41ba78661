// Stand-in for the phone's screen: what a person would see is printed, one line each
// (a line break inside is written as \n), and kept.
using System;
using System.Collections.Generic;

namespace Android
{
    public static class Screen
    {
        static readonly List<string> lines = new List<string>();

        public static IReadOnlyList<string> Lines { get { lock (lines) return lines.ToArray(); } }

        public static void Print(string line)
        {
            line = (line ?? "").Replace("\r", "").Replace("\n", "\\n");
            lock (lines)
            {
                lines.Add(line);
                Console.Out.WriteLine(line);
            }
        }
    }
}
