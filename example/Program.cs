// Starts the host: `dotnet run --project example` boots through Intro; `-- PathEditor` opens the
// path editor tool scene.
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string scene = args.Length > 0 && args[0] == "PathEditor" ? "PathEditor" : "Intro";
            Host.Run(scene, Console.In, Console.Out);
        }
    }
}
