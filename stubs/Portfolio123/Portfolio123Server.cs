// Stand-in for the Portfolio123 web site (www.portfolio123.com): log-in, the ranking list, ranking selection and custom formulas, the view.jsp ranking tables.
namespace Portfolio123
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    #endregion
    //==================================================//

    /// <summary>
    /// A plain HTTP/1.1 server that answers the site's URLs the plug-in uses. Reach it through a proxy
    /// pointing at 127.0.0.1:Port (requests keep the site's absolute URLs and Host header).
    /// Not HttpListener: Mono's HttpListener answers 411 to the plug-in's POSTs with no body, which
    /// Mono's HttpWebRequest sends without a Content-Length.
    /// </summary>
    public sealed class Portfolio123Server : IDisposable
    {
        #region Constants

        public const string LoginFailedText = "The login information you entered is incorrect.";
        public const string RankingNotFoundText = "We're sorry, we can't find that ranking";
        public const string BaseRankingName = "Probability to be Top Rank (5 Days)";
        public const string SessionCookieName = "JSESSIONID";

        #endregion

        #region Session

        private sealed class Session
        {
            public int RankingId;
            public int CustomRankingId;
            public string Custom;
        }

        #endregion

        #region Fields

        private readonly object sync = new object();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Random random = new Random();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        #endregion

        #region Constructors

        /// <summary>Reads account.txt, rankings.txt and tickers.txt beside the assembly.</summary>
        public Portfolio123Server() : this(null)
        {
        }

        /// <summary>Reads account.txt, rankings.txt and tickers.txt in dataDirectory (null: beside the assembly).</summary>
        public Portfolio123Server(string dataDirectory)
        {
            this.DataDirectory = dataDirectory ?? Path.GetDirectoryName(typeof(Portfolio123Server).Assembly.Location);
            this.Rankings = new List<KeyValuePair<int, string>>();
            this.Tickers = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> pair in ReadPairs(this.DataDirectory, "rankings.txt", ' '))
                this.Rankings.Add(new KeyValuePair<int, string>(int.Parse(pair.Key, CultureInfo.InvariantCulture), pair.Value));
            foreach (KeyValuePair<string, string> pair in ReadPairs(this.DataDirectory, "tickers.txt", ' '))
                this.Tickers.Add(pair);
            foreach (KeyValuePair<string, string> pair in ReadPairs(this.DataDirectory, "account.txt", '='))
            {
                if (pair.Key == "user")
                    this.User = pair.Value;
                else if (pair.Key == "password")
                    this.Password = pair.Value;
            }
        }

        #endregion

        #region Properties

        public string DataDirectory { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }
        public List<KeyValuePair<int, string>> Rankings { get; private set; }
        public List<KeyValuePair<string, string>> Tickers { get; private set; }

        /// <summary>The port it listens on (0 before Start).</summary>
        public int Port { get; private set; }

        /// <summary>The proxy address to give the plug-in (http_proxy / WebRequest.DefaultWebProxy).</summary>
        public string ProxyAddress
        {
            get { return "http://127.0.0.1:" + this.Port.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>Where each request is written (null: nowhere).</summary>
        public TextWriter Log { get; set; }

        #endregion

        #region Start and Stop

        /// <summary>Starts listening on every address at port (0: a free port); null user/password keep account.txt's.</summary>
        public int Start(int port = 0, string user = null, string password = null)
        {
            if (this.listener != null)
                throw new InvalidOperationException("The server is already started.");
            if (user != null)
                this.User = user;
            if (password != null)
                this.Password = password;

            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.listener.Start();
            this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;

            Thread thread = new Thread(this.Listen);
            thread.IsBackground = true;
            thread.Name = "Portfolio123 stand-in";
            thread.Start(this.listener);
            return this.Port;
        }

        /// <summary>Stops listening and closes the open (keep-alive) connections.</summary>
        public void Stop()
        {
            TcpListener tcpListener = this.listener;
            this.listener = null;
            if (tcpListener != null)
                tcpListener.Stop();
            lock (this.sync)
            {
                foreach (TcpClient client in this.clients)
                    client.Close();
                this.clients.Clear();
            }
        }

        public void Dispose()
        {
            this.Stop();
        }

        private void Listen(object state)
        {
            TcpListener tcpListener = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcpListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (this.sync)
                    this.clients.Add(client);
                Thread thread = new Thread(this.Serve);
                thread.IsBackground = true;
                thread.Start(client);
            }
        }

        #endregion

        #region HTTP

        // One connection: requests one after the other (keep-alive), each answered with a Content-Length.
        private void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                NetworkStream stream = client.GetStream();
                while (true)
                {
                    string[] requestLine = (ReadLine(stream) ?? string.Empty).Split(' ');
                    if (requestLine.Length != 3)
                        break;
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    if ((Get(headers, "Expect") ?? string.Empty).ToLowerInvariant().Contains("100-continue"))
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    int length;
                    int.TryParse(Get(headers, "Content-Length"), NumberStyles.Integer, CultureInfo.InvariantCulture, out length);
                    byte[] body = new byte[Math.Max(length, 0)];
                    for (int read = 0, n; read < body.Length; read += n)
                    {
                        n = stream.Read(body, read, body.Length - read);
                        if (n <= 0)
                            return;
                    }

                    // The plug-in reaches the site through a proxy: the target is an absolute URL.
                    string target = requestLine[1];
                    if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    {
                        int slash = target.IndexOf('/', 7);
                        target = slash < 0 ? "/" : target.Substring(slash);
                    }
                    int status;
                    string contentType;
                    string cookie;
                    string page = this.Answer(requestLine[0], target, Get(headers, "Cookie"), Encoding.UTF8.GetString(body), out status, out contentType, out cookie);

                    string connection = (Get(headers, "Connection") ?? Get(headers, "Proxy-Connection") ?? string.Empty).ToLowerInvariant();
                    bool close = connection == "close" || (requestLine[2] == "HTTP/1.0" && connection != "keep-alive");
                    byte[] content = Encoding.UTF8.GetBytes(page);
                    string head = "HTTP/1.1 " + status.ToString(CultureInfo.InvariantCulture) + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Internal Server Error") + "\r\n" +
                        "Content-Type: " + contentType + "\r\n" +
                        "Content-Length: " + content.Length.ToString(CultureInfo.InvariantCulture) + "\r\n" +
                        (cookie == null ? string.Empty : "Set-Cookie: " + SessionCookieName + "=" + cookie + "; Path=/\r\n") +
                        "Connection: " + (close ? "close" : "keep-alive") + "\r\n\r\n";
                    Write(stream, Encoding.ASCII.GetBytes(head));
                    Write(stream, content);
                    if (close)
                        break;
                }
            }
            catch (Exception)
            {
                // The connection was dropped or the server stopped.
            }
            finally
            {
                lock (this.sync)
                    this.clients.Remove(client);
                client.Close();
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                    return line.Length > 0 ? line.ToString() : null;
                line.Append((char)b);
            }
            return line.ToString().TrimEnd('\r');
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        #endregion

        #region Requests

        private string Answer(string method, string target, string cookieHeader, string body, out int status, out string contentType, out string cookie)
        {
            int mark = target.IndexOf('?');
            string path = (mark < 0 ? target : target.Substring(0, mark)).ToLowerInvariant();
            Dictionary<string, string> query = ParseForm(mark < 0 ? string.Empty : target.Substring(mark + 1));
            if (this.Log != null)
                this.Log.WriteLine(method + " " + target + (body.Length > 0 ? " [" + body + "]" : string.Empty));

            status = 200;
            contentType = "text/html; charset=utf-8";
            cookie = null;
            Session session = this.FindSession(cookieHeader);
            try
            {
                switch (path)
                {
                    case "/index.jsp":
                        return this.LogIn(ParseForm(body), out cookie);
                    case "/app/system-activity":
                        return session == null ? LoginPage(null) : this.SystemActivity(session, query, body);
                    case "/app/centerview/dataranklist":
                        return session == null ? LoginPage(null) : this.RankingList();
                    case "/view.jsp":
                        if (session == null)
                            return LoginPage(null);
                        contentType = "text/plain; charset=utf-8";
                        return this.View(session, query);
                    // Any other path gives 404 here, including the logout and help links these
                    // pages show, while the site serves those pages.
                    default:
                        status = 404;
                        return Page("Not Found", "<p>The page you requested was not found.</p>\n");
                }
            }
            catch (Exception ex)
            {
                if (this.Log != null)
                    this.Log.WriteLine(ex);
                status = 500;
                contentType = "text/html; charset=utf-8";
                return Page("Error", "<p>An error occurred.</p>\n");
            }
        }

        private Session FindSession(string cookieHeader)
        {
            if (string.IsNullOrEmpty(cookieHeader))
                return null;
            lock (this.sync)
            {
                foreach (string part in cookieHeader.Split(';', ','))
                {
                    string[] pair = part.Trim().Split(new char[] { '=' }, 2);
                    Session session;
                    if (pair.Length == 2 && pair[0] == SessionCookieName && this.sessions.TryGetValue(pair[1], out session))
                        return session;
                }
            }
            return null;
        }

        private string LogIn(Dictionary<string, string> form, out string cookie)
        {
            cookie = null;
            string user = Get(form, "txtUserName");
            if (user == null)
                return LoginPage(null);
            if (user != this.User || Get(form, "txtPassword") != this.Password)
                return LoginPage(LoginFailedText);

            lock (this.sync)
            {
                cookie = this.random.Next().ToString("X8") + this.random.Next().ToString("X8");
                this.sessions[cookie] = new Session();
            }
            return Page("Welcome",
                "<h1>Welcome back, " + WebUtility.HtmlEncode(user) + "</h1>\n" +
                "<p>You are logged in.</p>\n" +
                "<p><a href=\"/app/logout\">Log Out</a> <a href=\"/app/help\">Help</a></p>\n");
        }

        private string SystemActivity(Session session, Dictionary<string, string> query, string body)
        {
            string text = Get(query, "xrankid");
            if (text == null)
                return Page("System Activity", "<p>OK</p>\n");
            int id;
            string name = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? this.FindRanking(id) : null;
            if (name == null)
                return Page("System Activity", "<p>" + RankingNotFoundText + "</p>\n");

            lock (this.sync)
            {
                session.RankingId = id;
                if (Get(query, "xTitle") == null)
                {
                    session.Custom = null;
                    session.CustomRankingId = 0;
                    return Page("System Activity", "<p>Ranking system selected: " + WebUtility.HtmlEncode(name) + "</p>\n");
                }

                Dictionary<string, string> form = ParseForm(body);
                string kind = Get(form, "kind");
                string formula = Get(form, "formula");
                if (Get(form, "cmd") != "add" || kind == null || formula == null)
                    return Page("System Activity", "<p>Nothing was added.</p>\n");
                session.Custom = CustomKey(kind, Get(form, "type"), Get(form, "name"), Get(form, "scope"), formula);
                session.CustomRankingId = id;
                return Page("System Activity", "<p>Custom " + WebUtility.HtmlEncode(kind) + " added to " + WebUtility.HtmlEncode(name) + ".</p>\n");
            }
        }

        private string RankingList()
        {
            StringBuilder links = new StringBuilder();
            links.Append("<p><a href=\"/app/logout\">Log Out</a> <a href=\"/app/help/ranking\">Help</a></p>\n<ul>\n");
            foreach (KeyValuePair<int, string> ranking in this.Rankings)
                links.Append("<li><a href=\"/app/ranking?rankid=" + ranking.Key.ToString(CultureInfo.InvariantCulture) + "\">" + WebUtility.HtmlEncode(ranking.Value) + "</a></li>\n");
            links.Append("</ul>\n<p><a href=\"/app/ranking/new\">New Ranking System</a></p>\n");
            return Page("Ranking Systems", links.ToString());
        }

        private string View(Session session, Dictionary<string, string> query)
        {
            int id;
            string name = int.TryParse(Get(query, "xrankid"), NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? this.FindRanking(id) : null;
            if (name == null)
                return RankingNotFoundText + ".\n";
            DateTime date;
            if (!DateTime.TryParseExact(Get(query, "R"), "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return "Invalid date: " + Get(query, "R") + "\n";
            string universe = Get(query, "UniverseOverride") ?? string.Empty;
            string filter = Get(query, "xFilterOverride") ?? string.Empty;
            string preAnnouncements = Get(query, "PreAnnouncements") ?? string.Empty;
            string item;
            lock (this.sync)
                item = session.Custom != null && session.CustomRankingId == id ? session.Custom : RankingKey(id);

            List<KeyValuePair<double, string>> rows = new List<KeyValuePair<double, string>>();
            foreach (KeyValuePair<string, string> ticker in this.Tickers)
                rows.Add(new KeyValuePair<double, string>(ComputeValue(item, date, ticker.Key, universe, filter, preAnnouncements), ticker.Key + "\t" + ticker.Value));
            rows.Sort((a, b) => a.Key != b.Key ? b.Key.CompareTo(a.Key) : string.CompareOrdinal(a.Value, b.Value));

            string day = date.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
            StringBuilder text = new StringBuilder();
            text.Append("Portfolio123 Ranking System: " + name + "\n");
            text.Append("As of: " + day + "\n");
            text.Append("Universe: " + universe + "  Filter: " + filter + "  Pre-announcements: " + preAnnouncements + "\n");
            text.Append("Ranked by: " + item + "\n");
            text.Append("Tickers: " + rows.Count.ToString(CultureInfo.InvariantCulture) + "\n");
            text.Append("No.\tTicker\tName\tDate\tRank\n");
            for (int i = 0; i < rows.Count; i++)
                text.Append((i + 1).ToString(CultureInfo.InvariantCulture) + "\t" + rows[i].Value + "\t" + day + "\t" + rows[i].Key.ToString("0.00", CultureInfo.InvariantCulture) + "\n");
            return text.ToString();
        }

        private string FindRanking(int id)
        {
            foreach (KeyValuePair<int, string> ranking in this.Rankings)
            {
                if (ranking.Key == id)
                    return ranking.Value;
            }
            return null;
        }

        #endregion

        #region Values

        /// <summary>The item part of a value for a ranking system with no custom formula.</summary>
        public static string RankingKey(int rankingId)
        {
            return "ranking " + rankingId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The item part of a value for a posted custom factor/formula (name is null for a factor).</summary>
        public static string CustomKey(string kind, string type, string name, string scope, string formula)
        {
            return "custom " + kind + "|" + type + "|" + name + "|" + scope + "|" + formula;
        }

        /// <summary>The value view.jsp gives: a stable hash of the request's parts, 0.00 to 99.99.</summary>
        public static double ComputeValue(string item, DateTime date, string ticker, string universe, string filter, string preAnnouncements)
        {
            // The rank depends only on these request parts, so the same request always gives the
            // same value. The site instead ranks tickers from its own data.
            string key = item + "\n" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "\n" + ticker + "\n" + universe + "\n" + filter + "\n" + preAnnouncements;
            ulong hash = 14695981039346656037UL;
            foreach (byte b in Encoding.UTF8.GetBytes(key))
                hash = (hash ^ b) * 1099511628211UL;
            hash ^= hash >> 33;
            hash *= 0xff51afd7ed558ccdUL;
            hash ^= hash >> 33;
            return (hash % 10000UL) / 100.0;
        }

        #endregion

        #region Helpers

        private static string LoginPage(string message)
        {
            return Page("Log In",
                "<h1>Please log in</h1>\n" +
                (message == null ? string.Empty : "<p class=\"error\">" + message + "</p>\n") +
                "<form method=\"post\" action=\"/index.jsp\">\n" +
                "<input type=\"text\" name=\"txtUserName\"/> <input type=\"password\" name=\"txtPassword\"/>\n" +
                "<input type=\"submit\" name=\"Submit\" value=\"CLICK HERE TO LOG IN\"/>\n" +
                "</form>\n" +
                "<p><a href=\"/app/help\">Help</a></p>\n");
        }

        private static string Page(string title, string body)
        {
            return "<html>\n<head><title>Portfolio123 - " + title + "</title></head>\n<body>\n" + body + "</body>\n</html>\n";
        }

        /// <summary>Splits "a=b&amp;c=d" on '&amp;' then on the first '=', unescaping with '+' as space.</summary>
        private static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in text.Split('&'))
            {
                if (part.Length == 0)
                    continue;
                int equals = part.IndexOf('=');
                string name = Unescape(equals < 0 ? part : part.Substring(0, equals));
                if (!values.ContainsKey(name))
                    values[name] = equals < 0 ? string.Empty : Unescape(part.Substring(equals + 1));
            }
            return values;
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static string Get(Dictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : null;
        }

        private static IEnumerable<KeyValuePair<string, string>> ReadPairs(string directory, string fileName, char separator)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(directory, fileName)))
            {
                string text = line.Trim();
                int at = text.IndexOf(separator);
                if (text.Length == 0 || text.StartsWith("#") || at <= 0)
                    continue;
                yield return new KeyValuePair<string, string>(text.Substring(0, at).Trim(), text.Substring(at + 1).Trim());
            }
        }

        #endregion
    }
}
