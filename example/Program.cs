using System;
using System.IO;

// The start: plays the engine's part. First argument: the folder for saved data.
public static class Program
{
    public static void Main(string[] args)
    {
        var dataPath = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "sbwyx");
        Directory.CreateDirectory(dataPath);
        var host = new GameHost(Console.Out);
        host.Start(dataPath);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
            host.Execute(line);
    }
}
