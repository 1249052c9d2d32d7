// Plain stand-in of the phone itself: the start command of the app and of its background agent.
using System;
using System.Text;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PhoneHost APP_FOLDER   (then type commands: show, tap, select, type, key, scroll, back, wait, network, shake, pinch, drag, photo, appbar, agent, quit)");
                return 2;
            }
            Console.OutputEncoding = Encoding.UTF8;
            var host = new Host(args[0], Console.WriteLine);
            host.ReadLine = () =>
            {
                var answer = Console.ReadLine();
                if (answer != null) Console.WriteLine("> " + answer);
                return answer;
            };
            host.Start();
            string line;
            while (host.IsRunning && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                host.Execute(line);
            }
            host.Close();
            // The phone ends the app's process, threads the app left running included.
            Environment.Exit(0);
            return 0;
        }
    }
}
