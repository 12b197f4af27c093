/*
 * Starts the cross-sell server stand-in, lays out the game's scene and plays the commands read
 * from standard input, one a line (see README).
 */
using System;

static class Program
{
    static void Main()
    {
        using (CrossSellMockServer server = new CrossSellMockServer())
        {
            GameScene scene = new GameScene(server.ConfigUrl, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                scene.Run(line);
            }
        }
    }
}
