// The start: builds the scene, then runs frames in real time while it reads commands, one a line,
// from standard input; quit or the end of input ends it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var input = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
                    input.Add(line);
                input.CompleteAdding();
            }) { IsBackground = true }.Start();
            new Scene().Run(input, paced: true);
            EngineHost.Quit();
        }
    }
}
