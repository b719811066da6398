// The start: dotnet run --project player -- [--data DIR] [--seed N] [--screen WxH]
// Loads the scene, prints the screen, then reads one command a line and prints the screen after
// each; the end of input quits the app.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = "player-data";
        int? seed = null;
        int width = 1080, height = 1920;
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = i + 1 < args.Length ? args[i + 1] : "";
            string[] size = value.Split('x');
            bool ok = args[i] == "--data" && value != ""
                || args[i] == "--seed" && int.TryParse(value, out _)
                || args[i] == "--screen" && size.Length == 2 && int.TryParse(size[0], out width) && int.TryParse(size[1], out height);
            if (!ok)
            {
                Console.Error.WriteLine("usage: player [--data DIR] [--seed N] [--screen WxH]");
                return 2;
            }
            data = args[i] == "--data" ? value : data;
            seed = args[i] == "--seed" ? int.Parse(value) : seed;
        }

        GamePlayer.Launch(data, seed, width, height);
        Console.Write(GamePlayer.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "")
            {
                continue;
            }
            Console.WriteLine("> " + line);
            string error = GamePlayer.Execute(line);
            if (error != null)
            {
                Console.WriteLine("error: " + error);
            }
            else if (line.Trim() == "quit")
            {
                return 0;
            }
            else
            {
                Console.Write(GamePlayer.Screen());
            }
        }
        GamePlayer.Execute("quit");
        return 0;
    }
}
