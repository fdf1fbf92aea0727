using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            string dataPath = null, script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) dataPath = args[++i];
                else script = args[i];
            }

            EngineHost.Logged += (frame, text) => Console.WriteLine(frame + ": " + text);
            Host.Start(dataPath);

            TextReader input = script != null ? new StreamReader(script) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Host.Execute(line, Console.WriteLine)) break;
            }
            return 0;
        }
    }
}
