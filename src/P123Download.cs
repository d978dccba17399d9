/*
 * Downloads ranking values for a list of items over a range of weekly Sunday dates from a remote
 * site and saves them per item. DownloadDates or DownloadMissingDates builds an ordered list of
 * (item, date) pairs grouped by item, registers a host task and starts a background thread that
 * logs in through DownloadData and IsLoggedIn. DownloadNext then downloads one pair at a time.
 * Each page is fetched on a new thread by DownloadPage, which raises LoadPageComplete, and
 * OnPageComplete advances the cursor, saves through SaveData whenever the item changes or the list
 * ends, and calls DownloadNext again. The session cookies, the cursor, the stop flags and the
 * accumulated TickersData are shared by all of these threads.
 */
namespace QualaTra.P123
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using QualaTra.Structs;

    #endregion
    //==================================================//

    public class P123Download
    {
        /// <summary>
        /// Counts consecutive WebException failures in Query; each recursive retry raises it and
        /// every exit resets it to 0.
        /// </summary>
        private int intError;
        /// <summary>
        /// Counts consecutive WebException failures while fetching a page in DownloadPage, with the
        /// same reset-on-exit rule as intError.
        /// </summary>
        private int intPageError;
        /// <summary>
        /// Work queue of (item, date) pairs, built item by item, so all dates of one item are
        /// contiguous and in ascending order.
        /// </summary>
        private List<KeyValuePair<P123Item, DateTime>> downloadList;
        /// <summary>
        /// Index into downloadList of the pair being downloaded; int.MaxValue while the list is
        /// being prepared, 0 when the download thread starts.
        /// </summary>
        private int currPos;
        /// <summary>
        /// Ticker values collected for the current item; SaveData writes them out and, when asked,
        /// replaces them with an empty set.
        /// </summary>
        private TickersData dataList;
        /// <summary>
        /// Set by Stop; checked between pages, during parsing and in the long waits so the
        /// background threads end early.
        /// </summary>
        private bool bStopThread;

        /// <summary>
        /// Second stop flag, also settable through AboutToStop; DownloadPage stops parsing rows
        /// when it is set.
        /// </summary>
        private bool isAboutToStop;
        /// <summary>
        /// Item of the pair last started; OnPageComplete compares it by reference with the next
        /// pair's item to tell when an item's dates are finished.
        /// </summary>
        private P123Item previousKey;

        /// <summary>
        /// Shared by every request, so the session cookies from the login post are sent with all
        /// later queries and page downloads.
        /// </summary>
        private CookieContainer cookieContainer = new CookieContainer();

        private AbPluginHost pluginHost;
        private long currentTaskId;
        /// <summary>
        /// Set when any page ends in error; it only adds " With errors." to the final status text.
        /// </summary>
        private bool isError;
        /// <summary>
        /// Id of the ranking named "Probability to be Top Rank (5 Days)" found after login; 0 means
        /// it was not found.
        /// </summary>
        private int rankingId;
        private Form mainForm;

        //==================================================//
        public event SetProgress SetProgress;
        public event SetStarted SetStarted;
        public event SetEnded SetEnded;
        public event LoadPageProgress LoadPageProgress;
        public event LoadPageComplete LoadPageComplete;

        //==================================================//
        public bool IsStopped 
        {
            get { return bStopThread; }
        }

        //==================================================//
        public bool AboutToStop 
        {
            get { return isAboutToStop; }
            set { isAboutToStop = value; }
        }

        //==================================================//
        public void Stop()
        {
            // Removes the host task first, then raises the flags that the worker threads poll, and
            // reports SetEnded with true.
            pluginHost.RemoveTaskInfo(currentTaskId);

            bStopThread = true;
            isAboutToStop = true;
            if (SetEnded != null)
                SetEnded(bStopThread);
        }

        //==================================================//
        public P123Download(AbPluginHost host, Form form)
        {
            pluginHost = host;
            mainForm = form;
        }

        //==================================================//
        // Download all the dates between startDate and endDate
        public void DownloadDates(List<P123Item> rankingList, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Resets both stop flags so a new run is not cancelled by the previous Stop.
                bStopThread = false;
                isAboutToStop = false;
                // Progress calls pass -1 for both counts except where the total
                // (downloadList.Count) or the position (currPos) is being reported.
                if (SetProgress != null)
                    SetProgress("Preparing data...", string.Empty, -1, -1);

                currPos = int.MaxValue;
                downloadList = new List<KeyValuePair<P123Item, DateTime>>();
                if (rankingList.Count > 0)
                {
                    // Only Sundays in the range are requested; an empty result means there is
                    // nothing to fetch.
                    List<DateTime> dateList = GetWeekendDates(startDate, endDate);
                    if (dateList.Count > 0)
                    {
                        // Outer loop over items keeps each item's dates together, which
                        // OnPageComplete relies on to save one item at a time.
                        foreach (P123Item key in rankingList)
                        {
                            foreach (DateTime dt in dateList)
                            {
                                downloadList.Add(new KeyValuePair<P123Item, DateTime>(key, dt));
                            }
                        }
                        if (SetStarted != null)
                            SetStarted();
                        if (SetProgress != null)
                            SetProgress(string.Empty, string.Empty, downloadList.Count, 0);

                        currPos = 0;
                        previousKey = null;
                        // The whole download runs off the UI thread; IsBackground lets the process
                        // exit while it is still running.
                        Thread thread = new Thread(new ThreadStart(this.DownloadData));
                        thread.IsBackground = true;
                        // The task is registered with the host so it can show progress and cancel
                        // through StopTask; the returned id is used to remove it later.
                        currentTaskId = pluginHost.AddTaskInfo(new TaskDetails("PercentRank (P123) download", "Downloading ranking table...", null, mainForm, new ThreadStyle(thread), new StopTaskDeleg(this.StopTask), true, false, true));
                        thread.Start();
                    }
                    else
                        MessageBox.Show("No download necessary. (All the data is up to date.)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (System.Exception ex)
            {
                // Only exceptions raised while preparing the list reach here; errors on the
                // background threads are handled there.
                MessageBox.Show("Download failed due to the following reason:\r\n\r\n" + ex.ToString(), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //==================================================//
        private void StopTask(long id)
        {
            // The loop body runs exactly once; StopTask only forwards the host's cancel request to
            // Stop.
            while (true)
            {
                this.Stop();
                break;
            }
        }

        //==================================================//
        // Begins download
        private void DownloadData()
        {
            while(true)
            {
                isError = false;
                // DownloadNext is reached only after a successful login; on failure IsLoggedIn has
                // already called Stop.
                if (IsLoggedIn())
                    DownloadNext();
                
                break;
            }
        }

        //==================================================//
        private bool IsLoggedIn()
        {
            // Posts the login form with escaped credentials; Query returns an empty string after
            // any failure, which the next check treats as a failed login.
            string html = Query(
                "http://www.portfolio123.com/index.jsp",
                "Submit=CLICK+HERE+TO+LOG+IN&txtUserName=" + Uri.EscapeDataString(P123.Data.Login ?? string.Empty) + "&txtPassword=" + Uri.EscapeDataString(P123.Data.Password ?? string.Empty) + "&ref=",
                "post"
            );
            if (html == string.Empty)
            {
                Stop();
                MessageBox.Show(StringTable.GetString(2013248193));
                return false;
            }

            // Looks up the shared ranking id before the session check, so a missing ranking is
            // reported ahead of an active-login conflict.
            GetRankingId();
            if (rankingId == 0)
            {
                Stop();
                MessageBox.Show("Cannot find a ranking \"Probalbility to be top rank (Days)\".");
                return false;
            }

            // A successful response can still refuse the session when another full login is
            // active; this runs on the background thread, so the message box is shown from there.
            if (html.Contains ("There are full-membership users currently logged in"))
            {
                Stop();

                MessageBox.Show("An earlier login is still active; please log out using the 'Log Out' link on the left sidebar. A quick way to do this is to open and save the same ranking that you're trying to switch to.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        //==================================================//
        private void GetRankingId()
        {
            try
            {
                // Reset first so any failure below leaves 0, which IsLoggedIn reports as a missing
                // ranking.
                rankingId = 0;

                // find list id
                Query("http://www.portfolio123.com/app/system-activity", string.Empty, "post");
                // The system-activity request comes before the ranking list request; both share
                // the session cookies.
                string html = Query("http://www.portfolio123.com/app/centerview/DataRankList", string.Empty, "post");

                Dictionary<string, int> rankings = P123.GetRankings(html);
                if (rankings != null)
                {
                    foreach (string name in rankings.Keys)
                    {
                        // The match is case-insensitive; the first matching name wins and the loop
                        // stops.
                        if (string.Compare(name, "Probability to be Top Rank (5 Days)", true) == 0)
                        {
                            rankingId = rankings[name];
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                General.WriteLine(LogType.File, LogLevel.Detail, ex.ToString());
            }
        }

        //==================================================//
        // Download the dates missed between the given start date and today
        public void DownloadMissingDates(List<P123Item> rankingList, DateTime startDate)
        {
            try
            {
                bStopThread = false;
                isAboutToStop = false;
                if (SetProgress != null)
                    SetProgress("Preparing data...", string.Empty, -1, -1);

                currPos = int.MaxValue;
                downloadList = new List<KeyValuePair<P123Item, DateTime>>();
                int uptodateCount = 0;
                if (rankingList.Count > 0)
                {
                    foreach (P123Item key in rankingList)
                    {
                        // Items never updated (LastUpdate is DateTime.MinValue) start from the
                        // given startDate and keep every Sunday found.
                        DateTime stDate = key.LastUpdate;
                        bool dateDefined = true;
                        if (stDate == DateTime.MinValue)
                        {
                            stDate = startDate;
                            dateDefined = false;
                        }

                        List<DateTime> missDates = GetWeekendDates(stDate, DateTime.Now);
                        // An item counts as up to date only when exactly one Sunday is found and
                        // it is not after the item's last update.
                        if (missDates.Count == 1)
                        {
                            if (missDates[0].Date <= stDate.Date)
                                uptodateCount++;
                        }

                        // missDates2 is the same list object as missDates, so removals here also
                        // change missDates.
                        List<DateTime> missDates2 = missDates;
                        if (dateDefined)
                        {
                            // For items with a known last update, entries dated on or before that
                            // day are removed as the index loop meets them.
                            for (int i = 0; i < missDates.Count; ++i)
                            {
                                if (missDates[i].Date <= stDate.Date)
                                    missDates2.Remove(missDates[i]);
                            }
                        }
                        foreach (DateTime dt in missDates2)
                        {
                            downloadList.Add(new KeyValuePair<P123Item, DateTime>(key, dt));
                        }
                    }
                    // When every item is up to date, the message is shown and no thread is
                    // started.
                    if (uptodateCount == rankingList.Count)
                    {
                        MessageBox.Show("No download necessary. (All the data is up to date.)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    if (downloadList.Count > 0)
                    {
                        if (SetStarted != null)
                            SetStarted();
                        if (SetProgress != null)
                            SetProgress(string.Empty, string.Empty, downloadList.Count, 0);

                        currPos = 0;
                        previousKey = null;
                        Thread thread = new Thread(new ThreadStart(this.DownloadData));
                        thread.IsBackground = true;
                        currentTaskId = pluginHost.AddTaskInfo(new TaskDetails("PercentRank (P123) download", "Downloading ranking table...", null, mainForm, new ThreadStyle(thread), new StopTaskDeleg(this.StopTask), true, false, true));
                        thread.Start();
                    }
                    else
                        MessageBox.Show("No download necessary. (All the data is up to date.)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (System.Exception ex)
            {
                // Unlike DownloadDates, preparation errors here are only logged, not shown to the
                // user.
                General.WriteException(LogLevel.Detail, ex);

            }
        }

        //==================================================//
        // Get all the weekend dates between given dates
        private List<DateTime> GetWeekendDates(DateTime startDate, DateTime endDate)
        {
            List<DateTime> weekendDates = new List<DateTime>();
            // Walks back from endDate one day at a time until the first Sunday, then jumps a week
            // at a time. For example, if endDate is a Wednesday, it checks Tuesday and Monday,
            // adds Sunday, then adds the Sundays 7, 14 and so on days earlier while they are not
            // before startDate. The time of day of endDate is kept, so it affects the comparison
            // with startDate.
            for (DateTime dt = endDate; dt >= startDate; dt = (dt.DayOfWeek == DayOfWeek.Sunday) ? dt.AddDays(-7) : dt.AddDays(-1.0))
            {
                if (dt.DayOfWeek == DayOfWeek.Sunday)
                    weekendDates.Add(dt);
            }
            // Dates are collected newest first; reversing gives ascending order.
            weekendDates.Reverse();
            return weekendDates;
        }

        //==================================================//
        // Main method to process the download for all the given items.
        private void DownloadNext()
        {
            try
            {
                while (true)
                {
                    // Only one pass runs: it either finishes the run or starts one page and
                    // returns, and the next call comes from OnPageComplete.
                    if (bStopThread)
                        break;
                    if (downloadList.Count <= 0)
                        break;

                    // Position 0 is the start of a run, so the collected ticker data starts empty.
                    if (currPos == 0)
                        dataList = new TickersData();

                    // The cursor passing the end is how a run completes: it reports SetEnded with
                    // false, shows the final status and removes the host task.
                    if (currPos >= downloadList.Count)
                    {
                        if (SetEnded != null)
                            SetEnded(false);
                        string dmsg = string.Empty;
                        if (isError) dmsg = " With errors.";
                        if (SetProgress != null)
                            SetProgress("Downloading completed." + dmsg, "Thank you.", -1, -1);

                        pluginHost.RemoveTaskInfo(currentTaskId);
                        break;
                    }

                    previousKey = downloadList[currPos].Key;
                    // Starts the page thread and returns at once; the page's handlers are wired
                    // inside BeginDownload.
                    BeginDownload(downloadList[currPos].Value, downloadList[currPos].Key);
                    // Added after BeginDownload, so OnDownloadComplete, which BeginDownload adds
                    // first, runs before this handler when the event fires.
                    this.LoadPageComplete += new LoadPageComplete(OnPageComplete);
                    break;
                }
            }
            catch (System.Exception ex)
            {
                General.WriteException(LogLevel.Detail, ex);

            }
        }

        //==================================================//
        // To handle process after a full page is loaded
        private void OnPageComplete(DownloadedContentHeader header, bool bError)
        {
            try
            {
                // OnPageComplete runs on the page thread that raised LoadPageComplete, after
                // OnDownloadComplete; the cursor advances whether or not the page failed.
                this.currPos++;
                bool bNeedToSave = false;
                // A save is due when the next pair belongs to another item (reference comparison)
                // or the list is finished. For example, with pairs (A,d1),(A,d2),(B,d1), no save
                // follows the first page; after the second, currPos is 2 and B differs from A, so
                // A's data is saved; after the third, currPos equals 3, so B's data is saved.
                if (currPos < downloadList.Count)
                {
                    if ((object)previousKey != (object)downloadList[currPos].Key)
                        bNeedToSave = true;
                }
                if (currPos == downloadList.Count)
                    bNeedToSave = true;

                // Only successful pages move the item's last downloaded date forward, and only to
                // a later date.
                if (!bError && dataList.LastDownloadedDate < header.date)
                    dataList.LastDownloadedDate = header.date;

                if (bNeedToSave)
                {
                    // SaveData uses currPos - 1, which at this point is the item that just
                    // finished; true makes it start a fresh data set for the next item.
                    SaveData(true);

                    if (SetProgress != null)
                        SetProgress(string.Empty, "Waiting for " + P123.Data.WaitBetweenItems + " seconds...", -1, -1);
                    // The pause between items runs on this download thread before the next page is
                    // started.
                    Thread.Sleep(P123.Data.WaitBetweenItems * 1000);
                    if (SetProgress != null)
                        SetProgress(string.Empty, "Beging next download...", -1, -1);
                }
                // Each page adds its own OnPageComplete in DownloadNext, so it is removed here
                // before the next one is started.
                this.LoadPageComplete -= new LoadPageComplete(OnPageComplete);
                // The next page starts from here, on this thread, which then starts another page
                // thread and returns.
                DownloadNext();
                if (SetProgress != null)
                    SetProgress(string.Empty, string.Empty, -1, currPos);
            }
            catch (System.Exception ex)
            {
                General.WriteException(LogLevel.Detail, ex);

            }
        }

        //==================================================//
        // To save the ranking data to file
        public void SaveData_Stopped(object o)
        {
            SaveData(o);
            Stop();
        }

        //==================================================//
        // To save the ranking data to file
        public void SaveData(object o)
        {
            // o must be a boxed bool; the cast is outside the try, so any other value throws to
            // the caller. SaveData_Stopped saves first and then calls Stop.
            bool bStop = (bool)o;
            try
            {
                if (dataList != null)
                {
                    // Nothing is written before the first page has completed (currPos 0) or when
                    // no values were collected.
                    if (dataList.Count > 0 && currPos > 0)
                    {
                        // The item at currPos - 1 is the one whose pages were just collected; its
                        // database name becomes the field the values are stored under.
                        dataList.FieldName = downloadList[currPos - 1].Key.GetDatabaseName();
                        // The progress handler is attached only for the duration of
                        // AddToDataTable, so it can report symbols and cancel the load on stop.
                        dataList.AddToDataTableProgress += new AddToDataTableProgressEventHandler(dataList_AddToDataTableProgress);
                        dataList.AddToDataTable();
                        dataList.AddToDataTableProgress -= new AddToDataTableProgressEventHandler(dataList_AddToDataTableProgress);
                        // After a stop, the data collected so far is still written, but the item's
                        // last update date is not moved forward.
                        if (!bStopThread)
                            downloadList[currPos - 1].Key.SetLastUpdateIfNewer(dataList.LastDownloadedDate);
                        downloadList[currPos - 1].Key.SerializeItem();
                    }
                }

                // true discards the collected tickers so the next item starts empty; DownloadPage
                // passes false when it pauses mid-item, keeping what was collected.
                if (bStop)
                {
                    if (dataList != null) dataList.ClearTickers();
                    dataList = new TickersData();
                }
            }
            catch (Exception ex)
            {
                General.WriteLine(LogType.File, LogLevel.Detail, ex.ToString());
            }
        }

        //==================================================//
        // to display the loading records progress
        private void dataList_AddToDataTableProgress(object sender, AddToDataTableProgressEventArgs e)
        {
            // A null symbol carries only the overall result, so it is shown only when errors
            // occurred.
            if (e.Symbol == null)
            {
                if (e.IsErrors && this.SetProgress != null)
                    this.SetProgress("There are errors occurred during saving data.", "Completed", -1, -1);
            }
            else
            {
                // Setting IsCancel on any per-symbol callback after Stop asks AddToDataTable to
                // stop loading.
                if (bStopThread)
                {
                    e.IsCancel = true;
                    if (SetProgress != null)
                        SetProgress("Cancelling process...", "Completed", -1, -1);
                }
                else
                {
                    string msg = "Loading records to data table...";
                    if (e.IsErrors)
                        msg = "There are errors found in loading data.";
                    if (SetProgress != null)
                        SetProgress(msg + " Symbol: " + e.Symbol, string.Empty, -1, -1);

                }
            }
        }

        //==================================================//
        // Wire the page handlers and start the download of a single item and date
        private void BeginDownload(DateTime date, P123Item item)
        {
            // Both handlers are removed again by OnDownloadComplete, so each page subscribes them
            // once.
            this.LoadPageProgress += new LoadPageProgress(GetDataProgress);
            this.LoadPageComplete += new LoadPageComplete(OnDownloadComplete);
            StartDownloadThread(new KeyValuePair<P123Item, DateTime>(item, date));
        }

        //==================================================//
        // To handle the end of a single page download
        private void OnDownloadComplete(DownloadedContentHeader header, bool bError)
        {
            // Unsubscribes itself and the progress handler first, so they never stack up across
            // pages.
            this.LoadPageProgress -= new LoadPageProgress(GetDataProgress);
            this.LoadPageComplete -= new LoadPageComplete(OnDownloadComplete);
            // A failed page only sets isError and reports the date; OnPageComplete still advances
            // past it.
            if (bError)
            {
                isError = true;
                if (SetProgress != null)
                    SetProgress(StringTable.GetString(2013248338), "Date: " + header.date.ToShortDateString(), -1, -1);
                return;
            }

            if (SetProgress != null)
                SetProgress(StringTable.GetString(2013248165) + header.item.GetName(), StringTable.GetString(2013248131) + header.date.ToShortDateString(), -1, -1);
        }

        //==================================================//
        // to display the page loading progress
        private void GetDataProgress(DownloadedContentHeader header, int totalChars)
        {
            // totalChars is shown in thousands, rounded to two places; for example, 12345
            // characters gives 12.35.
            if (SetProgress != null)
                SetProgress(string.Empty, "Date: " + header.date.ToShortDateString() + StringTable.GetString(2013248225) + Math.Round(totalChars / 1000d, 2) + StringTable.GetString(2013248214), -1, -1);
        }

        //==================================================//
        private void StartDownloadThread(KeyValuePair<P123Item, DateTime> pair)
        {
            // Each page is fetched on its own background thread, so waits and retries do not block
            // the caller.
            Thread thread = new Thread(new ParameterizedThreadStart(DownloadThreadProc));
            thread.IsBackground = true;
            thread.Start(pair);
        }

        //==================================================//
        private void DownloadThreadProc(object state)
        {
            DownloadPage(state, false);
        }

        //==================================================//
        // Download the ranking table of a single item and date
        private void DownloadPage(object state, bool needLogin)
        {
            // needLogin is true only when retrying after a long wait in the branches below, where
            // the session may have expired.
            if (needLogin)
            {
                if (!IsLoggedIn())
                {
                    if (SetProgress != null)
                        SetProgress(StringTable.GetString(2013248193), string.Empty, -1, -1);
                    return;
                }
            }

            if (SetProgress != null)
                SetProgress(string.Empty, "Waiting for " + P123.Data.WaitBetweenRequest + " seconds...", -1, -1);
            // The pause between requests happens before any request for this page, including
            // retries.
            Thread.Sleep(P123.Data.WaitBetweenRequest * 1000);

            KeyValuePair<P123Item, DateTime> pair = (KeyValuePair<P123Item, DateTime>)state;
            P123Item item = pair.Key;
            DownloadedContent content = new DownloadedContent(null, pair.Value, pair.Key);

            if (SetProgress != null)
                SetProgress("Checking " + item.GetName() + "...", "Date: " + pair.Value.ToShortDateString(), -1, -1);

            WebResponse userResp = null;
            Stream userStream = null;
            StreamReader strReader = null;
            try
            {
                // Ranking items use their own ranking id; every other item uses the id found at
                // login.
                String strRankId = rankingId.ToString();

                if (item is P123ItemRanking)
                {
                    strRankId = ((P123ItemRanking)item).GetRankingId().ToString();
                }
                // This request selects the ranking on the site before the page is requested.
                Query("http://www.portfolio123.com/app/system-activity?xrankid=" + strRankId + "&skipVersionCheck=y", string.Empty, "post");

                // Factor and formula items also post their own definition; items of other types
                // post only the sort settings.
                if (item is P123ItemRanking == false)
                {
                    string parameters = "&sort=Perf+Column";
                    if (item is P123ItemFactor)
                    {
                        P123ItemFactor factor = (P123ItemFactor)item;
                        parameters = parameters + StringTable.GetString(2013248912) + factor.GetRankingType() + StringTable.GetString(2013249004) + factor.GetScope() + StringTable.GetString(2013248988);
                        parameters = parameters + StringTable.GetString(2013248983) + factor.GetFormula() + StringTable.GetString(2013248964);
                        parameters += StringTable.GetString(2013248820);
                    }
                    else if (item is P123ItemFormula)
                    {
                        P123ItemFormula formula = (P123ItemFormula)item;
                        parameters = parameters + StringTable.GetString(2013248795) + formula.GetRankingType() + StringTable.GetString(2013248886) + formula.GetName() + StringTable.GetString(2013248871) + formula.GetScope() + StringTable.GetString(2013248988);
                        parameters = parameters + StringTable.GetString(2013248836) + formula.GetFormula() + StringTable.GetString(2013248692);
                        parameters += StringTable.GetString(2013248679);
                    }
                    parameters += "&sortPri=High";
                    // Every % in the assembled parameters, including any from the formula text, is
                    // encoded as %25 before the post.
                    parameters = parameters.Replace("%", "%25");
                    Query("http://www.portfolio123.com/app/system-activity?xrankid=" + strRankId + "&xTitle=custom+title", StringTable.GetString(2013248713) + parameters, "post");
                }

                // The date is written as month, day and year with an encoded slash between them
                // and no zero padding; for example, March 7 gives "3%2F7%2F" followed by the year.
                String strDate = pair.Value.Month + "%2F" + pair.Value.Day + "%2F" + pair.Value.Year;

                String strURL =
                    "http://www.portfolio123.com/view.jsp?R=" + strDate +
                        "&UniverseOverride=" + item.UniverseValue +
                        "&PreAnnouncements=" + item.PreAnnouncementsNA +
                        "&xFilterOverride=" + item.FiltersAfterRankingValue +
                        "&xrankid=" + strRankId
                    ;

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(strURL);

                webRequest.Method = "get";
                webRequest.ContentType = "text/html; charset=ISO-8859-1";
                webRequest.UserAgent = ".NET Framework Test Client";
                webRequest.KeepAlive = true;
                webRequest.Timeout = 30000;
                // The shared container sends the login session cookies with the page request.
                webRequest.CookieContainer = cookieContainer;

                // get page content from server and send to receiver
                userResp = webRequest.GetResponse();
                userStream = userResp.GetResponseStream();
                strReader = new StreamReader(userStream);
                // iPos counts lines read. The first six lines (iPos 0 to 5) are never parsed as
                // rows, and the missing-ranking text is checked only on the first line.
                int iPos = 0;
                string strLine = string.Empty;
                int totalChars = 0;
                while (!strReader.EndOfStream)
                {
                    strLine = strReader.ReadLine();

                    // When the ranking is missing, the data collected so far is saved without
                    // clearing it, then the thread waits an hour and retries with a fresh login.
                    if (iPos == 0 && strLine.Contains("We're sorry, we can't find that ranking"))
                    {
                        if (SetProgress != null)
                            SetProgress("Ranking no longer exists.", string.Empty, -1, -1);

                        SaveData(false);
                        // Waits 60 one-minute steps with a countdown. At 60 minutes left, Hours is
                        // 1 and Minutes is 0, so the text reads "1 hours"; a minute later it reads
                        // "59 minutes".
                        int wasteM = 60;
                        TimeSpan left = new TimeSpan(0, wasteM, 0);
                        for (int i = 0; i < wasteM; ++i)
                        {
                            string lminute = string.Empty;
                            if (left.Hours > 0)
                                lminute = left.Hours + " hours";
                            if (left.Minutes > 0)
                            {
                                if (lminute == string.Empty)
                                    lminute = left.Minutes + " minutes";
                                else
                                    lminute = "and " + left.Minutes + " minutes";
                            }
                            if (SetProgress != null)
                                SetProgress("Ranking no longer exists.", "Waiting for " + lminute, -1, -1);
                            Thread.Sleep(60000);
                            left = left.Subtract(new TimeSpan(0, 1, 0));
                            if (bStopThread)
                                return;
                        }
                        // The retry runs on this same thread with a new login; it raises
                        // LoadPageComplete itself, so this call returns without raising it.
                        DownloadPage(state, true);
                        return;
                    }
                    // The busy-site notice is checked on every line and handled the same way as a
                    // missing ranking: save, wait an hour, log in again and retry.
                    if (strLine.Contains("Too many users are logged in at the moment. Please try back in a few minutes."))
                    {
                        if (SetProgress != null)
                            SetProgress("Too many users are logged in at the moment.", string.Empty, -1, -1);

                        SaveData(false);
                        int wasteM = 60;
                        TimeSpan left = new TimeSpan(0, wasteM, 0);
                        for (int i = 0; i < wasteM; ++i)
                        {
                            string lminute = string.Empty;
                            if (left.Hours > 0)
                                lminute = left.Hours + " hours";
                            if (left.Minutes > 0)
                            {
                                if (lminute == string.Empty)
                                    lminute = left.Minutes + " minutes";
                                else
                                    lminute = "and " + left.Minutes + " minutes";
                            }
                            if (SetProgress != null)
                                SetProgress("Too many users are logged in at the moment.", "Waiting for " + lminute, -1, -1);
                            Thread.Sleep(60000);
                            left = left.Subtract(new TimeSpan(0, 1, 0));
                            if (bStopThread)
                                return;
                        }
                        DownloadPage(state, true);
                        return;
                    }

                    // Rows are tab-separated; field 1 is the symbol and field 4 the price, parsed
                    // with the invariant culture.
                    if (iPos > 5)
                    {
                        string[] fields = strLine.Split('\t');
                        if (fields.Length > 2)
                        {
                            try
                            {
                                string symbol = fields[1].Trim();
                                // A price that cannot be parsed is logged and stored as 0, so the
                                // symbol still gets a value for that date.
                                float price = 0.0F; try { price = (float)Convert.ToDouble(fields[4].Trim(), CultureInfo.InvariantCulture); }
                                catch (Exception) { General.WriteLine(LogType.File, LogLevel.None, "convert exception:" + fields[4].Trim()); price = 0; }

                                // A stop during parsing returns without raising LoadPageComplete,
                                // so no further page is started.
                                if (bStopThread || isAboutToStop)
                                    return;
                                // Values are stored by symbol and page date in the shared data set
                                // for the current item.
                                dataList[symbol, content.header.date] = price;
                            }
                            catch (Exception ex)
                            {
                                General.WriteException(LogLevel.Detail, ex);
                            }
                        }
                    }
                    iPos++;
                    totalChars += strLine.Length;

                    // IEEERemainder is 0 only at multiples of 500, so progress is reported at 500,
                    // 1000 and so on lines.
                    if (LoadPageProgress != null && Math.IEEERemainder(iPos, 500) == 0)
                        LoadPageProgress(content.header, totalChars);
                }
                // Raised on this thread after the whole page has been read; handlers run in the
                // order they were added.
                if (this.LoadPageComplete != null)
                    LoadPageComplete(content.header, false);
            }
            catch (WebException)
            {
                // A network error retries the whole page, including the wait; the fifth
                // consecutive failure reports the page as failed.
                intPageError++;
                if(intPageError < 5)
                {
                    General.WriteLine(LogType.File, LogLevel.Detail, "Faile to connect. Trying: " + intPageError);
                    DownloadThreadProc(state);
                }
                else if (this.LoadPageComplete != null)
                    LoadPageComplete(content.header, true);
            }		
            catch (Exception ex)
            {
                General.WriteException(LogLevel.Detail, ex);
                if (this.LoadPageComplete != null)
                    LoadPageComplete(content.header, true);
            }
            finally
            {
                // Every exit resets the retry counter, and inner retries finish before outer ones,
                // so the counter only builds up during one chain of retries.
                intPageError = 0;
                if (userResp != null) userResp.Close();
                if (userStream != null) userStream.Close();
                if (strReader != null) strReader.Close();
            }
        }

        //==================================================//
        string Query(string url, string content, string method)
        {
            // Query returns the response body, or an empty string after any failure; callers check
            // for the empty string.
            Stream requestStream = null, responseStream = null;
            WebResponse userResp = null;
            StreamReader strReader = null;
            try
            {
                string requestUrl = url;
                // For GET the content becomes the query string; for POST it is sent as an ASCII
                // body, and only when it is not empty.
                if (method.ToLowerInvariant() == "get")
                    requestUrl += "?" + content;

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
                byte[] bs = Encoding.ASCII.GetBytes(content);

                webRequest.Method = method;
                webRequest.ContentType = "text/html; charset=ISO-8859-1";
                webRequest.UserAgent = ".NET Framework Test Client";
                webRequest.KeepAlive = true;
                webRequest.Timeout = 30000;
                webRequest.CookieContainer = cookieContainer;

                if (bs.Length > 0 && method.ToLowerInvariant() == "post")
                {
                    webRequest.ContentLength = bs.Length;
                    requestStream = webRequest.GetRequestStream();
                    requestStream.Write(bs, 0, bs.Length);
                    requestStream.Flush();
                }
                
                // get page content from server and send to receiver
                userResp = webRequest.GetResponse();
                responseStream = userResp.GetResponseStream();

                strReader = new StreamReader(responseStream);
                // The whole response is read into one string before the streams are closed in
                // finally.
                return strReader.ReadToEnd();
            }
            catch (WebException ex)
            {
                // A WebException retries by recursion. The counter reaches 5 on the fifth failed
                // attempt, so there are at most five attempts before the empty string is returned.
                intError++;
                if (intError < 5)
                {
                    General.WriteLine(LogType.File, LogLevel.Detail, "Failed to login. Trying: " + intError);
                    return Query(url, content, method);
                }
                else
                {
                    General.WriteLine(LogType.File, LogLevel.Detail, url + "\r\n" + method + "\r\n" + ex.ToString());
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                General.WriteLine(LogType.File, LogLevel.Detail, url + "\r\n" + method + "\r\n" + ex.ToString());
                return string.Empty;
            }
            finally
            {
                // Reset on every exit, whether success or failure, so the next call starts
                // counting from zero.
                intError = 0;
                if (requestStream != null) requestStream.Close();
                if (userResp != null) userResp.Close();
                if (responseStream != null) responseStream.Close();
                if (strReader != null) strReader.Close();
            }
        }

        //==================================================//
        // To unwire the events handlers
        internal void UnhookHandlers()
        {
            try
            {
                // Removing a handler that is not subscribed leaves an event unchanged, so this is
                // harmless when no download is in progress.
                this.LoadPageComplete -= new LoadPageComplete(this.OnPageComplete);
                this.LoadPageComplete -= new LoadPageComplete(this.OnDownloadComplete);
                this.LoadPageProgress -= new LoadPageProgress(this.GetDataProgress);
            }
            catch (Exception e)
            {
                General.WriteException(LogLevel.Detail, e);

            }
        }

        //==================================================//
    }
}
