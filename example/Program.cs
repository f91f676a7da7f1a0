// The start: does Unity's part for the game. It registers the scenes and prefabs (Scenes.cs and the
// files beside it), points the game's server address at GAME_SERVER_ADDR, loads "MainMenu", then
// reads the player's hands from standard input, one command a line (see Driver.Help).
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Driver.Boot();
            Console.WriteLine(Driver.State());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                Console.WriteLine(Driver.Run(line));
            }
            Driver.Quit();
        }
    }
}
