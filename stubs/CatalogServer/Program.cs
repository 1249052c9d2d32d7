// Working replacement of the app's web services (the app's own catalog site and the Zune
// marketplace catalog) for local runs: the command-line start of the server.
namespace CatalogServer
{
    public static class Program
    {
        /// <summary>
        /// Usage: CatalogServer --port P [--data FILE]. Runs until Ctrl+C or the process is killed;
        /// standard input is not read, so its end does not stop the server.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 0;
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: CatalogServer --port P [--data FILE]");
                    return 2;
                }
            }

            using var server = new Server(data);
            int bound = server.Start(port);
            Console.WriteLine("catalog server on 127.0.0.1:" + bound);

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            return 0;
        }
    }
}
