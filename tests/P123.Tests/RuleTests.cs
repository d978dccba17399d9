using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QualaTra.DataManipulation;
using QualaTra.P123;
using QualaTra.Structs;
using Xunit;

namespace P123.Tests
{
    /// <summary>
    /// the rules and error paths that the jobs rest on
    /// </summary>
    public class RuleTests
    {
        /// <summary>the host starts before a test touches the plug-in, so that its item list is read from the tests' data folder</summary>
        public RuleTests()
        {
            // Touching Ui.Host runs Ui's static constructor once. It points QUALATRA_DATA at a
            // temporary folder, starts the site, sets the default proxy, and waits until the host
            // has loaded the plug-in.
            Assert.NotNull(Ui.Host);
        }

        [Fact]
        public void TickersData_KeepsOneValueADay_AnswersZeroForAnUnknownTicker_StoresByDay_OrNothingWhenCancelled()
        {
            // The window is opened with the login options, ticker adding among them, before
            // anything is stored.
            Ui.OpenLoggedIn();
            TickersData data = new TickersData();
            data["AAA", new DateTime(2024, 1, 7, 10, 0, 0)] = 1.5f;
            // This is the same day as the line above at a later hour. The read at 23:59 below gets
            // 2.5, so the later write replaced 1.5, and the ticker ends up with two days rather
            // than three entries.
            data["AAA", new DateTime(2024, 1, 7, 18, 0, 0)] = 2.5f;
            data["AAA", new DateTime(2024, 1, 14)] = 3f;

            Assert.Equal(2.5f, data["AAA", new DateTime(2024, 1, 7, 23, 59, 0)]);
            Assert.Equal(2, data["AAA"].Count);
            // An unknown ticker answers 0 and an empty series rather than throwing.
            Assert.Equal(0f, data["ZZZ", new DateTime(2024, 1, 7)]);
            Assert.Empty(data["ZZZ"]);

            // FieldName becomes the database name that Ui.Stored reads back below.
            data.FieldName = "CE_Rules";
            data.AddToDataTable();
            SortedDictionary<DateTime, object> stored = Ui.Stored("CE_Rules", "AAA");
            // Both stored keys are midnight dates, so the hour of the writes above is dropped.
            Assert.Equal(new[] { new DateTime(2024, 1, 7), new DateTime(2024, 1, 14) }, stored.Keys);
            // The values come back as object, so they are converted to double before being
            // compared.
            Assert.Equal(new[] { 2.5, 3.0 }, stored.Values.Select(Convert.ToDouble));
            Assert.True(TickerManagement.IsTickerExist("AAA"));

            // cancelled while storing: nothing is stored, and no ticker is told to have new data
            TickersData cancelled = new TickersData();
            cancelled["CCA", new DateTime(2024, 1, 7)] = 1f;
            cancelled["CCB", new DateTime(2024, 1, 7)] = 2f;
            cancelled.FieldName = "CE_Cancelled";
            // The handler cancels when progress reaches CCB. CCA, which comes before it, is still
            // not stored.
            cancelled.AddToDataTableProgress += (sender, e) => e.IsCancel = e.Symbol == "CCB";
            cancelled.AddToDataTable();
            Assert.Empty(Ui.Stored("CE_Cancelled", "CCA"));
            Assert.Contains("New data for CE_Cancelled CE_Cancelled: 0 ticker(s)", File.ReadAllText(Path.Combine(Ui.DataFolder, "QualaTra.log")));
        }

        [Fact]
        public void TickersData_WithAnEmptyFieldName_StoresNothing()
        {
            TickersData data = new TickersData();
            // The field name is whitespace only. The test expects no database header for it and no
            // ticker to be added.
            data.FieldName = " ";
            data["BBB", new DateTime(2024, 1, 7)] = 1f;

            data.AddToDataTable();

            Assert.Null(TableDatabase.GetDatabaseHeader(" "));
            Assert.False(TickerManagement.IsTickerExist("BBB"));
        }

        [Fact]
        public void WeekendDates_AreTheSundaysFromStartToEnd()
        {
            P123Download download = new P123Download(null, null);
            // GetWeekendDates is private, so it is reached through Ui.Call by reflection.
            Func<DateTime, DateTime, List<DateTime>> sundays = (start, end) => (List<DateTime>)Ui.Call(download, "GetWeekendDates", start, end);

            // 7 January 2024 is a Sunday. Both ends are included, giving 7, 14 and 21.
            Assert.Equal(new[] { new DateTime(2024, 1, 7), new DateTime(2024, 1, 14), new DateTime(2024, 1, 21) }, sundays(new DateTime(2024, 1, 7), new DateTime(2024, 1, 21)));
            // Monday the 8th to Saturday the 20th holds a single Sunday, the 14th.
            Assert.Equal(new[] { new DateTime(2024, 1, 14) }, sundays(new DateTime(2024, 1, 8), new DateTime(2024, 1, 20)));
            Assert.Empty(sundays(new DateTime(2024, 1, 8), new DateTime(2024, 1, 13)));
            // A start later than the end gives an empty list.
            Assert.Empty(sundays(new DateTime(2024, 1, 21), new DateTime(2024, 1, 7)));
        }

