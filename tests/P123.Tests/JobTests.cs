/*
 * Runs each job of the P123 plug-in through the host's menus and the P123 window, as a user would.
 * Controls are found by name, and they are set or read inside Ui.Do and Ui.Get, which run on the
 * window's thread. Work that finishes later is awaited with Ui.WaitFor: either a status text or a
 * button that is enabled again. The results are then checked in four places: the plug-in's static
 * PlugIn calls, the stored ticker tables, the host's charts and dialogs, and the simulated site
 * Ui.Site. The tests add items under names of their own, so their checks can pick out their own
 * rows among the other items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Portfolio123;
using QualaTra;
using QualaTra.DataManipulation;
using QualaTra.P123;
using QualaTra.Structs;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace P123.Tests
{
    /// <summary>
    /// one test a job of the plug-in, each run as its user runs it: through the host's menu and the P123 window
    /// </summary>
    public class JobTests
    {
        /// <summary>the host starts before a test touches the plug-in, so that its item list is read from the tests' data folder</summary>
        public JobTests()
        {
            // The assert makes a host that did not come up fail here, before any lookup of a menu
            // or control.
            Assert.NotNull(Ui.Host);
        }

        #region helpers
        private static DateTime LastSunday()
        {
            // DayOfWeek counts from Sunday as 0, so subtracting it lands on the latest Sunday. A
            // Wednesday (3) goes back three days, and a Sunday gives today itself.
            return DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
        }
        #endregion

        [Fact]
        public void Load_RegistersMenuEntryAndShortcutType()
        {
            // The menu texts are copied into plain lists inside Ui.Get, so the asserts below work
            // on strings, not on live menu items.
            List<string> plugins = Ui.Get(() => Ui.Field<ToolStripMenuItem>(Ui.Host, "pluginMenu").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList());
            List<string> shortcuts = Ui.Get(() => Ui.Field<ToolStripMenuItem>(Ui.Host, "shortCutMenu").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList());

            // The plug-in menu must hold P123 and nothing else, while the shortcut menu only has
            // to contain the new entry.
            Assert.Equal(new[] { "P123" }, plugins);
            Assert.Contains("New P123 shortcut", shortcuts);
        }

        [Fact]
        public void OpenWindow_DocksRightWithReadableTabs_AndLayoutRestoreOpensIt()
        {
            QualaTra.P123.P123 window = Ui.OpenWindow();

            Ui.Do(() =>
            {
                Assert.Same(Ui.Host.DockPanel, window.DockPanel);
                Assert.Equal(DockState.DockRight, window.DockState);
                Assert.Equal(new[] { "Download", "Custom", "Rank", "Options" }, Ui.Control<TabControl>("tabMain").TabPages.Cast<TabPage>().Select(p => p.Text));
                window.Close();
            });
            // The window was closed just above, so a P123 window can only come back from the
            // layout name passed here. It must also become the window that Ui.Window tracks.
            DockContent restored = Ui.Get(() => Ui.Host.RestoreForm("P123", "GallaRel.Test", "P123"));

            Assert.IsType<QualaTra.P123.P123>(restored);
            Assert.Same(restored, Ui.Window);
        }

        [Fact]
        public void Options_SavedByTheHostAndOnClose_RestoredNextStart()
        {
            Ui.OpenWindow();
            Ui.Do(() =>
            {
                Ui.Control<TextBox>("login_TB").Text = "someone";
                Ui.Control<TextBox>("password_TB").Text = "secret";
                Ui.Control<CheckBox>("cbAddTickers_CB").Checked = false;
                Ui.Control<NumericUpDown>("nMaxReq_Value").Value = 7;
                Ui.Control<NumericUpDown>("maxTicker_Value").Value = 9;
                ((AbPlugin)Ui.Window.Tag).CallSerializeYourData();
            });
            // The values are read back from the host's stored data, not from the window. So they
            // show what CallSerializeYourData actually wrote.
            P123Data saved = (P123Data)TickerManagement.DeserializeManager(Ui.Text(2013247919), Ui.Text(2013243616), false, true);

            Assert.Equal(new object[] { "someone", "secret", false, 7, 9 }, new object[] { saved.Login, saved.Password, saved.IsAddTickers, saved.WaitBetweenRequest, saved.WaitBetweenItems });

            // This change comes after the explicit save. Seeing it after Ui.OpenWindow shows that
            // the login was stored again without a second serialize call, while the other four
            // values keep what was saved above.
            Ui.Do(() => Ui.Control<TextBox>("login_TB").Text = "someone else");
            Ui.OpenWindow();
            Ui.Do(() =>
            {
                Assert.Equal("someone else", Ui.Control<TextBox>("login_TB").Text);
                Assert.Equal("secret", Ui.Control<TextBox>("password_TB").Text);
                Assert.False(Ui.Control<CheckBox>("cbAddTickers_CB").Checked);
                Assert.Equal(7, Ui.Control<NumericUpDown>("nMaxReq_Value").Value);
                Assert.Equal(9, Ui.Control<NumericUpDown>("maxTicker_Value").Value);
            });
        }

        [Fact]
        public void Rankings_ListedAfterLogin_WrongLoginOrNoSiteShowsTheFailure()
        {
            Ui.OpenLoggedIn();
            // A function is used rather than a list so that every check re-reads the tree as it
            // stands at that moment.
            Func<List<string>> nodes = () => Ui.Get(() => Ui.Control<TreeView>("tvRankings").Nodes.Cast<TreeNode>().Select(n => n.Text).ToList());

            Assert.Equal(Ui.Site.Rankings.Select(r => r.Value), nodes());
            Assert.True(Ui.Get(() => Ui.Control<TreeView>("tvRankings").CheckBoxes));

            // a password with reserved characters logs in, sent in no address, with the window's thread busy meanwhile
            Ui.SetSitePassword("p&ss word+1");
            try
            {
                List<string> addresses = Ui.Addresses(() =>
                {
                    Ui.Do(() =>
                    {
                        Ui.Control<TextBox>("password_TB").Text = "p&ss word+1";
                        Ui.Press("btnAskRanking_BT");
                        // The button's Enabled state serves as the end signal: it is disabled
                        // while the rankings load and enabled again once they are listed.
                        System.Threading.Thread.Sleep(1000);
                    });
                    Ui.WaitFor(() => Ui.Control<Button>("btnAskRanking_BT").Enabled, "the rankings to load");
                });
                Assert.Equal(Ui.Site.Rankings.Select(r => r.Value), nodes());
                // The check looks for the form field's name, not the password itself, so it also
                // catches a percent-encoded value such as p%26ss+word%2B1.
                Assert.DoesNotContain(addresses, a => a.Contains("txtPassword"));
            }
            finally
            {
                Ui.SetSitePassword(Ui.Password);
            }

            Ui.Do(() =>
            {
                Ui.Control<TextBox>("password_TB").Text = "wrong";
                Ui.Press("btnAskRanking_BT");
            });
            Ui.WaitFor(() => Ui.Control<Button>("btnAskRanking_BT").Enabled, "the rankings to load");

            // After a refused login, the failure text is shown as the tree's second node instead
            // of a ranking.
            Assert.Equal("Wrong login or password.", nodes()[1]);

            // the site unreachable: the login is not taken for done, and the rankings can be asked again
            Ui.WithNetworkDown(address => true, () =>
            {
                Ui.Do(() => Ui.Press("btnAskRanking_BT"));
                Ui.WaitFor(() => Ui.Control<Button>("btnAskRanking_BT").Enabled, "the rankings to load");
            });
            // Three nodes, with "Logging in..." second, mean that the tree keeps its logging-in
            // state rather than showing a failure or a list of rankings.
            Assert.Equal(3, nodes().Count);
            Assert.Equal("Logging in...", nodes()[1]);
        }

        [Fact]
        public void QuickAdd_AddsTheCheckedRanking_WarnsOnEmptyOrExistingName()
        {
            Ui.OpenLoggedIn();
            // A name that is only a space is treated as empty. Ui.Answer gives back the text of
            // the warning that the click raised.
            Ui.Do(() => Ui.Control<TextBox>("quickName_TB").Text = " ");
            Ui.Click("btnQuickAdd_BT");
            Assert.Equal("Please enter a name.", Ui.Answer());

            // Checking a ranking's node copies its text into the name box. The next line replaces
            // that text with a name of the test's own.
            Ui.Do(() => Ui.Control<TreeView>("tvRankings").Nodes[2].Checked = true);
            Assert.Equal(Ui.Site.Rankings[2].Value, Ui.Get(() => Ui.Control<TextBox>("quickName_TB").Text));
            Ui.Do(() => Ui.Control<TextBox>("quickName_TB").Text = "Quick ranking");
            Ui.Click("btnQuickAdd_BT");
            Ui.WaitFor(() => Ui.Control<Label>("quickStatus_LB").Text == "Item added.", "the status message");

            P123ItemRanking item = (P123ItemRanking)PlugIn.GetP123Item(new ListItemsItem("Quick ranking"));
            // The new item keeps the ranking's key from the site, not its shown name.
            Assert.Equal(Ui.Site.Rankings[2].Key, item.GetRankingId());

            // A second add under the same name must be refused, because "Quick ranking" now
            // exists.
            Ui.Click("btnQuickAdd_BT");
            Assert.Equal("An item with this name already exists.", Ui.Answer());
        }

        [Fact]
        public void CustomFormula_CatalogueFillsTheFields_SearchFindsTheNext_AddMakesItems()
        {
            QualaTra.P123.P123 window = Ui.OpenWindow();
            FundFactorsClass funds = Ui.Field<FundFactorsClass>(window, "_Funds");
            Ui.Do(() =>
            {
                // The catalogue lists 19 categories. Picking category 5 and entry 1 must fill the
                // name and description from the same entry in _Funds.
                Assert.Equal(19, Ui.Control<ListBox>("lbCatList").Items.Count);
                Ui.Control<ListBox>("lbCatList").SelectedIndex = 5;
                Ui.Control<ListBox>("lstResult").SelectedIndex = 1;
                Assert.Equal(funds.PList[5].List[1].name, Ui.Control<TextBox>("nameFactor_TB").Text);
                Assert.Equal(funds.PList[5].List[1].desc, Ui.Control<TextBox>("factors_TB").Text);
            });

            string text = "ttm";
            // These are the matches the search is expected to step through, in catalogue order:
            // name and description are joined and lower-cased, then searched for "ttm".
            List<FundFactor> matches = funds.PList.SelectMany(c => c.List).Where(f => (f.name + " " + f.desc).ToLowerInvariant().Contains(text)).ToList();
            Ui.Do(() =>
            {
                // The search text is typed in upper case, so a match proves the search ignores
                // case. Each press selects the next match.
                Ui.Control<TextBox>("searchFormulas_TB").Text = "TTM";
                Ui.Press("btnSearch_BT");
                Assert.Same(matches[0], Ui.Control<ListBox>("lstResult").SelectedItem);
                Ui.Press("btnSearch_BT");
                Assert.Same(matches[1], Ui.Control<ListBox>("lstResult").SelectedItem);
                Ui.Control<TextBox>("nameFactor_TB").Text = "Custom factor";
            });
            Ui.Click("btnAdd_BT");
            Ui.WaitFor(() => PlugIn.GetP123Item(new ListItemsItem("Custom factor")) != null, "the factor item");
            // A factor item built from the catalogue stores the factor's name as its formula.
            Assert.Equal(matches[1].name, ((P123ItemFactor)PlugIn.GetP123Item(new ListItemsItem("Custom factor"))).GetFormula());

            Ui.Do(() =>
            {
                Ui.Control<RadioButton>("rbFormula").Checked = true;
                Ui.Control<TextBox>("nameFactor_TB").Text = "Custom formula";
            });
            Ui.Click("btnAdd_BT");
            // In formula mode an empty formula box is refused before any item is made.
            Assert.Equal("Please enter a formula.", Ui.Answer());
            Ui.Do(() => Ui.Control<TextBox>("formula_TB").Text = "Close(0)/Close(5)");
            Ui.Click("btnAdd_BT");
            // "is" is false for null, so this waits until the item both exists and has the formula
            // type.
            Ui.WaitFor(() => PlugIn.GetP123Item(new ListItemsItem("Custom formula")) is P123ItemFormula, "the formula item");
        }

        [Fact]
        public void DownloadList_FiltersByType_SelectsAndDeselectsAll()
        {
            PlugIn.AddP123Item(new P123ItemFactor("List factor", 1, 0, "ROE%TTM"));
            PlugIn.AddP123Item(new P123ItemFormula("List formula", 0, 1, "Close(0)"));
            PlugIn.AddP123Item(new P123ItemRanking("List ranking", 102));
            Ui.OpenWindow();
            string[] ours = { "List factor", "List formula", "List ranking" };
            // Intersect keeps the order of Ui.Rows(), so this checks that all three rows are shown
            // and that they appear in the order factor, formula, ranking.
            Assert.Equal(ours, Ui.Rows().Intersect(ours));

            // Filter indexes 1 to 3 map to ours[type - 1]. For example, index 2 must leave only
            // "List formula", whose type cell (Cells[2]) reads the same text as the chosen filter.
            for (int type = 1; type <= 3; type++)
            {
                Ui.Do(() => Ui.Control<ComboBox>("statusFilter_CB").SelectedIndex = type);
                Assert.Equal(new[] { ours[type - 1] }, Ui.Rows().Intersect(ours));
                Assert.Equal(Ui.Get(() => (string)Ui.Control<ComboBox>("statusFilter_CB").SelectedItem), Ui.Get(() => Ui.Control<XPTable.Models.TableModel>("tableModel1").Rows.Cast<XPTable.Models.Row>().First(r => r.Cells[1].Text == ours[type - 1]).Cells[2].Text));
            }

            // Index 0 shows every type again, so the select-all checks below cover all rows.
            // Cells[0] is each row's check box.
            Ui.Do(() => Ui.Control<ComboBox>("statusFilter_CB").SelectedIndex = 0);
            Func<List<bool>> checks = () => Ui.Get(() => Ui.Control<XPTable.Models.TableModel>("tableModel1").Rows.Cast<XPTable.Models.Row>().Select(r => r.Cells[0].Checked).ToList());
            Ui.Do(() => Ui.Press("btnSelectAll_BT"));
            Assert.All(checks(), Assert.True);
            Ui.Do(() => Ui.Press("btnDeselectAll_BT"));
            Assert.All(checks(), Assert.False);
        }

        [Fact]
        public void Download_StoresTheValuesOfEverySundayForEveryTicker()
        {
            Ui.OpenLoggedIn();
            P123ItemFactor item = new P123ItemFactor("Download factor", 1, 0, "ROE%TTM");
            PlugIn.AddP123Item(item);
            Ui.CheckOnly("Download factor");
            Ui.Do(() =>
            {
                // From Monday 1 January to Saturday 20 January 2024, the Sundays are 7 and 14
                // January, so 14 January becomes the last update. The .Date comparison makes the
                // noon times irrelevant.
                Ui.Control<DateTimePicker>("mDTP_HistoricalDate").Value = new DateTime(2024, 1, 1, 12, 0, 0);
                Ui.Control<DateTimePicker>("itemDate_DTP").Value = new DateTime(2024, 1, 20, 12, 0, 0);
            });

            List<string> addresses = Ui.Addresses(() =>
            {
                Ui.Click("startDownload_BT");
                Ui.WaitFor(() => Ui.Control<TextBox>("networkStatus_TB").Text == "Downloading completed.", "the download to end");
            });

            Assert.Equal(new DateTime(2024, 1, 14), item.LastUpdate.Date);
            // The expected values are recomputed from the same key the server builds for this
            // factor, and then compared as float, because the stored values are boxed.
            string key = Portfolio123Server.CustomKey("factor", "Min - Max", null, "Sector", "ROE%TTM");
            foreach (KeyValuePair<string, string> ticker in Ui.Site.Tickers)
            {
                // The table name is "CE_" plus the item name with the space turned into an
                // underscore, so "Download factor" gives "CE_Download_factor".
                SortedDictionary<DateTime, object> stored = Ui.Stored("CE_Download_factor", ticker.Key);
                Assert.Equal(new[] { new DateTime(2024, 1, 7), new DateTime(2024, 1, 14) }, stored.Keys);
                foreach (DateTime date in stored.Keys)
                    Assert.Equal((float)Portfolio123Server.ComputeValue(key, date, ticker.Key, "0", "0", "0"), Convert.ToSingle(stored[date]));
                // Every downloaded ticker must also exist in the host's ticker list.
                Assert.True(TickerManagement.IsTickerExist(ticker.Key));
            }
            Assert.DoesNotContain(addresses, a => a.Contains("txtPassword"));

            // the network down for the last Sunday's table: the download ends with errors and keeps the Sunday that came
            P123ItemRanking broken = new P123ItemRanking("Download broken", 103);
            PlugIn.AddP123Item(broken);
            Ui.CheckOnly("Download broken");
            // The query is unescaped so that the date reads as month/day/year without leading
            // zeros. Only the request for 14 January fails.
            Ui.WithNetworkDown(address => Uri.UnescapeDataString(address.Query).Contains("R=1/14/2024"), () =>
            {
                Ui.Click("startDownload_BT");
                Ui.WaitFor(() => Ui.Control<TextBox>("networkStatus_TB").Text == "Downloading completed. With errors.", "the download to end");
            });
            // The failed Sunday is neither stored nor counted as updated, so both the data and
            // LastUpdate stop at 7 January.
            Assert.Equal(new[] { new DateTime(2024, 1, 7) }, Ui.Stored("CE_Download_broken", Ui.Site.Tickers[0].Key).Keys);
            Assert.Equal(new DateTime(2024, 1, 7), broken.LastUpdate.Date);

            // the network down for the first Sunday's table: the next table is told downloaded once
            List<string> downloaded = new List<string>();
            Ui.WithNetworkDown(address => Uri.UnescapeDataString(address.Query).Contains("R=1/7/2024"), () =>
            {
                Ui.Do(() =>
                {
                    Ui.Press("startDownload_BT");
                    // The handler is attached right after the press, in the same call on the
                    // window's thread. It records the detail of each "Downloaded item: " progress
                    // report.
                    Ui.Control<P123Download>("_downloader").SetProgress += (text, detail, maximum, value) => { if (text.StartsWith("Downloaded item: ")) downloaded.Add(detail); };
                });
                Ui.WaitFor(() => Ui.Control<TextBox>("networkStatus_TB").Text == "Downloading completed. With errors.", "the download to end");
            });
            // A one-element list also catches the 14 January table being reported twice.
            Assert.Equal(new[] { "Downloaded date: " + new DateTime(2024, 1, 14).ToShortDateString() }, downloaded);
        }

        [Fact]
        public void GetMissing_DownloadsOnlyTheSundaysAfterLastUpdate_SaysWhenAllAreUpToDate()
        {
            Ui.OpenLoggedIn();
            // An item already updated to the latest Sunday has nothing missing, so no download
            // starts.
            DateTime sunday = LastSunday();
            P123ItemRanking current = new P123ItemRanking("Missing current", 103);
            Ui.Call(current, "SetLastUpdateIfNewer", sunday);
            PlugIn.AddP123Item(current);
            Ui.CheckOnly("Missing current");
            Ui.Click("bGetMissingTickers");
            Assert.Equal("No download necessary. (All the data is up to date.)", Ui.Answer());

            P123ItemRanking behind = new P123ItemRanking("Missing behind", 103);
            // Twenty-one days back, that Sunday itself is already held, so only the three Sundays
            // after it (-14, -7 and 0) must be fetched.
            Ui.Call(behind, "SetLastUpdateIfNewer", sunday.AddDays(-21));
            PlugIn.AddP123Item(behind);
            // The item is added after the window is open, so its row has to appear before it can
            // be checked.
            Ui.WaitFor(() => Ui.Rows().Contains("Missing behind"), "the item in the list");
            Ui.Do(() => Ui.Control<XPTable.Models.TableModel>("tableModel1").Rows.Cast<XPTable.Models.Row>().First(r => r.Cells[1].Text == "Missing behind").Cells[0].Checked = true);
            Ui.Click("bGetMissingTickers");
            Ui.WaitFor(() => Ui.Control<TextBox>("networkStatus_TB").Text == "Downloading completed.", "the download to end");

            Assert.Equal(new[] { sunday.AddDays(-14), sunday.AddDays(-7), sunday }, Ui.Stored("CE_Missing_behind", Ui.Site.Tickers[0].Key).Keys);
            // The item that was up to date never got a table.
            Assert.Null(TableDatabase.GetDatabaseHeader("CE_Missing_current"));
        }

        [Fact]
        public void ItemInfo_ShowsAndSavesTheItem_DeleteRemovesItAndItsDatabase()
        {
            // The ranking type 2 and rank-versus 1 given here must show as radioRankingType2 and
            // radioRankVs1 in the info form.
            P123ItemFormula item = new P123ItemFormula("Info formula", 2, 1, "Close(0)");
            PlugIn.AddP123Item(item);
            QualaTra.P123.P123 window = Ui.OpenWindow();
            Func<P123ItemInfo> open = () =>
            {
                // The window's private handler is called with a right-button press on the item's
                // row, the same event the table raises. The sender is null.
                Ui.Do(() => Ui.Call(window, "SearchResult_CellMouseDown", null, new XPTable.Events.CellMouseEventArgs(
                    new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0), Ui.Rows().IndexOf("Info formula"))));
                return (P123ItemInfo)Ui.WaitForForm(f => f is P123ItemInfo, "the item info");
            };

            P123ItemInfo info = open();
            Ui.Do(() =>
            {
                Assert.Equal("Close(0)", Ui.Field<TextBox>(info, "textFormula").Text);
                Assert.True(Ui.Field<RadioButton>(info, "radioRankingType2").Checked);
                Assert.True(Ui.Field<RadioButton>(info, "radioRankVs1").Checked);
                Ui.Field<TextBox>(info, "textDescription").Text = "my formula";
                Ui.Field<ComboBox>(info, "comboUniverse").SelectedIndex = 3;
                Ui.Field<ComboBox>(info, "comboFiltersAfterRanking").SelectedIndex = 4;
                Ui.Field<ComboBox>(info, "comboPreAnnouncements").SelectedIndex = 1;
                Ui.Field<Button>(info, "buttonSave").PerformClick();
            });
            // The combo indexes 3, 4 and 1 come back as the item's stored values, not as the
            // indexes themselves.
            Assert.Equal(new object[] { "my formula", 2, 1, 23465, 10, 1 },
                new object[] { item.Description, item.RankingType, item.RankVs, item.UniverseValue, item.FiltersAfterRankingValue, item.PreAnnouncementsNA });

            // A stored value is written under the item's table name, so the delete has a database
            // to remove.
            TickersData data = new TickersData();
            data.FieldName = item.GetDatabaseName();
            data["AAA", new DateTime(2024, 1, 7)] = 1;
            data.AddToDataTable();
            info = open();
            // This is posted rather than run with Ui.Do, because the click opens a confirmation
            // that is answered from here with Yes.
            Ui.Post(() => Ui.Field<Button>(info, "buttonDelete").PerformClick());
            Assert.Equal("Delete the item 'Info formula' and its data?", Ui.Answer(DialogResult.Yes));
            Ui.WaitFor(() => !Ui.Rows().Contains("Info formula"), "the item to leave the list");

            Assert.Null(PlugIn.GetP123Item(item.GetListItem()));
            Assert.Null(TableDatabase.GetDatabaseHeader("CE_Info_formula"));
        }

        [Fact]
        public void ManageCategories_OpensTheHostDialog_ItsCategoriesFilterTheList()
        {
            PlugIn.AddP123Item(new P123ItemFactor("Category factor", 1, 0, "Beta3Y"));
            Ui.OpenWindow();
            Ui.Click("manageCategory_BT");
            Form manage = Ui.WaitForForm(f => f.Name == "ListItemsManage", "the manage dialog");
            Ui.Do(() =>
            {
                manage.Controls.Find("newCategory", true)[0].Text = "Value";
                ((Button)manage.Controls.Find("addCategory", true)[0]).PerformClick();
                ListBox items = (ListBox)manage.Controls.Find("items", true)[0];
                items.SelectedIndex = items.Items.Cast<ListItemsItemMeta>().ToList().FindIndex(m => m.Name == "Category factor");
                ((ComboBox)manage.Controls.Find("itemCategory", true)[0]).SelectedItem = "Value";
                ((Button)manage.Controls.Find("setCategory", true)[0]).PerformClick();
                manage.Close();
            });

            // The new category reaches the P123 window's filter only after the host dialog has set
            // it, so the test waits for it.
            Ui.WaitFor(() => Ui.Control<ComboBox>("dataFeed_CB").Items.Contains("Value"), "the category in the filter");
            Ui.Do(() => Ui.Control<ComboBox>("dataFeed_CB").SelectedItem = "Value");
            Assert.Equal(new[] { "Category factor" }, Ui.Rows());
            // The "None" filter leaves out the item that now has a category.
            Ui.Do(() => Ui.Control<ComboBox>("dataFeed_CB").SelectedItem = "None");
            Assert.DoesNotContain("Category factor", Ui.Rows());
        }

        [Fact]
        public void Tutorial_OpensTheHostTutorialForP123()
        {
            Ui.OpenWindow();
            Ui.Click("tutorial_BT");
            Form tutorial = Ui.WaitForForm(f => f.Name == "Tutorial", "the tutorial");
            Assert.Equal("P123 Tutorial", Ui.Get(() => tutorial.Text));
            Ui.Do(tutorial.Close);
        }

        [Fact]
        public void Shortcut_PicksAnItem_TellsItsInfo_AddsItInNewAndExistingChart()
        {
            PlugIn.AddP123Item(new P123ItemRanking("Shortcut ranking", 104));
            AbWidget widget = null;
            // This is posted because CreateShortCut first opens the item dialog. widget is only
            // set once that dialog closes, hence the wait below.
            Ui.Post(() => widget = Ui.Host.CreateShortCut("P123"));
            Form pick = Ui.WaitForForm(f => f.Name == "ListItemsLoad", "the item dialog");
            Ui.Do(() =>
            {
                ListBox items = (ListBox)pick.Controls.Find("items", true)[0];
                // Selecting a new ListItemsItem relies on the list box finding the existing entry
                // by Equals, which means equal names.
                items.SelectedItem = new ListItemsItem("Shortcut ranking");
                ((Button)pick.Controls.Find("ok", true)[0]).PerformClick();
            });
            Ui.WaitFor(() => widget != null, "the shortcut");

            Assert.Equal("P123 name: Shortcut ranking, last modified: Today", Ui.Get(() => Ui.Host.GetShortCutInformation(widget)));
            Ui.Do(() => Ui.Host.ClickShortCutMenu(widget, "Add in new chart"));
            Ui.Do(() => Ui.Host.ClickShortCutMenu(widget, "Add in existing chart"));
            // The shortcut went first into a new chart and then into the last chart, so that chart
            // must hold two panes, each naming the item.
            Chart chart = Ui.Host.Charts.Last();
            Assert.Equal("Shortcut ranking", chart.Name);
            Assert.Equal(2, chart.Panes.Count);
            Assert.All(chart.Panes, pane => Assert.Contains("<DATA>Shortcut ranking</DATA>", pane.BlockData));
        }

        [Fact]
        public void StaticApi_AddsFindsListsUpdatesAndRemovesItems()
        {
            P123ItemFactor item = new P123ItemFactor("Api factor", 0, 2, "Pr2SalesTTM");
            ListItemsItem listItem = item.GetListItem();

            Assert.True(PlugIn.AddP123Item(item));
            // A second item with the same name is refused, even though it has another type.
            Assert.False(PlugIn.AddP123Item(new P123ItemFormula("Api factor", 0, 0, "Close(0)")));
            Assert.True(PlugIn.IsP123NameExist(listItem));
            Assert.Same(item, PlugIn.GetP123Item(listItem));
            Assert.Contains("Api factor", PlugIn.GetP123Names());
            Assert.Contains(listItem, PlugIn.GetListItems());
            Assert.Equal("Factor", PlugIn.GetP123Items().Single(m => m.Name == "Api factor").GetItem<string>("Type"));
            Assert.NotNull(PlugIn.GetCategories());
            item.Description = "changed";
            PlugIn.SerializeP123Item(item);
            // The change is read back through GetP123Item after the serialize call.
            Assert.Equal("changed", PlugIn.GetP123Item(listItem).Description);

            // After removal, both the name lookup and the item lookup must find nothing.
            Assert.True(PlugIn.RemoveP123Item(listItem));
            Assert.False(PlugIn.IsP123NameExist(listItem));
            Assert.Null(PlugIn.GetP123Item(listItem));
        }
    }
}
