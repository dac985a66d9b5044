// Stands in for the vehicle-tracking server: the console program.
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:5000 [--version 2020.5.1.0] [--data path/to/data.json]
using System;

namespace StubServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5000", version = null, dataFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i], value = null;
                int eq = a.IndexOf('=');
                if (eq > 0) { value = a.Substring(eq + 1); a = a.Substring(0, eq); }
                else if (i + 1 < args.Length) value = args[i + 1];
                switch (a)
                {
                    case "--urls": url = value.Split(';')[0]; break;
                    case "--version": version = value; break;
                    case "--data": dataFile = value; break;
                    default: Console.Error.WriteLine($"Unknown option {a}; options: --urls URL, --version VERSION, --data FILE"); return 2;
                }
                if (eq < 0) i++;
            }
            var server = ServerHost.Start(url, version, dataFile);
            Console.WriteLine("Accounts: demo/demo, dispatcher/dispatcher (SMS code), manager/manager (push code). Ctrl+C stops.");
            server.WaitForShutdownAsync().GetAwaiter().GetResult();
            return 0;
        }
    }
}
