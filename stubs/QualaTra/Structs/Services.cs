// Stand-in for the QualaTra platform (host): its data folder, log, ticker list, settings files, tutorials and option forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace QualaTra.Structs
{
    public enum LogLevel
    {
        None,
        Detail,
        INFO,
        Error,
        ERROR
    }

    public enum LogType
    {
        SYSTEM,
        DATABASE,
        Log,
        File
    }

    /// <summary>the host's data folder: QUALATRA_DATA, else QualaTra in the user's application data</summary>
    internal static class Storage
    {
        static Storage()
        {
            // plug-ins are loaded from files: find their types and dependencies among the loaded assemblies and beside them
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string name = new AssemblyName(e.Name).Name;
                Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
                Assembly found = loaded.FirstOrDefault(a => a.GetName().Name == name);
                string file = loaded.Where(a => !a.IsDynamic && !a.GlobalAssemblyCache && a.Location.Length > 0)
                    .Select(a => Path.Combine(Path.GetDirectoryName(a.Location), name + ".dll")).FirstOrDefault(File.Exists);
                return found ?? (file == null ? null : Assembly.LoadFrom(file));
            };
        }

        public static void Init()
        {
        }

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("QUALATRA_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QualaTra");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>a path under the data folder; its folder is created</summary>
        public static string PathOf(params string[] parts)
        {
            string path = Path.Combine(Folder, Path.Combine(parts));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        public static void Save(string path, object data)
        {
            string temp = path + ".tmp";
            using (FileStream stream = File.Create(temp))
                new BinaryFormatter().Serialize(stream, data);
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }

        public static object Load(string path)
        {
            if (!File.Exists(path))
                return null;
            using (FileStream stream = File.OpenRead(path))
                return new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>runs the action on the host window's thread (later, when called from another thread)</summary>
        public static void OnUi(Action action)
        {
            MainWindow window = MainWindow.Current;
            if (window != null && window.IsHandleCreated && !window.IsDisposed && window.InvokeRequired)
                window.BeginInvoke(action);
            else
                action();
        }
    }

    /// <summary>the host's log: QualaTra.log in the data folder</summary>
    public static class General
    {
        private static readonly object sync = new object();

        public static void WriteLine(LogType type, LogLevel level, string text)
        {
            lock (sync)
            {
                File.AppendAllText(Storage.PathOf("QualaTra.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "/" + level + "] " + text + Environment.NewLine);
            }
        }

        public static void WriteException(LogLevel level, Exception ex)
        {
            WriteLine(LogType.SYSTEM, level, ex.ToString());
        }
    }

    /// <summary>the host's dock panel, known tickers and plug-in settings files</summary>
    public static class TickerManagement
    {
        private static readonly object sync = new object();
        private static string tickersPath;
        private static HashSet<string> tickers;

        public static DockPanel GetDockPanel()
        {
            return MainWindow.Current == null ? null : MainWindow.Current.DockPanel;
        }

        public static bool IsTickerExist(string ticker)
        {
            lock (sync)
                return GetTickers().Contains(ticker);
        }

        internal static void AddTickers(IEnumerable<string> newTickers)
        {
            lock (sync)
            {
                HashSet<string> known = GetTickers();
                List<string> added = newTickers.Where(t => !string.IsNullOrEmpty(t) && known.Add(t)).ToList();
                File.AppendAllLines(tickersPath, added);
            }
        }

        /// <summary>Tickers.txt in the data folder, one ticker a line</summary>
        private static HashSet<string> GetTickers()
        {
            string path = Storage.PathOf("Tickers.txt");
            if (tickers == null || tickersPath != path)
            {
                tickersPath = path;
                tickers = new HashSet<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
            }
            return tickers;
        }

        /// <summary>saves data to Settings/&lt;name&gt;_&lt;subName&gt;.bin (the flags are not used by the stand-in)</summary>
        public static bool SerializeManager(object data, string name, string subName, bool isCompressed, bool isPerUser)
        {
            try
            {
                Storage.Save(SettingsPath(name, subName), data);
                return true;
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.ERROR, ex);
                return false;
            }
        }

        /// <summary>what SerializeManager saved under these names, null when nothing</summary>
        public static object DeserializeManager(string name, string subName, bool isCompressed, bool isPerUser)
        {
            return Storage.Load(SettingsPath(name, subName));
        }

        private static string SettingsPath(string name, string subName)
        {
            return Storage.PathOf("Settings", name + "_" + subName + ".bin");
        }
    }

    public static class Management
    {
        /// <summary>logs the notification and shows it in the host window's status bar</summary>
        public static void NotifyNewDataForListOfTickers(List<string> fields, List<string> tickers)
        {
            string text = "New data for " + string.Join(", ", fields) + ": " + tickers.Count + " ticker(s)";
            General.WriteLine(LogType.DATABASE, LogLevel.INFO, text + " " + string.Join(" ", tickers));
            Storage.OnUi(() =>
            {
                if (MainWindow.Current != null)
                    MainWindow.Current.ShowStatus(text);
            });
        }
    }

    /// <summary>the host's tutorials: Tutorials/&lt;name&gt;.txt in the data folder, shown in a plain window</summary>
    public static class Tutorials
    {
        public static void LoadTutorial(string name, string subject, bool isModeless)
        {
            string path = Path.Combine(Storage.Folder, "Tutorials", name + ".txt");
            Form form = new Form();
            form.Name = "Tutorial";
            form.Text = name;
            form.Size = new Size(500, 400);
            TextBox text = new TextBox();
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Vertical;
            text.Dock = DockStyle.Fill;
            text.Text = File.Exists(path) ? File.ReadAllText(path) : name + Environment.NewLine + Environment.NewLine + "The tutorial for " + subject + " is not installed.";
            form.Controls.Add(text);
            form.Show(MainWindow.Current);
        }
    }

    /// <summary>a borderless form shown at a point of the screen</summary>
    public class OptionForm : Form
    {
        public OptionForm()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
        }

        public void Show(Point location)
        {
            this.Location = location;
            this.Show();
        }
    }
}
