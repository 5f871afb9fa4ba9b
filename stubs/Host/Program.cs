// Stand-in for the host program (Unity's player): reads typed commands, one a line, from standard input.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        using (var game = new Host.Game())
        {
            game.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = game.Run(line);
                if (output == null || game.quit) break;
                if (output.Length > 0) Console.WriteLine(output);
            }
        }
        return 0;
    }
}
