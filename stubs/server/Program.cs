// Stands in for the Norrario web service (wservice/*.ashx) that the app's DownloadData class calls,
// written from the app's callers. Run: dotnet run --project stubs/server -- <port>
namespace NorrarioServer;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 0;
        using var server = new Server();
        Console.WriteLine(server.Start(port));
        Console.WriteLine("Serving; press Enter to stop.");
        if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);   // no console input: serve until killed
        server.Stop();
    }
}
