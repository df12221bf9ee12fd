// Stand-in for the Android host (the device): boots the app, then reads one command a line from
// standard input and prints the screen after each (see Driver.Help). Options: --data DIR, --reset, --log, --tablet, --offline.
using System;
using System.Text;

namespace Device
{
    /// <summary>
    /// Unlike Android, which starts an app through its launcher and kills it on an uncaught
    /// exception, this host boots once, then runs each trimmed standard-input line as a command
    /// until quit, exit or end of input, and prints "crash:" with the exception but keeps going.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            DriverOptions options = new DriverOptions();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        options.DataDirectory = args[++i];
                        break;
                    case "--reset":
                        options.Reset = true;
                        break;
                    case "--tablet":
                        options.Tablet = true;
                        break;
                    case "--offline":
                        options.Offline = true;
                        break;
                    case "--log":
                        options.Log = Console.Error;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Device [--data DIR] [--reset] [--log] [--tablet] [--offline]");
                        Console.Error.WriteLine(Driver.Help);
                        return 2;
                }
            }
            Console.OutputEncoding = Encoding.UTF8;
            using (Driver driver = new Driver(options))
            {
                try
                {
                    driver.Boot();
                }
                catch (Exception e)
                {
                    Console.WriteLine("crash: " + e);
                }
                Console.Write(driver.Screen());
                Console.Out.Flush();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string command = line.Trim();
                    if (command == "quit" || command == "exit")
                    {
                        break;
                    }
                    Console.WriteLine("> " + command);
                    try
                    {
                        Console.Write(driver.Execute(command));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("crash: " + e);
                    }
                    Console.Out.Flush();
                }
            }
            return 0;
        }
    }
}