        [Fact]
        public void Download_Stop_AsksWhetherToKeepWhatCame()
        {
            Ui.OpenLoggedIn();
            Ui.Do(() => Ui.Control<NumericUpDown>("nMaxReq_Value").Value = 1);
            PlugIn.AddP123Item(new P123ItemRanking("Stopped ranking", 105));
            Ui.CheckOnly("Stopped ranking");
            Ui.Do(() =>
            {
                // The range from 1 January to 30 June 2023 spans 26 Sundays, 1 January to 25 June.
                // The check below allows only 2 to 25 kept values.
                Ui.Control<DateTimePicker>("mDTP_HistoricalDate").Value = new DateTime(2023, 1, 1, 12, 0, 0);
                Ui.Control<DateTimePicker>("itemDate_DTP").Value = new DateTime(2023, 6, 30, 12, 0, 0);
            });
            Ui.Click("startDownload_BT");
            // The test waits for the downloader's private currPos to reach 2, allowing up to 60
            // seconds.
            Ui.WaitFor(() => Ui.Field<int>(Ui.Control<P123Download>("_downloader"), "currPos") >= 2, "two pages", 60);

            // A second click on the same button during the download stops it. The confirmation box
            // is answered Yes so the data already fetched is kept.
            Ui.Click("startDownload_BT");
            Assert.Equal("Keep the data downloaded so far?", Ui.Answer(DialogResult.Yes));
            Ui.WaitFor(() => Ui.Control<Button>("startDownload_BT").Text == "Start download", "the download to stop");

            Assert.Equal("Download stopped.", Ui.Get(() => Ui.Control<TextBox>("networkStatus_TB").Text));
            // The values are read for the site's first ticker.
            int kept = Ui.Stored("CE_Stopped_ranking", Ui.Site.Tickers[0].Key).Count;
            Assert.InRange(kept, 2, 25);
            // Keeping the partial data still moves the item's LastUpdate past the start date.
            Assert.True(PlugIn.GetP123Item(new ListItemsItem("Stopped ranking")).LastUpdate > new DateTime(2023, 1, 1));
        }

        [Fact]
        public void Download_WithAWrongLogin_FindsNoBaseRankingAndSaysSo_WithTheSiteUnreachableSaysItCannotLogIn()
        {
            Ui.OpenLoggedIn();
            // Only the password is changed after a good login, so the site refuses the session.
            Ui.Do(() => Ui.Control<TextBox>("password_TB").Text = "wrong");
            PlugIn.AddP123Item(new P123ItemFactor("Refused factor", 1, 0, "Beta3Y"));
            Ui.CheckOnly("Refused factor");

            Ui.Click("startDownload_BT");

            // The message names the base ranking that could not be found, and no database was
            // created for the item.
            Assert.Equal("Cannot find a ranking \"Probalbility to be top rank (Days)\".", Ui.Answer());
            Assert.Null(TableDatabase.GetDatabaseHeader("CE_Refused_factor"));

            // the site unreachable: the download says so and ends
            Ui.WithNetworkDown(address => true, () =>
            {
                Ui.Click("startDownload_BT");
                Assert.Equal("Cannot log in to Portfolio123.", Ui.Answer());
                Ui.WaitFor(() => Ui.Control<Button>("startDownload_BT").Text == "Start download", "the download to end");
            });
            // No host task is left behind once both failures have ended.
            Assert.Empty(Ui.Host.Tasks);
        }

        [Fact]
        public void Download_TellsOfErrorsInSavingOnlyWhenThereWereSome()
        {
            P123Download download = new P123Download(null, null);
            List<string> shown = new List<string>();
            // Only the main text of each progress call is collected.
            download.SetProgress += (text, detail, maximum, value) => shown.Add(text);

            // With the second argument false nothing is shown. With true, one saving-error message
            // is shown.
            Ui.Call(download, "dataList_AddToDataTableProgress", null, new AddToDataTableProgressEventArgs(null, false));
            Assert.Empty(shown);
            Ui.Call(download, "dataList_AddToDataTableProgress", null, new AddToDataTableProgressEventArgs(null, true));
            Assert.Equal(new[] { "There are errors occurred during saving data." }, shown);
        }

