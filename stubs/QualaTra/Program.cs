// Stand-in for the QualaTra platform (host): its start, which loads the plug-ins named on the command line.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra
{
    public static class Program
    {
        /// <summary>QualaTra.exe [plug-in.dll ...]; without arguments, P123.dll beside the exe</summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string[] paths = args.Length > 0 ? args : new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "P123.dll") };
            MainWindow window = new MainWindow();
            foreach (string path in paths)
            {
                try
                {
                    window.LoadPlugins(Assembly.LoadFrom(path));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Could not load plug-in " + path + ": " + ex);
                    General.WriteException(LogLevel.ERROR, ex);
                }
            }
            Application.Run(window);
        }
    }
}
