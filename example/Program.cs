using System;
using WorkingMOC;

namespace Example
{
    /// <summary>
    /// Starts the mod as its host would, in this folder, which holds a copy of scripts/WorkingMOC/, and
    /// reads the player's actions one to a line.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Host host = new Host(typeof(MobileOperationsCenter).Assembly);
            Console.WriteLine(Host.Usage);
            Console.WriteLine(host.Run("frames 1"));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Console.WriteLine(host.Run(line));
                }
                catch (Exception)
                {
                    Console.WriteLine(Host.Usage);
                }
            }
            Console.Write(host.Run("quit"));
        }
    }
}
