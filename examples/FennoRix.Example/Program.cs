using System;
using System.IO;
using System.Threading;
using FennoRix.Player;

namespace FennoRix.Example
{
    /// <summary>
    /// Hands the task file named on the command line to the Player: over TCP when a Player runs,
    /// else by starting the Player.exe beside this program.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: FennoRix.Example <task file>");
                return 2;
            }

            bool handedOn = CommonMethods.Start(Path.GetFullPath(args[0]), CommonMethods.PlayerSource.cmd);
            // The message to a running Player is sent asynchronously: give it time to go out.
            Thread.Sleep(1000);
            Console.WriteLine(handedOn ? "Handed to the Player: " + args[0] : "The hand-off to the Player failed; see FennoRix.log in the working folder.");
            return handedOn ? 0 : 1;
        }
    }
}