        [Fact]
        public void GetRankings_TakesTheFirstIdOfARepeatedName_SkipsLinksThatAreNotRankings()
        {
            // The cases are a name repeated with ids 5 and 6, a logout link, an anchor without
            // href, a non-numeric id, and upper-case tags with an entity.
            string html = "<ul><li><a href=\"/app/ranking?rankid=5\">Value</a></li><li><a href=\"/app/ranking?rankid=6\">Value</a></li>" +
                "<li><a href=\"/app/logout\">Log Out</a></li><li><a>No link</a></li><li><a href=\"/app/ranking?rankid=x\">Bad id</a></li>" +
                "<li><A HREF=\"/app/ranking?rankid=7\">Growth &amp; Size</A></li></ul>";

            Dictionary<string, int> rankings = QualaTra.P123.P123.GetRankings(html);

            // The first id of a repeated name is kept, upper-case tags are matched, the entity is
            // decoded, and every other link is dropped.
            Assert.Equal(new Dictionary<string, int> { { "Value", 5 }, { "Growth & Size", 7 } }, rankings);
        }

        [Fact]
        public void FactorAndFormula_TellTheirScopeAndRankingTypeTexts()
        {
            string[] scopes = { "Sector", "Industry", "Countrywide" };
            string[] types = { "Normal", "Min - Max", "Positive - Negative" };
            // The same index feeds both scope and ranking type, so index 0 must give Sector and
            // Normal, and so on.
            for (int i = 0; i < 3; i++)
            {
                P123ItemFactor factor = new P123ItemFactor("f", i, i, "x");
                P123ItemFormula formula = new P123ItemFormula("f", i, i, "x");
                Assert.Equal(new[] { scopes[i], types[i] }, new[] { factor.GetScope(), factor.GetRankingType() });
                Assert.Equal(new[] { scopes[i], types[i] }, new[] { formula.GetScope(), formula.GetRankingType() });
            }
        }

        [Fact]
        public void ItemInfo_ShowsACustomUniverseAsItsNumber_AndSavesItNegative()
        {
            // In the form, the 0 and 2 show as ranking type 0 and rank-vs 2.
            P123ItemFactor item = new P123ItemFactor("Universe factor", 0, 2, "Beta3Y");
            // A negative universe is a custom one. The form shows its absolute value and selects
            // nothing in the combo box.
            item.UniverseValue = -55;
            item.FiltersAfterRankingValue = 105;
            PlugIn.AddP123Item(item);
            Ui.OpenWindow();
            P123ItemInfo info = Ui.Get(() =>
            {
                P123ItemInfo form = new P123ItemInfo(item.GetDatabaseName(), item.GetListItem(), item);
                form.Show();
                return form;
            });

            Ui.Do(() =>
            {
                Assert.Equal("55", Ui.Field<TextBox>(info, "textUniverse").Text);
                Assert.Equal(-1, Ui.Field<ComboBox>(info, "comboUniverse").SelectedIndex);
                Assert.Equal(105, ((P123Option)Ui.Field<ComboBox>(info, "comboFiltersAfterRanking").SelectedItem).Value);
                Assert.True(Ui.Field<RadioButton>(info, "radioRankingType0").Checked);
                Assert.True(Ui.Field<RadioButton>(info, "radioRankVs2").Checked);
                Assert.False(Ui.Field<RadioButton>(info, "radioRankingType2").Enabled);
                // A new universe number and ranking type 1 are entered, then saved.
                Ui.Field<TextBox>(info, "textUniverse").Text = "4321";
                Ui.Field<RadioButton>(info, "radioRankingType1").Checked = true;
                Ui.Field<Button>(info, "buttonSave").PerformClick();
            });

            // The saved universe is negated, so 4321 becomes -4321, while rank-vs and the filter
            // value are unchanged.
            Assert.Equal(new[] { -4321, 1, 2, 105 }, new[] { item.UniverseValue, item.RankingType, item.RankVs, item.FiltersAfterRankingValue });
        }

        [Fact]
        public void StringTable_EveryTokenThatTheCodeUsesDecodesToItsString()
        {
            string root = Path.GetDirectoryName(typeof(RuleTests).Assembly.Location);
            // The loop climbs one folder per step from the test assembly until a src folder
            // holding StringTable.txt is found.
            while (!File.Exists(Path.Combine(root, "src", "StringTable.txt")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            // Empty lines and lines starting with # are skipped. Each remaining line is a token
            // before its first tab and the string after it.
            Dictionary<int, string> table = File.ReadAllLines(Path.Combine(root, "src", "StringTable.txt"))
                .Where(line => line.Length > 0 && line[0] != '#')
                .ToDictionary(line => int.Parse(line.Substring(0, line.IndexOf('\t'))), line => line.Substring(line.IndexOf('\t') + 1));
            HashSet<int> used = new HashSet<int>(Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"StringTable\.GetString\((\d+)\)").Cast<Match>())
                .Select(match => int.Parse(match.Groups[1].Value)));

            // The two sorted key sets must be equal: every used token is in the table and no entry
            // goes unused.
            Assert.Equal(used.OrderBy(t => t), table.Keys.OrderBy(t => t));
            // Each entry, read through the plug-in's own StringTable, must match the text in the
            // file.
            foreach (KeyValuePair<int, string> entry in table)
                Assert.Equal(entry.Value, Ui.Text(entry.Key));
        }
    }
}
