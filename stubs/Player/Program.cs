// The program's start: dotnet run --project stubs/Player -- [--data DIR] [--offline] [scene]
// Reads commands from standard input, one a line, echoes each as "> command" and prints what it shows.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, scene = "Init";
        bool offline = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--offline") offline = true;
            else scene = args[i];
        }
        var player = new GamePlayer(data, offline, scene);
        string line;
        while (!player.Quitted && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            try { Console.Write(player.Run(line)); }
            catch (Exception e) { Console.Error.WriteLine("error: " + e); }
        }
        InfoServer.Stop();
        return 0;
    }
}
