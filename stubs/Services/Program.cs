// Stand-in of the outside services: starts ServicesServer from the command line.
using System.Threading;

namespace Services
{
    /// <summary>
    /// Services --port N --store DIR [--twitpic USER:PASSWORD] [--flickr KEY:SECRET] [--changelog FILE]
    ///          [--facebook-signin allow|refuse]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new ServicesServer(args))
            {
                server.Start();
                Console.WriteLine("Listening on {0}, storing in {1}", server.BaseUrl, server.Store);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
