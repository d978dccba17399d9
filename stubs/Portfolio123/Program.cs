// Stand-in for the Portfolio123 web site (www.portfolio123.com): the program that runs the stand-in server until it is killed.
namespace Portfolio123
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.Threading;

    #endregion
    //==================================================//

    public static class Program
    {
        #region Constants

        public const int DefaultPort = 8123;

        #endregion

        #region Main

        /// <summary>mono Portfolio123.exe [--port N] [--user U] [--password P]</summary>
        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string user = null;
            string password = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--port" && value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                    i++;
                else if (args[i] == "--user" && value != null)
                    user = args[++i];
                else if (args[i] == "--password" && value != null)
                    password = args[++i];
                else
                {
                    Console.Error.WriteLine("Usage: mono Portfolio123.exe [--port N] [--user U] [--password P]");
                    return 2;
                }
            }

            Portfolio123Server server = new Portfolio123Server();
            server.Log = Console.Error;
            server.Start(port, user, password);
            Console.WriteLine("Portfolio123 stand-in listening on " + server.ProxyAddress + " (use it as http_proxy; user " + server.User + ")");
            Console.Out.Flush();

            // Started in the background by scripts: no stdin, run until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        #endregion
    }
}
