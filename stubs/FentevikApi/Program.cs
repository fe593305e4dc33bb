// Stand-in for the Fentevik web API: the command-line start.
//   dotnet run --project stubs/FentevikApi -- --urls http://127.0.0.1:5080
// Mail goes to the folder FENTEVIK_OUTBOX names (default ./outbox). Ctrl+C stops it.
using System;

namespace FentevikApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var url = "http://127.0.0.1:5080";
            var index = Array.IndexOf(args, "--urls");
            if (index >= 0 && index + 1 < args.Length) url = args[index + 1];

            using var server = ApiServer.Start(url, Environment.GetEnvironmentVariable("FENTEVIK_OUTBOX") ?? "outbox", Console.Out);
            Console.WriteLine($"Fentevik API replacement listening on {server.BaseUrl}");
            Console.WriteLine($"  FENTEVIK_LEAD_API_URL={server.LeadApiUrl}");
            Console.WriteLine($"  FENTEVIK_GUIDE_API_URL={server.GuideApiUrl}");
            Console.WriteLine($"  outbox: {server.OutboxDir}");
            server.WaitForShutdown();
        }
    }
}
