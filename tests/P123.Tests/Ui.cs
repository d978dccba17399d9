using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Portfolio123;
using QualaTra;
using QualaTra.P123;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace P123.Tests
{
    /// <summary>
    /// the program as its user runs it: the host stand-in on its own UI thread with the plug-in loaded, its data in
    /// a temporary folder, and the Portfolio123 stand-in reached through the proxy setting
    /// </summary>
    internal static class Ui
    {
        public const string User = "p123user";
        public const string Password = "p123pass";

        /// <summary>
        /// a fresh folder for each run; "N" gives 32 hex digits without dashes
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "p123-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly Portfolio123Server Site;
        public static MainWindow Host;

        static Ui()
        {
            // set before the host is made, so that the host already sees the folder when it starts
            Environment.SetEnvironmentVariable("QUALATRA_DATA", DataFolder);
            Site = new Portfolio123Server();
            Site.Start(0, User, Password);
            // DefaultWebProxy holds for the whole process, so every request that sets no proxy of
            // its own goes to the site
            WebRequest.DefaultWebProxy = new WebProxy(Site.ProxyAddress);

            ManualResetEvent ready = new ManualResetEvent(false);
            MainWindow window = null;
            // the window needs an STA thread with its own message loop
            Thread thread = new Thread(() =>
            {
                window = new MainWindow();
                window.Show();
                window.LoadPlugins(typeof(PlugIn).Assembly);
                // set before Application.Run, which does not return until the window closes;
                // Invoke calls wait until the loop pumps
                ready.Set();
                Application.Run(window);
            });
            // a background thread does not keep the test process alive
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Host = window;
        }

        #region UI thread
        public static T Get<T>(Func<T> func)
        {
            // Invoke blocks until done and rethrows on this thread an exception thrown by func
            return (T)Host.Invoke(func);
        }

        public static void Do(Action action)
        {
            Host.Invoke(action);
        }

        /// <summary>runs the action on the UI thread without waiting: for actions that open a modal dialog</summary>
        public static void Post(Action action)
        {
            // BeginInvoke returns at once; a modal dialog opened inside Invoke would block the
            // test thread until it closed
            Host.BeginInvoke(action);
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Get(condition))
            {
                // the condition is tried at least once before the deadline is checked
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public static Form WaitForForm(Func<Form, bool> match, string what)
        {
            Form form = null;
            // runs on the UI thread through Get; hidden forms are skipped
            WaitFor(() => (form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f))) != null, what);
            return form;
        }

        /// <summary>waits for a message box, answers it and returns its text</summary>
        public static string Answer(DialogResult answer = DialogResult.OK)
        {
            // matched by type name, since the test does not reference the box's type
            Form box = WaitForForm(f => f.GetType().Name == "MessageBoxForm", "a message box");
            return Get(() =>
            {
                string text = Field<string>(box, "msgbox_text");
                // set before Close, so that the dialog returns this answer
                box.DialogResult = answer;
                box.Close();
                return text;
            });
        }
        #endregion

        #region the plug-in's window
        public static QualaTra.P123.P123 Window
        {
            // null until the window is first opened
            get { return Static<QualaTra.P123.P123>(typeof(PlugIn), "p123"); }
        }

        /// <summary>closes the P123 window if it is open, opens it from the host's menu and waits for its rankings</summary>
        public static QualaTra.P123.P123 OpenWindow()
        {
            Do(() =>
            {
                // closed first, so that each test starts from a fresh window
                if (Window != null && !Window.IsDisposed)
                    Window.Close();
                Host.ClickMenu("P123");
            });
            // the button is enabled again once the rankings have loaded
            WaitFor(() => Control<Button>("btnAskRanking_BT").Enabled, "the rankings to load");
            return Window;
        }

        /// <summary>opens the window with the options a user gives once (the login, no waits) and loads the rankings</summary>
        public static QualaTra.P123.P123 OpenLoggedIn()
        {
            OpenWindow();
            Do(() =>
            {
                Control<TextBox>("login_TB").Text = User;
                Control<TextBox>("password_TB").Text = Password;
                Control<CheckBox>("cbAddTickers_CB").Checked = true;
                Control<NumericUpDown>("nMaxReq_Value").Value = 0;
                Control<NumericUpDown>("maxTicker_Value").Value = 0;
                Press("btnAskRanking_BT");
            });
            WaitFor(() => Control<Button>("btnAskRanking_BT").Enabled, "the rankings to load");
            return Window;
        }

        public static T Control<T>(string field)
        {
            return Field<T>(Window, field);
        }

        /// <summary>the names of the items in the window's list</summary>
        public static List<string> Rows()
        {
            // cell 0 holds the tick box, cell 1 the name
            return Get(() => Control<XPTable.Models.TableModel>("tableModel1").Rows.Cast<XPTable.Models.Row>().Select(r => r.Cells[1].Text).ToList());
        }

        /// <summary>waits for the item in the window's list and ticks it alone</summary>
        public static void CheckOnly(string name)
        {
            WaitFor(() => Rows().Contains(name), "the item in the list");
            Do(() =>
            {
                foreach (XPTable.Models.Row row in Control<XPTable.Models.TableModel>("tableModel1").Rows)
                    row.Cells[0].Checked = row.Cells[1].Text == name;
            });
        }

        /// <summary>clicks a button of the window as its user does: on its tab, which is selected first</summary>
        public static void Press(string button)
        {
            Button control = Control<Button>(button);
            // every enclosing tab is selected, so nested tabs work too
            for (System.Windows.Forms.Control parent = control.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage)
                    ((TabControl)parent.Parent).SelectedTab = (TabPage)parent;
            }
            control.PerformClick();
        }

        /// <summary>presses a button without waiting: for a click that opens a modal dialog</summary>
        public static void Click(string button)
        {
            Post(() => Press(button));
        }
        #endregion

        #region reflection
        public static T Field<T>(object owner, string name)
        {
            // GetField does not return private fields of base types, so each type in the chain is
            // asked
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static T Static<T>(Type type, string name)
        {
            // non-public only; a field that is not there gives a NullReferenceException
            return (T)type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        public static object Call(object owner, string method, params object[] arguments)
        {
            // Invoke wraps an exception thrown by the method in a TargetInvocationException
            return owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, arguments);
        }

        /// <summary>the plug-in's string for a token, read through its StringTable</summary>
        public static string Text(int token)
        {
            // StringTable is in the global namespace and GetString is non-public static
            MethodInfo getString = typeof(PlugIn).Assembly.GetType("StringTable").GetMethod("GetString", BindingFlags.Static | BindingFlags.NonPublic);
            return (string)getString.Invoke(null, new object[] { token });
        }
        #endregion

        #region the site
        /// <summary>changes the password of the site's account</summary>
        public static void SetSitePassword(string password)
        {
            typeof(Portfolio123Server).GetProperty("Password").SetValue(Site, password);
        }

        /// <summary>the addresses (path and query) that the site was asked for while the action ran</summary>
        public static List<string> Addresses(Action action)
        {
            StringWriter log = new StringWriter();
            // Synchronized serialises writes that may come from the site's other threads
            Site.Log = TextWriter.Synchronized(log);
            try
            {
                action();
            }
            finally
            {
                // cleared even when the action fails
                Site.Log = null;
            }
            // the second space-separated word of a line: "GET /app/logout" gives "/app/logout"
            return log.ToString().Split('\n').Where(line => line.Contains(" /")).Select(line => line.Split(' ')[1]).ToList();
        }

        /// <summary>runs the action with the network down for the site's addresses that match: they are refused</summary>
        public static void WithNetworkDown(Func<Uri, bool> down, Action action)
        {
            WebRequest.DefaultWebProxy = new DownProxy(down);
            try
            {
                action();
            }
            finally
            {
                // restored to the site proxy, whatever it was before
                WebRequest.DefaultWebProxy = new WebProxy(Site.ProxyAddress);
            }
        }

        /// <summary>the proxy setting: the site for the addresses that are up, a closed port for the others</summary>
        private sealed class DownProxy : IWebProxy
        {
            private readonly Func<Uri, bool> down;
            private readonly Uri closed;

            public DownProxy(Func<Uri, bool> down)
            {
                this.down = down;
                // port 0 takes a free port; once stopped, nothing listens there, so connections
                // are refused
                System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                this.closed = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                listener.Stop();
            }

            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination)
            {
                return this.down(destination) ? this.closed : new Uri(Site.ProxyAddress);
            }

            public bool IsBypassed(Uri host)
            {
                // nothing is bypassed, so loopback addresses go through GetProxy as well
                return false;
            }
        }
        #endregion

        /// <summary>the values that the host's database holds for a field of a ticker, by date</summary>
        public static SortedDictionary<DateTime, object> Stored(string database, string ticker)
        {
            QualaTra.DataManipulation.DatabaseHeader header = QualaTra.DataManipulation.TableDatabase.GetDatabaseHeader(database);
            // a field never stored gives an empty dictionary, so tests can assert Empty
            if (header == null)
                return new SortedDictionary<DateTime, object>();
            using (System.Data.SQLite.SQLiteConnection cnn = QualaTra.DataManipulation.TableDatabase.OpenConnection(header, false))
                return QualaTra.DataManipulation.TableDatabase.ReadInDatabase(cnn, header, ticker).GetFieldData(database);
        }
    }
}
