/*
 * Provides a dockable panel for picking stored items, downloading their data, and adding new
 * factor, formula and ranking items. The constructor loads settings into the static _data and
 * fills the controls, and each settings control writes its changes back at once. On load, a
 * background thread logs in through LoadPage, which keeps cookies in one shared container, then
 * fills the factor lists from FundFactorsClass and the ranking tree from parsed HTML, posting
 * every UI change with BeginInvoke. Downloads are handed to a new P123Download, whose events are
 * marshalled back to the UI thread through small helper classes. Groups of radio buttons share the
 * _bRadioStop flag so that one handler can set its siblings without their handlers running in
 * turn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using QualaTra.Structs;
using mshtml;

namespace QualaTra.P123
{
    public class P123 : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        #region Private Variables
        /// <summary>
        /// Win32 SendMessage import, used in P123_Load to send a colour message straight to the
        /// progress bar's window handle.
        /// </summary>
        [DllImport("User32.Dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(int hWnd, int msg, int wParam, int lParam);
        /// <summary>
        /// Progress bar message that sets the bar colour; 1033 is WM_USER (0x400) plus 9.
        /// </summary>
        public const int PBM_SETBARCOLOR = 1033;
        /// <summary>
        /// Common-control message that sets a control's background colour (0x2001).
        /// </summary>
        public const int PBM_SETBKCOLOR = 8193;

        private IContainer components;

        private Button startDownload_BT;
        private ProgressBar adbar;
        private TextBox networkStatus_TB;
        private TreeView tvRankings;
        private Button btnSelectAll_BT;
        private Button btnDeselectAll_BT;
        private DateTimePicker mDTP_HistoricalDate;
        private TabControl tabMain;
        private TabPage tpDownload;
        private TabPage tabOptions;
        private GroupBox gpResourceData_GB;
        private GroupBox gpLogin;
        private Label login_LB;
        private TextBox login_TB;
        private TextBox password_TB;
        private Label password_LB;
        private DateTimePicker itemDate_DTP;
        private Label label1;
        private Label label2;
        private GroupBox gbStatus_GB;
        private TableLayoutPanel tlpMain;
        private TextBox updateItem_TB;
        private Button bGetMissingTickers;
        private TableLayoutPanel tbDownload;
        private Panel selectDeselect_Panel;
        private TabPage tpCustomFormula;
        private GroupBox gbCustomFormula_GB;
        private ListBox lstResult;
        private ListBox lbCatList;
        private Label searchAdvanced_LB;
        private Button btnSearch_BT;
        private TextBox searchFormulas_TB;
        private TextBox factors_TB;
        private Button btnAdd_BT;
        private RadioButton rbFormula;
        private RadioButton delayFactorCalc_RAD;
        private TextBox nameFactor_TB;
        private RadioButton rbFactor;
        private Label name_LB;
        private TextBox formula_TB;
        private Label formula_LB;
        private Label queryMethod_LB;
        private RadioButton rbQueryFactorName;
        private RadioButton rbQueryDescription;
        private RadioButton rbQueryName;
        private RadioButton includeEarningsSurprise_iES_RAD;
        private RadioButton includeEarningsSurprise_eS_RAD;
        private XPTable.Models.Table searchResult_DG;
        private TabPage tabFactorRanking;
        private XPTable.Models.ColumnModel columnModel1;
        private XPTable.Models.TableModel tableModel1;
        private TableLayoutPanel btnFactorRankingLayout;
        private Panel quickPanel;
        private Button btnQuickAdd_BT;
        private TextBox quickName_TB;
        private Label quickName_LB;
        private XPTable.Models.CheckBoxColumn checkBoxColumn1;
        private XPTable.Models.TextColumn textColumn1;
        private XPTable.Models.TextColumn textColumn2;
        private XPTable.Models.DateTimeColumn dateTimeColumn1;
        private GroupBox gbQueryMethod_GB;
        private GroupBox gpFactorRanking_GB;
        private Label lbLogMessage;
        private Label quickStatus_LB;
        private Panel datafeed_Panel;
        private Label label3;
        private ComboBox statusFilter_CB;
        private Button tutorial_BT;
        private TableLayoutPanel structureTable;
        private Panel queryPanel;
        private Panel typePanel;
        private Button btnAskRanking_BT;
        private ComboBox dataFeed_CB;
        private Label label4;
        private Button manageCategory_BT;
        private TableLayoutPanel tlpConnection;
        private GroupBox gbManage_GB;
        private GroupBox gbAdvancedSettings_GB;
        private Label waitItems_LB;
        private NumericUpDown nMaxReq_Value;
        private Label waitRequest_LB;
        private CheckBox cbAddTickers_CB;
        private NumericUpDown maxTicker_Value;

        /// <summary>
        /// One container shared by every LoadPage call, so the session cookies set at login are
        /// sent with the later page requests.
        /// </summary>
        private CookieContainer _cookies;
        /// <summary>
        /// Static, so all instances share one settings object; LoadData replaces it each time a
        /// panel is constructed, and the Data property exposes it.
        /// </summary>
        private static P123Data _data;
        /// <summary>
        /// Created on the background thread in LoadRankings and null until then;
        /// FillFactorCategories and FindNextFactor read its PList.
        /// </summary>
        private FundFactorsClass _Funds;

        /// <summary>
        /// Set to 0 on the login-failure and exception paths of LoadRankings.
        /// </summary>
        private int _Prc;

        private AbPluginHost _host;
        /// <summary>
        /// Replaced by a new P123Download on each start; StopDownload, OnClosing and
        /// ProgressReporter use whichever instance was created last.
        /// </summary>
        private P123Download _downloader;

        /// <summary>
        /// Category index of the last search hit; together with _iLstIndex it forms the cursor that
        /// FindNextFactor resumes from.
        /// </summary>
        private int _iCategory;

        /// <summary>
        /// Factor index of the last hit inside _iCategory; -1 means the category is searched from
        /// its first entry.
        /// </summary>
        private int _iLstIndex = -1;
        /// <summary>
        /// Label that the status timer clears; a later ShowStatusMessage call points it at the
        /// newer label.
        /// </summary>
        private Label _statusLabel;
        /// <summary>
        /// Re-entrancy guard for the radio handlers: while false, the CheckedChanged events raised
        /// by a handler's own assignments do nothing.
        /// </summary>
        private bool _bRadioStop = true;
        /// <summary>
        /// Guard for the ranking tree's BeforeCheck handler, so that unchecking every node inside
        /// it does not run the handler again for each node.
        /// </summary>
        private bool _bRadioCheck = true;
        #endregion

        /// <summary>
        /// Creates the controls, then loads the saved settings into them and puts the
        /// custom-formula tab into factor mode.
        /// </summary>
        public P123()
        {
            // Must run first, because LoadData writes straight into the text boxes, check box and
            // numeric controls.
            InitializeComponent();

            // Created before any request, so all later LoadPage calls on this instance share the
            // same cookies.
            _cookies = new CookieContainer();

            LoadData();

            // rbFactor starts unchecked, so this assignment raises RbFactor_CheckedChanged, which
            // clears the name and formula boxes and disables the formula box and the third
            // direction option.
            rbFactor.Checked = true;
            Name = StringTable.GetString(2013243639);
        }

        #region Control Method Events

        /// <summary>
        /// Standard designer disposal of the component container, then the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out all controls, suspending layout until every property is set. Several
        /// handlers are inline lambdas. The tree's BeforeCheck unchecks every top-level node, so at
        /// most one ranking ends up checked, and copies that ranking's name into quickName_TB. A
        /// single click on a factor in factor mode copies its name into the name and formula boxes
        /// and picks the delay option when its direction is 1, otherwise the eS option. A
        /// double-click in formula mode appends the factor name to the formula.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(P123));
            this.startDownload_BT = new Button();
            this.adbar = new ProgressBar();
            this.networkStatus_TB = new TextBox();
            this.tvRankings = new TreeView();
            this.btnSelectAll_BT = new Button();
            this.btnDeselectAll_BT = new Button();
            this.mDTP_HistoricalDate = new DateTimePicker();
            this.tabMain = new TabControl();
            this.tpDownload = new TabPage();
            this.tlpMain = new TableLayoutPanel();
            this.gbStatus_GB = new GroupBox();
            this.tutorial_BT = new Button();
            this.bGetMissingTickers = new Button();
            this.updateItem_TB = new TextBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.itemDate_DTP = new DateTimePicker();
            this.gpResourceData_GB = new GroupBox();
            this.tbDownload = new TableLayoutPanel();
            this.selectDeselect_Panel = new Panel();
            this.searchResult_DG = new XPTable.Models.Table();
            this.columnModel1 = new XPTable.Models.ColumnModel();
            this.checkBoxColumn1 = new XPTable.Models.CheckBoxColumn();
            this.textColumn1 = new XPTable.Models.TextColumn();
            this.textColumn2 = new XPTable.Models.TextColumn();
            this.dateTimeColumn1 = new XPTable.Models.DateTimeColumn();
            this.tableModel1 = new XPTable.Models.TableModel();
            this.datafeed_Panel = new Panel();
            this.dataFeed_CB = new ComboBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.statusFilter_CB = new ComboBox();
            this.tpCustomFormula = new TabPage();
            this.gbCustomFormula_GB = new GroupBox();
            this.structureTable = new TableLayoutPanel();
            this.queryPanel = new Panel();
            this.searchFormulas_TB = new TextBox();
            this.btnSearch_BT = new Button();
            this.searchAdvanced_LB = new Label();
            this.typePanel = new Panel();
            this.rbFactor = new RadioButton();
            this.name_LB = new Label();
            this.nameFactor_TB = new TextBox();
            this.rbFormula = new RadioButton();
            this.formula_LB = new Label();
            this.formula_TB = new TextBox();
            this.gpFactorRanking_GB = new GroupBox();
            this.delayFactorCalc_RAD = new RadioButton();
            this.includeEarningsSurprise_eS_RAD = new RadioButton();
            this.includeEarningsSurprise_iES_RAD = new RadioButton();
            this.btnAdd_BT = new Button();
            this.gbQueryMethod_GB = new GroupBox();
            this.queryMethod_LB = new Label();
            this.rbQueryName = new RadioButton();
            this.rbQueryDescription = new RadioButton();
            this.rbQueryFactorName = new RadioButton();
            this.factors_TB = new TextBox();
            this.lbCatList = new ListBox();
            this.lstResult = new ListBox();
            this.lbLogMessage = new Label();
            this.tabFactorRanking = new TabPage();
            this.btnFactorRankingLayout = new TableLayoutPanel();
            this.quickPanel = new Panel();
            this.quickStatus_LB = new Label();
            this.quickName_TB = new TextBox();
            this.quickName_LB = new Label();
            this.btnQuickAdd_BT = new Button();
            this.btnAskRanking_BT = new Button();
            this.tabOptions = new TabPage();
            this.tlpConnection = new TableLayoutPanel();
            this.gbManage_GB = new GroupBox();
            this.manageCategory_BT = new Button();
            this.gpLogin = new GroupBox();
            this.login_LB = new Label();
            this.login_TB = new TextBox();
            this.password_TB = new TextBox();
            this.password_LB = new Label();
            this.gbAdvancedSettings_GB = new GroupBox();
            this.maxTicker_Value = new NumericUpDown();
            this.waitItems_LB = new Label();
            this.nMaxReq_Value = new NumericUpDown();
            this.waitRequest_LB = new Label();
            this.cbAddTickers_CB = new CheckBox();
            this.tabMain.SuspendLayout();
            this.tpDownload.SuspendLayout();
            this.tlpMain.SuspendLayout();
            this.gbStatus_GB.SuspendLayout();
            this.gpResourceData_GB.SuspendLayout();
            this.tbDownload.SuspendLayout();
            this.selectDeselect_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchResult_DG)).BeginInit();
            this.datafeed_Panel.SuspendLayout();
            this.tpCustomFormula.SuspendLayout();
            this.gbCustomFormula_GB.SuspendLayout();
            this.structureTable.SuspendLayout();
            this.queryPanel.SuspendLayout();
            this.typePanel.SuspendLayout();
            this.gpFactorRanking_GB.SuspendLayout();
            this.gbQueryMethod_GB.SuspendLayout();
            this.tabFactorRanking.SuspendLayout();
            this.btnFactorRankingLayout.SuspendLayout();
            this.quickPanel.SuspendLayout();
            this.tabOptions.SuspendLayout();
            this.tlpConnection.SuspendLayout();
            this.gbManage_GB.SuspendLayout();
            this.gpLogin.SuspendLayout();
            this.gbAdvancedSettings_GB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxTicker_Value)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nMaxReq_Value)).BeginInit();
            this.SuspendLayout();
            // 
            // startDownload_BT
            // 
            this.startDownload_BT.Location = new System.Drawing.Point(165, 73);
            this.startDownload_BT.Name = StringTable.GetString(2013245908);
            this.startDownload_BT.Size = new System.Drawing.Size(95, 23);
            this.startDownload_BT.TabIndex = 1;
            this.startDownload_BT.Text = StringTable.GetString(2013245894);
            this.startDownload_BT.UseVisualStyleBackColor = true;
            this.startDownload_BT.Click += new System.EventHandler(StartDownload_Click);
            // 
            // adbar
            // 
            this.adbar.Location = new System.Drawing.Point(34, 159);
            this.adbar.Name = StringTable.GetString(2013245741);
            this.adbar.Size = new System.Drawing.Size(231, 23);
            this.adbar.Step = 1;
            this.adbar.TabIndex = 2;
            // 
            // networkStatus_TB
            // 
            this.networkStatus_TB.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.networkStatus_TB.Location = new System.Drawing.Point(3, 107);
            this.networkStatus_TB.Name = StringTable.GetString(2013245719);
            this.networkStatus_TB.ReadOnly = true;
            this.networkStatus_TB.Size = new System.Drawing.Size(262, 20);
            this.networkStatus_TB.TabIndex = 3;
            // 
            // tvRankings
            // 
            this.tvRankings.BackColor = System.Drawing.SystemColors.Window;
            this.tvRankings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvRankings.CheckBoxes = true;
            this.tvRankings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvRankings.ForeColor = System.Drawing.SystemColors.InactiveCaption;
            this.tvRankings.ItemHeight = 16;
            this.tvRankings.Location = new System.Drawing.Point(3, 3);
            this.tvRankings.Name = StringTable.GetString(2013245819);
            this.tvRankings.Size = new System.Drawing.Size(274, 538);
            this.tvRankings.TabIndex = 5;
            this.tvRankings.BeforeCheck += (e, o) =>
            {
                if (_bRadioCheck)
                {
                    _bRadioCheck = false;
                    foreach (TreeNode node in tvRankings.Nodes)
                    {
                        node.Checked = false;
                    }

                    P123ItemRanking meta = (P123ItemRanking)o.Node.Tag;
                    quickName_TB.Text = meta.GetName();
                    _bRadioCheck = true;
                }
            };
            // 
            // btnSelectAll_BT
            // 
            this.btnSelectAll_BT.Location = new System.Drawing.Point(12, 3);
            this.btnSelectAll_BT.Name = StringTable.GetString(2013245803);
            this.btnSelectAll_BT.Size = new System.Drawing.Size(116, 23);
            this.btnSelectAll_BT.TabIndex = 6;
            this.btnSelectAll_BT.Text = StringTable.GetString(2013245790);
            this.btnSelectAll_BT.UseVisualStyleBackColor = true;
            this.btnSelectAll_BT.Click += (e, o) =>
            {
                foreach (XPTable.Models.Row row in tableModel1.Rows)
                {
                    row.Cells[0].Checked = true;
                }
            };
            // 
            // btnDeselectAll_BT
            // 
            this.btnDeselectAll_BT.Location = new System.Drawing.Point(134, 3);
            this.btnDeselectAll_BT.Name = StringTable.GetString(2013245774);
            this.btnDeselectAll_BT.Size = new System.Drawing.Size(129, 23);
            this.btnDeselectAll_BT.TabIndex = 7;
            this.btnDeselectAll_BT.Text = StringTable.GetString(2013245623);
            this.btnDeselectAll_BT.UseVisualStyleBackColor = true;
            this.btnDeselectAll_BT.Click += BtnDeselectAll_Click;
            // 
            // mDTP_HistoricalDate
            // 
            this.mDTP_HistoricalDate.Location = new System.Drawing.Point(71, 21);
            this.mDTP_HistoricalDate.Name = StringTable.GetString(2013245593);
            this.mDTP_HistoricalDate.Size = new System.Drawing.Size(189, 20);
            this.mDTP_HistoricalDate.TabIndex = 9;
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tpDownload);
            this.tabMain.Controls.Add(this.tpCustomFormula);
            this.tabMain.Controls.Add(this.tabFactorRanking);
            this.tabMain.Controls.Add(this.tabOptions);
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.Margin = new Padding(0);
            this.tabMain.Name = StringTable.GetString(2013245575);
            this.tabMain.Padding = new System.Drawing.Point(0, 0);
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(288, 654);
            this.tabMain.TabIndex = 10;
            // 
            // tpDownload
            // 
            this.tpDownload.Controls.Add(this.tlpMain);
            this.tpDownload.Location = new System.Drawing.Point(4, 22);
            this.tpDownload.Name = StringTable.GetString(2013245673);
            this.tpDownload.Padding = new Padding(3);
            this.tpDownload.Size = new System.Drawing.Size(280, 628);
            this.tpDownload.TabIndex = 0;
            this.tpDownload.Text = StringTable.GetString(2013247919);
            this.tpDownload.UseVisualStyleBackColor = true;
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.gbStatus_GB, 0, 1);
            this.tlpMain.Controls.Add(this.gpResourceData_GB, 0, 0);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(3, 3);
            this.tlpMain.Name = StringTable.GetString(2013245670);
            this.tlpMain.RowCount = 2;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tlpMain.Size = new System.Drawing.Size(274, 622);
            this.tlpMain.TabIndex = 0;
            // 
            // gbStatus_GB
            // 
            this.gbStatus_GB.Controls.Add(this.tutorial_BT);
            this.gbStatus_GB.Controls.Add(this.bGetMissingTickers);
            this.gbStatus_GB.Controls.Add(this.updateItem_TB);
            this.gbStatus_GB.Controls.Add(this.label2);
            this.gbStatus_GB.Controls.Add(this.networkStatus_TB);
            this.gbStatus_GB.Controls.Add(this.adbar);
            this.gbStatus_GB.Controls.Add(this.label1);
            this.gbStatus_GB.Controls.Add(this.mDTP_HistoricalDate);
            this.gbStatus_GB.Controls.Add(this.startDownload_BT);
            this.gbStatus_GB.Controls.Add(this.itemDate_DTP);
            this.gbStatus_GB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbStatus_GB.Location = new System.Drawing.Point(3, 425);
            this.gbStatus_GB.Name = StringTable.GetString(2013245646);
            this.gbStatus_GB.Size = new System.Drawing.Size(268, 194);
            this.gbStatus_GB.TabIndex = 20;
            this.gbStatus_GB.TabStop = false;
            this.gbStatus_GB.Text = StringTable.GetString(2013245502);
            // 
            // tutorial_BT
            // 
            this.tutorial_BT.Image = Properties.Resources.GetTutorialBitmap();
            this.tutorial_BT.Location = new System.Drawing.Point(3, 159);
            this.tutorial_BT.Name = StringTable.GetString(2013245487);
            this.tutorial_BT.Size = new System.Drawing.Size(25, 23);
            this.tutorial_BT.TabIndex = 17;
            this.tutorial_BT.UseVisualStyleBackColor = true;
            this.tutorial_BT.Click += (e, o) =>
            {
                Tutorials.LoadTutorial(StringTable.GetString(2013244045), StringTable.GetString(2013243639), true);
            };
            // 
            // bGetMissingTickers
            // 
            this.bGetMissingTickers.Location = new System.Drawing.Point(9, 73);
            this.bGetMissingTickers.Name = StringTable.GetString(2013245458);
            this.bGetMissingTickers.Size = new System.Drawing.Size(150, 23);
            this.bGetMissingTickers.TabIndex = 16;
            this.bGetMissingTickers.Text = StringTable.GetString(2013245565);
            this.bGetMissingTickers.UseVisualStyleBackColor = true;
            this.bGetMissingTickers.Click += (e, o) => { DownloadMissingDates(); };
            // 
            // updateItem_TB
            // 
            this.updateItem_TB.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.updateItem_TB.Location = new System.Drawing.Point(3, 133);
            this.updateItem_TB.Name = StringTable.GetString(2013245528);
            this.updateItem_TB.ReadOnly = true;
            this.updateItem_TB.Size = new System.Drawing.Size(262, 20);
            this.updateItem_TB.TabIndex = 15;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 51);
            this.label2.Name = StringTable.GetString(2013245506);
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = StringTable.GetString(2013246385);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = StringTable.GetString(2013246368);
            this.label1.Size = new System.Drawing.Size(59, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = StringTable.GetString(2013246367);
            // 
            // itemDate_DTP
            // 
            this.itemDate_DTP.Location = new System.Drawing.Point(71, 47);
            this.itemDate_DTP.Name = StringTable.GetString(2013246336);
            this.itemDate_DTP.Size = new System.Drawing.Size(189, 20);
            this.itemDate_DTP.TabIndex = 11;
            // 
            // gpResourceData_GB
            // 
            this.gpResourceData_GB.Controls.Add(this.tbDownload);
            this.gpResourceData_GB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpResourceData_GB.Location = new System.Drawing.Point(0, 0);
            this.gpResourceData_GB.Margin = new Padding(0);
            this.gpResourceData_GB.Name = StringTable.GetString(2013246444);
            this.gpResourceData_GB.Padding = new Padding(0);
            this.gpResourceData_GB.Size = new System.Drawing.Size(274, 422);
            this.gpResourceData_GB.TabIndex = 19;
            this.gpResourceData_GB.TabStop = false;
            this.gpResourceData_GB.Text = StringTable.GetString(2013246428);
            // 
            // tbDownload
            // 
            this.tbDownload.ColumnCount = 1;
            this.tbDownload.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbDownload.Controls.Add(this.selectDeselect_Panel, 0, 2);
            this.tbDownload.Controls.Add(this.searchResult_DG, 0, 1);
            this.tbDownload.Controls.Add(this.datafeed_Panel, 0, 0);
            this.tbDownload.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbDownload.Location = new System.Drawing.Point(0, 13);
            this.tbDownload.Margin = new Padding(0);
            this.tbDownload.Name = StringTable.GetString(2013246408);
            this.tbDownload.RowCount = 3;
            this.tbDownload.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.tbDownload.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tbDownload.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tbDownload.Size = new System.Drawing.Size(274, 409);
            this.tbDownload.TabIndex = 9;
            // 
            // selectDeselect_Panel
            // 
            this.selectDeselect_Panel.Controls.Add(this.btnSelectAll_BT);
            this.selectDeselect_Panel.Controls.Add(this.btnDeselectAll_BT);
            this.selectDeselect_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selectDeselect_Panel.Location = new System.Drawing.Point(0, 381);
            this.selectDeselect_Panel.Margin = new Padding(0);
            this.selectDeselect_Panel.Name = StringTable.GetString(2013246256);
            this.selectDeselect_Panel.Size = new System.Drawing.Size(274, 28);
            this.selectDeselect_Panel.TabIndex = 0;
            // 
            // searchResult_DG
            // 
            this.searchResult_DG.AlternatingRowColor = System.Drawing.Color.WhiteSmoke;
            this.searchResult_DG.ColumnModel = this.columnModel1;
            this.searchResult_DG.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchResult_DG.FullRowSelect = true;
            this.searchResult_DG.Location = new System.Drawing.Point(3, 58);
            this.searchResult_DG.Name = StringTable.GetString(2013246255);
            this.searchResult_DG.SelectionBackColor = System.Drawing.Color.PowderBlue;
            this.searchResult_DG.SelectionForeColor = System.Drawing.Color.White;
            this.searchResult_DG.Size = new System.Drawing.Size(268, 320);
            this.searchResult_DG.TabIndex = 1;
            this.searchResult_DG.TableModel = this.tableModel1;
            this.searchResult_DG.Text = StringTable.GetString(2013246255);
            this.searchResult_DG.CellMouseDown += new XPTable.Events.CellMouseEventHandler(SearchResult_CellMouseDown);
            // 
            // columnModel1
            // 
            this.columnModel1.Columns.AddRange(new XPTable.Models.Column[] {
            this.checkBoxColumn1,
            this.textColumn1,
            this.textColumn2,
            this.dateTimeColumn1});
            // 
            // checkBoxColumn1
            // 
            this.checkBoxColumn1.Width = 25;
            // 
            // textColumn1
            // 
            this.textColumn1.Editable = false;
            this.textColumn1.Selectable = false;
            this.textColumn1.Text = StringTable.GetString(2013246234);
            this.textColumn1.Width = 85;
            // 
            // textColumn2
            // 
            this.textColumn2.Editable = false;
            this.textColumn2.Selectable = false;
            this.textColumn2.Text = StringTable.GetString(2013246231);
            this.textColumn2.Width = 60;
            // 
            // dateTimeColumn1
            // 
            this.dateTimeColumn1.CustomDateTimeFormat = StringTable.GetString(2013246208);
            this.dateTimeColumn1.DateTimeFormat = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimeColumn1.Editable = false;
            this.dateTimeColumn1.Selectable = false;
            this.dateTimeColumn1.ShowDropDownButton = false;
            this.dateTimeColumn1.Text = StringTable.GetString(2013246323);
            this.dateTimeColumn1.Width = 80;
            // 
            // datafeed_Panel
            // 
            this.datafeed_Panel.Controls.Add(this.dataFeed_CB);
            this.datafeed_Panel.Controls.Add(this.label4);
            this.datafeed_Panel.Controls.Add(this.label3);
            this.datafeed_Panel.Controls.Add(this.statusFilter_CB);
            this.datafeed_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.datafeed_Panel.Location = new System.Drawing.Point(3, 3);
            this.datafeed_Panel.Name = StringTable.GetString(2013246309);
            this.datafeed_Panel.Size = new System.Drawing.Size(268, 49);
            this.datafeed_Panel.TabIndex = 2;
            // 
            // dataFeed_CB
            // 
            this.dataFeed_CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataFeed_CB.FormattingEnabled = true;
            this.dataFeed_CB.Items.AddRange(new object[] {
            StringTable.GetString(2013246288),
            StringTable.GetString(2013246282),
            StringTable.GetString(2013246137),
            StringTable.GetString(2013246135)});
            this.dataFeed_CB.Location = new System.Drawing.Point(71, 24);
            this.dataFeed_CB.Name = StringTable.GetString(2013246106);
            this.dataFeed_CB.Size = new System.Drawing.Size(139, 21);
            this.dataFeed_CB.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 27);
            this.label4.Name = StringTable.GetString(2013246085);
            this.label4.Size = new System.Drawing.Size(55, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = StringTable.GetString(2013246195);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 4);
            this.label3.Name = StringTable.GetString(2013246178);
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = StringTable.GetString(2013246160);
            // 
            // statusFilter_CB
            // 
            this.statusFilter_CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.statusFilter_CB.FormattingEnabled = true;
            this.statusFilter_CB.Items.AddRange(new object[] {
            StringTable.GetString(2013246288),
            StringTable.GetString(2013246282),
            StringTable.GetString(2013246137),
            StringTable.GetString(2013246135)});
            this.statusFilter_CB.Location = new System.Drawing.Point(71, 1);
            this.statusFilter_CB.Name = StringTable.GetString(2013246159);
            this.statusFilter_CB.Size = new System.Drawing.Size(139, 21);
            this.statusFilter_CB.TabIndex = 0;
            this.statusFilter_CB.SelectedIndexChanged += new System.EventHandler(StatusFilter_SelectedIndexChanged);
            // 
            // tpCustomFormula
            // 
            this.tpCustomFormula.Controls.Add(this.gbCustomFormula_GB);
            this.tpCustomFormula.Location = new System.Drawing.Point(4, 22);
            this.tpCustomFormula.Name = StringTable.GetString(2013246000);
            this.tpCustomFormula.Size = new System.Drawing.Size(280, 628);
            this.tpCustomFormula.TabIndex = 2;
            this.tpCustomFormula.Text = StringTable.GetString(2013245985);
            this.tpCustomFormula.UseVisualStyleBackColor = true;
            // 
            // gbCustomFormula_GB
            // 
            this.gbCustomFormula_GB.Controls.Add(this.structureTable);
            this.gbCustomFormula_GB.Controls.Add(this.lbLogMessage);
            this.gbCustomFormula_GB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbCustomFormula_GB.Location = new System.Drawing.Point(0, 0);
            this.gbCustomFormula_GB.Name = StringTable.GetString(2013245979);
            this.gbCustomFormula_GB.Size = new System.Drawing.Size(280, 628);
            this.gbCustomFormula_GB.TabIndex = 0;
            this.gbCustomFormula_GB.TabStop = false;
            this.gbCustomFormula_GB.Text = StringTable.GetString(2013245963);
            // 
            // structureTable
            // 
            this.structureTable.ColumnCount = 1;
            this.structureTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.structureTable.Controls.Add(this.queryPanel, 0, 5);
            this.structureTable.Controls.Add(this.typePanel, 0, 0);
            this.structureTable.Controls.Add(this.gpFactorRanking_GB, 0, 1);
            this.structureTable.Controls.Add(this.btnAdd_BT, 0, 7);
            this.structureTable.Controls.Add(this.gbQueryMethod_GB, 0, 2);
            this.structureTable.Controls.Add(this.factors_TB, 0, 6);
            this.structureTable.Controls.Add(this.lbCatList, 0, 3);
            this.structureTable.Controls.Add(this.lstResult, 0, 4);
            this.structureTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.structureTable.Location = new System.Drawing.Point(3, 16);
            this.structureTable.Name = StringTable.GetString(2013246068);
            this.structureTable.RowCount = 8;
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 82F));
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 85F));
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 38.5141F));
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 37.25134F));
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 24.23456F));
            this.structureTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.structureTable.Size = new System.Drawing.Size(274, 609);
            this.structureTable.TabIndex = 25;
            // 
            // queryPanel
            // 
            this.queryPanel.Controls.Add(this.searchFormulas_TB);
            this.queryPanel.Controls.Add(this.btnSearch_BT);
            this.queryPanel.Controls.Add(this.searchAdvanced_LB);
            this.queryPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.queryPanel.Location = new System.Drawing.Point(3, 457);
            this.queryPanel.Name = StringTable.GetString(2013246044);
            this.queryPanel.Size = new System.Drawing.Size(268, 43);
            this.queryPanel.TabIndex = 27;
            // 
            // searchFormulas_TB
            // 
            this.searchFormulas_TB.Location = new System.Drawing.Point(7, 4);
            this.searchFormulas_TB.Name = StringTable.GetString(2013246027);
            this.searchFormulas_TB.Size = new System.Drawing.Size(159, 20);
            this.searchFormulas_TB.TabIndex = 4;
            // 
            // btnSearch_BT
            // 
            this.btnSearch_BT.Location = new System.Drawing.Point(172, 2);
            this.btnSearch_BT.Name = StringTable.GetString(2013246909);
            this.btnSearch_BT.Size = new System.Drawing.Size(75, 23);
            this.btnSearch_BT.TabIndex = 5;
            this.btnSearch_BT.Text = StringTable.GetString(2013246892);
            this.btnSearch_BT.UseVisualStyleBackColor = true;
            this.btnSearch_BT.Click += new System.EventHandler(BtnSearch_Click);
            // 
            // searchAdvanced_LB
            // 
            this.searchAdvanced_LB.AutoSize = true;
            this.searchAdvanced_LB.Location = new System.Drawing.Point(4, 27);
            this.searchAdvanced_LB.Name = StringTable.GetString(2013246873);
            this.searchAdvanced_LB.Size = new System.Drawing.Size(60, 13);
            this.searchAdvanced_LB.TabIndex = 6;
            this.searchAdvanced_LB.Text = StringTable.GetString(2013246868);
            // 
            // typePanel
            // 
            this.typePanel.Controls.Add(this.rbFactor);
            this.typePanel.Controls.Add(this.name_LB);
            this.typePanel.Controls.Add(this.nameFactor_TB);
            this.typePanel.Controls.Add(this.rbFormula);
            this.typePanel.Controls.Add(this.formula_LB);
            this.typePanel.Controls.Add(this.formula_TB);
            this.typePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.typePanel.Location = new System.Drawing.Point(3, 3);
            this.typePanel.Name = StringTable.GetString(2013246854);
            this.typePanel.Size = new System.Drawing.Size(268, 76);
            this.typePanel.TabIndex = 27;
            // 
            // rbFactor
            // 
            this.rbFactor.AutoSize = true;
            this.rbFactor.Location = new System.Drawing.Point(7, 3);
            this.rbFactor.Name = StringTable.GetString(2013246965);
            this.rbFactor.Size = new System.Drawing.Size(55, 17);
            this.rbFactor.TabIndex = 10;
            this.rbFactor.Text = StringTable.GetString(2013246282);
            this.rbFactor.UseVisualStyleBackColor = true;
            this.rbFactor.CheckedChanged += new System.EventHandler(RbFactor_CheckedChanged);
            // 
            // name_LB
            // 
            this.name_LB.AutoSize = true;
            this.name_LB.Location = new System.Drawing.Point(4, 29);
            this.name_LB.Name = StringTable.GetString(2013246950);
            this.name_LB.Size = new System.Drawing.Size(41, 13);
            this.name_LB.TabIndex = 8;
            this.name_LB.Text = StringTable.GetString(2013246933);
            // 
            // nameFactor_TB
            // 
            this.nameFactor_TB.Location = new System.Drawing.Point(60, 26);
            this.nameFactor_TB.Name = StringTable.GetString(2013246912);
            this.nameFactor_TB.Size = new System.Drawing.Size(187, 20);
            this.nameFactor_TB.TabIndex = 11;
            // 
            // rbFormula
            // 
            this.rbFormula.AutoSize = true;
            this.rbFormula.Location = new System.Drawing.Point(139, 3);
            this.rbFormula.Name = StringTable.GetString(2013246770);
            this.rbFormula.Size = new System.Drawing.Size(62, 17);
            this.rbFormula.TabIndex = 13;
            this.rbFormula.Text = StringTable.GetString(2013246137);
            this.rbFormula.UseVisualStyleBackColor = true;
            this.rbFormula.CheckedChanged += new System.EventHandler(RbFormula_CheckedChanged);
            // 
            // formula_LB
            // 
            this.formula_LB.AutoSize = true;
            this.formula_LB.Location = new System.Drawing.Point(4, 52);
            this.formula_LB.Name = StringTable.GetString(2013246759);
            this.formula_LB.Size = new System.Drawing.Size(50, 13);
            this.formula_LB.TabIndex = 20;
            this.formula_LB.Text = StringTable.GetString(2013246738);
            // 
            // formula_TB
            // 
            this.formula_TB.Location = new System.Drawing.Point(60, 49);
            this.formula_TB.Name = StringTable.GetString(2013246722);
            this.formula_TB.Size = new System.Drawing.Size(187, 20);
            this.formula_TB.TabIndex = 21;
            // 
            // gpFactorRanking_GB
            // 
            this.gpFactorRanking_GB.Controls.Add(this.delayFactorCalc_RAD);
            this.gpFactorRanking_GB.Controls.Add(this.includeEarningsSurprise_eS_RAD);
            this.gpFactorRanking_GB.Controls.Add(this.includeEarningsSurprise_iES_RAD);
            this.gpFactorRanking_GB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpFactorRanking_GB.Location = new System.Drawing.Point(3, 85);
            this.gpFactorRanking_GB.Name = StringTable.GetString(2013246825);
            this.gpFactorRanking_GB.Size = new System.Drawing.Size(268, 79);
            this.gpFactorRanking_GB.TabIndex = 22;
            this.gpFactorRanking_GB.TabStop = false;
            // 
            // delayFactorCalc_RAD
            // 
            this.delayFactorCalc_RAD.AutoSize = true;
            this.delayFactorCalc_RAD.Checked = true;
            this.delayFactorCalc_RAD.Location = new System.Drawing.Point(6, 10);
            this.delayFactorCalc_RAD.Name = StringTable.GetString(2013246809);
            this.delayFactorCalc_RAD.Size = new System.Drawing.Size(144, 17);
            this.delayFactorCalc_RAD.TabIndex = 12;
            this.delayFactorCalc_RAD.TabStop = true;
            this.delayFactorCalc_RAD.Text = StringTable.GetString(2013246785);
            this.delayFactorCalc_RAD.UseVisualStyleBackColor = true;
            this.delayFactorCalc_RAD.CheckedChanged += (e, o) =>
            {
                if (_bRadioStop)
                {
                    _bRadioStop = false;
                    delayFactorCalc_RAD.Checked = true;
                    includeEarningsSurprise_eS_RAD.Checked = false;
                    includeEarningsSurprise_iES_RAD.Checked = false;
                    _bRadioStop = true;
                }
            };
            // 
            // includeEarningsSurprise_eS_RAD
            // 
            this.includeEarningsSurprise_eS_RAD.AutoSize = true;
            this.includeEarningsSurprise_eS_RAD.Location = new System.Drawing.Point(6, 33);
            this.includeEarningsSurprise_eS_RAD.Name = StringTable.GetString(2013246625);
            this.includeEarningsSurprise_eS_RAD.Size = new System.Drawing.Size(142, 17);
            this.includeEarningsSurprise_eS_RAD.TabIndex = 14;
            this.includeEarningsSurprise_eS_RAD.Text = StringTable.GetString(2013246614);
            this.includeEarningsSurprise_eS_RAD.UseVisualStyleBackColor = true;
            this.includeEarningsSurprise_eS_RAD.CheckedChanged += new System.EventHandler(OptionsDelayButton_RAD_CheckedChanged);
            // 
            // includeEarningsSurprise_iES_RAD
            // 
            this.includeEarningsSurprise_iES_RAD.AutoSize = true;
            this.includeEarningsSurprise_iES_RAD.Enabled = false;
            this.includeEarningsSurprise_iES_RAD.Location = new System.Drawing.Point(6, 56);
            this.includeEarningsSurprise_iES_RAD.Name = StringTable.GetString(2013246711);
            this.includeEarningsSurprise_iES_RAD.Size = new System.Drawing.Size(98, 17);
            this.includeEarningsSurprise_iES_RAD.TabIndex = 15;
            this.includeEarningsSurprise_iES_RAD.Text = StringTable.GetString(2013246686);
            this.includeEarningsSurprise_iES_RAD.UseVisualStyleBackColor = true;
            this.includeEarningsSurprise_iES_RAD.CheckedChanged += (e, o) =>
            {
                if (_bRadioStop)
                {
                    _bRadioStop = false;
                    includeEarningsSurprise_iES_RAD.Checked = true;
                    delayFactorCalc_RAD.Checked = false;
                    includeEarningsSurprise_eS_RAD.Checked = false;
                    _bRadioStop = true;
                }
            };
            // 
            // btnAdd_BT
            // 
            this.btnAdd_BT.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnAdd_BT.Location = new System.Drawing.Point(152, 582);
            this.btnAdd_BT.Name = StringTable.GetString(2013246661);
            this.btnAdd_BT.Size = new System.Drawing.Size(119, 23);
            this.btnAdd_BT.TabIndex = 7;
            this.btnAdd_BT.Text = StringTable.GetString(2013246506);
            this.btnAdd_BT.UseVisualStyleBackColor = true;
            this.btnAdd_BT.Click += new System.EventHandler(BtnAdd_Click);
            // 
            // gbQueryMethod_GB
            // 
            this.gbQueryMethod_GB.Controls.Add(this.queryMethod_LB);
            this.gbQueryMethod_GB.Controls.Add(this.rbQueryName);
            this.gbQueryMethod_GB.Controls.Add(this.rbQueryDescription);
            this.gbQueryMethod_GB.Controls.Add(this.rbQueryFactorName);
            this.gbQueryMethod_GB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbQueryMethod_GB.Location = new System.Drawing.Point(3, 170);
            this.gbQueryMethod_GB.Name = StringTable.GetString(2013246492);
            this.gbQueryMethod_GB.Size = new System.Drawing.Size(268, 43);
            this.gbQueryMethod_GB.TabIndex = 23;
            this.gbQueryMethod_GB.TabStop = false;
            // 
            // queryMethod_LB
            // 
            this.queryMethod_LB.AutoSize = true;
            this.queryMethod_LB.Location = new System.Drawing.Point(6, 8);
            this.queryMethod_LB.Name = StringTable.GetString(2013246476);
            this.queryMethod_LB.Size = new System.Drawing.Size(89, 13);
            this.queryMethod_LB.TabIndex = 19;
            this.queryMethod_LB.Text = StringTable.GetString(2013246587);
            // 
            // rbQueryName
            // 
            this.rbQueryName.AutoSize = true;
            this.rbQueryName.Checked = true;
            this.rbQueryName.Location = new System.Drawing.Point(9, 24);
            this.rbQueryName.Name = StringTable.GetString(2013246560);
            this.rbQueryName.Size = new System.Drawing.Size(67, 17);
            this.rbQueryName.TabIndex = 16;
            this.rbQueryName.TabStop = true;
            this.rbQueryName.Text = StringTable.GetString(2013246538);
            this.rbQueryName.UseVisualStyleBackColor = true;
            this.rbQueryName.CheckedChanged += new System.EventHandler(RbQueryName_CheckedChanged);
            // 
            // rbQueryDescription
            // 
            this.rbQueryDescription.AutoSize = true;
            this.rbQueryDescription.Location = new System.Drawing.Point(91, 24);
            this.rbQueryDescription.Name = StringTable.GetString(2013247419);
            this.rbQueryDescription.Size = new System.Drawing.Size(62, 17);
            this.rbQueryDescription.TabIndex = 17;
            this.rbQueryDescription.Text = StringTable.GetString(2013247397);
            this.rbQueryDescription.UseVisualStyleBackColor = true;
            this.rbQueryDescription.CheckedChanged += (e, o) =>
            {
                if (_bRadioStop)
                {
                    _bRadioStop = false;
                    rbQueryDescription.Checked = true;
                    rbQueryName.Checked = false;
                    rbQueryFactorName.Checked = false;
                    _bRadioStop = true;
                }
            };
            // 
            // rbQueryFactorName
            // 
            this.rbQueryFactorName.AutoSize = true;
            this.rbQueryFactorName.Location = new System.Drawing.Point(174, 24);
            this.rbQueryFactorName.Name = StringTable.GetString(2013247378);
            this.rbQueryFactorName.Size = new System.Drawing.Size(56, 17);
            this.rbQueryFactorName.TabIndex = 18;
            this.rbQueryFactorName.Text = StringTable.GetString(2013247482);
            this.rbQueryFactorName.UseVisualStyleBackColor = true;
            this.rbQueryFactorName.CheckedChanged += (e, o) =>
            {
                if (_bRadioStop)
                {
                    _bRadioStop = false;
                    rbQueryFactorName.Checked = true;
                    rbQueryName.Checked = false;
                    rbQueryDescription.Checked = false;
                    _bRadioStop = true;
                }
            };
            // 
            // factors_TB
            // 
            this.factors_TB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.factors_TB.Location = new System.Drawing.Point(3, 506);
            this.factors_TB.Multiline = true;
            this.factors_TB.Name = StringTable.GetString(2013247465);
            this.factors_TB.Size = new System.Drawing.Size(268, 70);
            this.factors_TB.TabIndex = 3;
            // 
            // lbCatList
            // 
            this.lbCatList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbCatList.FormattingEnabled = true;
            this.lbCatList.Location = new System.Drawing.Point(3, 219);
            this.lbCatList.Name = StringTable.GetString(2013247451);
            this.lbCatList.Size = new System.Drawing.Size(268, 108);
            this.lbCatList.TabIndex = 0;
            this.lbCatList.SelectedIndexChanged += new System.EventHandler(CatList_SelectedIndexChanged);
            // 
            // lstResult
            // 
            this.lstResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstResult.FormattingEnabled = true;
            this.lstResult.Location = new System.Drawing.Point(3, 340);
            this.lstResult.Name = StringTable.GetString(2013247432);
            this.lstResult.Size = new System.Drawing.Size(268, 108);
            this.lstResult.TabIndex = 1;
            this.lstResult.DoubleClick += (e, o) =>
            {
                try
                {
                    if (lstResult.SelectedIndex >= 0)
                    {
                        FundFactor factor = (FundFactor)lstResult.Items[lstResult.SelectedIndex];
                        if (!rbFactor.Checked)
                        {
                            formula_TB.Text += factor.name;
                        }
                        factors_TB.Text = factor.desc;
                    }
                }
                catch (Exception ex)
                {
                    General.WriteException(LogLevel.Error, ex);
                }
            };
            this.lstResult.SelectedIndexChanged += (e, o) =>
            {
                try
                {
                    if (lstResult.SelectedIndex >= 0)
                    {
                        FundFactor factor = (FundFactor)lstResult.Items[lstResult.SelectedIndex];
                        if (rbFactor.Checked)
                        {
                            nameFactor_TB.Text = factor.name;
                            formula_TB.Text = factor.name;
                            if (factor.direction == 1)
                            {
                                delayFactorCalc_RAD.Checked = true;
                            }
                            else
                            {
                                includeEarningsSurprise_eS_RAD.Checked = true;
                            }
                        }
                        factors_TB.Text = factor.desc;
                    }
                }
                catch (Exception ex)
                {
                    General.WriteException(LogLevel.Error, ex);
                }
            };
            // 
            // lbLogMessage
            // 
            this.lbLogMessage.AutoSize = true;
            this.lbLogMessage.ForeColor = System.Drawing.Color.OliveDrab;
            this.lbLogMessage.Location = new System.Drawing.Point(16, 655);
            this.lbLogMessage.Name = StringTable.GetString(2013247289);
            this.lbLogMessage.Size = new System.Drawing.Size(0, 13);
            this.lbLogMessage.TabIndex = 24;
            // 
            // tabFactorRanking
            // 
            this.tabFactorRanking.Controls.Add(this.btnFactorRankingLayout);
            this.tabFactorRanking.Location = new System.Drawing.Point(4, 22);
            this.tabFactorRanking.Name = StringTable.GetString(2013247287);
            this.tabFactorRanking.Size = new System.Drawing.Size(280, 628);
            this.tabFactorRanking.TabIndex = 3;
            this.tabFactorRanking.Text = StringTable.GetString(2013247268);
            this.tabFactorRanking.UseVisualStyleBackColor = true;
            // 
            // btnFactorRankingLayout
            // 
            this.btnFactorRankingLayout.ColumnCount = 1;
            this.btnFactorRankingLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.btnFactorRankingLayout.Controls.Add(this.tvRankings, 0, 0);
            this.btnFactorRankingLayout.Controls.Add(this.quickPanel, 0, 1);
            this.btnFactorRankingLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnFactorRankingLayout.Location = new System.Drawing.Point(0, 0);
            this.btnFactorRankingLayout.Name = StringTable.GetString(2013247263);
            this.btnFactorRankingLayout.RowCount = 2;
            this.btnFactorRankingLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.btnFactorRankingLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 84F));
            this.btnFactorRankingLayout.Size = new System.Drawing.Size(280, 628);
            this.btnFactorRankingLayout.TabIndex = 9;
            // 
            // quickPanel
            // 
            this.quickPanel.Controls.Add(this.quickStatus_LB);
            this.quickPanel.Controls.Add(this.quickName_TB);
            this.quickPanel.Controls.Add(this.quickName_LB);
            this.quickPanel.Controls.Add(this.btnQuickAdd_BT);
            this.quickPanel.Controls.Add(this.btnAskRanking_BT);
            this.quickPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.quickPanel.Location = new System.Drawing.Point(3, 547);
            this.quickPanel.Name = StringTable.GetString(2013247239);
            this.quickPanel.Size = new System.Drawing.Size(274, 78);
            this.quickPanel.TabIndex = 6;
            // 
            // quickStatus_LB
            // 
            this.quickStatus_LB.AutoSize = true;
            this.quickStatus_LB.ForeColor = System.Drawing.Color.OliveDrab;
            this.quickStatus_LB.Location = new System.Drawing.Point(59, 57);
            this.quickStatus_LB.Name = StringTable.GetString(2013247346);
            this.quickStatus_LB.Size = new System.Drawing.Size(0, 13);
            this.quickStatus_LB.TabIndex = 25;
            // 
            // quickName_TB
            // 
            this.quickName_TB.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.quickName_TB.Location = new System.Drawing.Point(53, 32);
            this.quickName_TB.Name = StringTable.GetString(2013247328);
            this.quickName_TB.Size = new System.Drawing.Size(213, 20);
            this.quickName_TB.TabIndex = 13;
            // 
            // quickName_LB
            // 
            this.quickName_LB.AutoSize = true;
            this.quickName_LB.Location = new System.Drawing.Point(6, 35);
            this.quickName_LB.Name = StringTable.GetString(2013247307);
            this.quickName_LB.Size = new System.Drawing.Size(41, 13);
            this.quickName_LB.TabIndex = 12;
            this.quickName_LB.Text = StringTable.GetString(2013246933);
            // 
            // btnQuickAdd_BT
            // 
            this.btnQuickAdd_BT.Location = new System.Drawing.Point(5, 3);
            this.btnQuickAdd_BT.Name = StringTable.GetString(2013247302);
            this.btnQuickAdd_BT.Size = new System.Drawing.Size(104, 23);
            this.btnQuickAdd_BT.TabIndex = 9;
            this.btnQuickAdd_BT.Text = StringTable.GetString(2013246506);
            this.btnQuickAdd_BT.UseVisualStyleBackColor = true;
            this.btnQuickAdd_BT.Click += new System.EventHandler(BtnQuickRanking_Click);
            // 
            // btnAskRanking_BT
            // 
            this.btnAskRanking_BT.Location = new System.Drawing.Point(115, 3);
            this.btnAskRanking_BT.Name = StringTable.GetString(2013247156);
            this.btnAskRanking_BT.Size = new System.Drawing.Size(95, 23);
            this.btnAskRanking_BT.TabIndex = 8;
            this.btnAskRanking_BT.Text = StringTable.GetString(2013247142);
            this.btnAskRanking_BT.UseVisualStyleBackColor = true;
            this.btnAskRanking_BT.Click += new System.EventHandler(BtnRanking_Click);
            // 
            // tabOptions
            // 
            this.tabOptions.Controls.Add(this.tlpConnection);
            this.tabOptions.Location = new System.Drawing.Point(4, 22);
            this.tabOptions.Name = StringTable.GetString(2013247123);
            this.tabOptions.Padding = new Padding(3);
            this.tabOptions.Size = new System.Drawing.Size(280, 628);
            this.tabOptions.TabIndex = 1;
            this.tabOptions.Text = StringTable.GetString(2013247104);
            this.tabOptions.UseVisualStyleBackColor = true;
            // 
            // tlpConnection
            // 
            this.tlpConnection.ColumnCount = 1;
            this.tlpConnection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpConnection.Controls.Add(this.gbManage_GB, 0, 1);
            this.tlpConnection.Controls.Add(this.gpLogin, 0, 0);
            this.tlpConnection.Controls.Add(this.gbAdvancedSettings_GB, 0, 2);
            this.tlpConnection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpConnection.Location = new System.Drawing.Point(3, 3);
            this.tlpConnection.Name = StringTable.GetString(2013247217);
            this.tlpConnection.RowCount = 3;
            this.tlpConnection.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 91F));
            this.tlpConnection.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
            this.tlpConnection.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpConnection.Size = new System.Drawing.Size(274, 622);
            this.tlpConnection.TabIndex = 19;
            // 
            // gbManage_GB
            // 
            this.gbManage_GB.Controls.Add(this.manageCategory_BT);
            this.gbManage_GB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbManage_GB.Location = new System.Drawing.Point(3, 94);
            this.gbManage_GB.Name = StringTable.GetString(2013247193);
            this.gbManage_GB.Size = new System.Drawing.Size(268, 56);
            this.gbManage_GB.TabIndex = 0;
            this.gbManage_GB.TabStop = false;
            this.gbManage_GB.Text = StringTable.GetString(2013247177);
            // 
            // manageCategory_BT
            // 
            this.manageCategory_BT.Location = new System.Drawing.Point(11, 22);
            this.manageCategory_BT.Name = StringTable.GetString(2013247175);
            this.manageCategory_BT.Size = new System.Drawing.Size(129, 23);
            this.manageCategory_BT.TabIndex = 18;
            this.manageCategory_BT.Text = StringTable.GetString(2013247016);
            this.manageCategory_BT.UseVisualStyleBackColor = true;
            this.manageCategory_BT.Click += new System.EventHandler(ManageCategory_Click);
            // 
            // gpLogin
            // 
            this.gpLogin.Controls.Add(this.login_LB);
            this.gpLogin.Controls.Add(this.login_TB);
            this.gpLogin.Controls.Add(this.password_TB);
            this.gpLogin.Controls.Add(this.password_LB);
            this.gpLogin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpLogin.Location = new System.Drawing.Point(3, 3);
            this.gpLogin.Name = StringTable.GetString(2013247005);
            this.gpLogin.Size = new System.Drawing.Size(268, 85);
            this.gpLogin.TabIndex = 18;
            this.gpLogin.TabStop = false;
            this.gpLogin.Text = StringTable.GetString(2013246989);
            // 
            // login_LB
            // 
            this.login_LB.AutoSize = true;
            this.login_LB.Location = new System.Drawing.Point(28, 29);
            this.login_LB.Name = StringTable.GetString(2013247083);
            this.login_LB.Size = new System.Drawing.Size(39, 13);
            this.login_LB.TabIndex = 15;
            this.login_LB.Text = StringTable.GetString(2013247078);
            // 
            // login_TB
            // 
            this.login_TB.Location = new System.Drawing.Point(73, 26);
            this.login_TB.Name = StringTable.GetString(2013247060);
            this.login_TB.Size = new System.Drawing.Size(130, 20);
            this.login_TB.TabIndex = 12;
            this.login_TB.TextChanged += new System.EventHandler(Login_TextChanged);
            // 
            // password_TB
            // 
            this.password_TB.Location = new System.Drawing.Point(73, 49);
            this.password_TB.Name = StringTable.GetString(2013243833);
            this.password_TB.Size = new System.Drawing.Size(130, 20);
            this.password_TB.TabIndex = 17;
            this.password_TB.UseSystemPasswordChar = true;
            this.password_TB.TextChanged += new System.EventHandler(Password_TextChanged);
            // 
            // password_LB
            // 
            this.password_LB.AutoSize = true;
            this.password_LB.Location = new System.Drawing.Point(8, 52);
            this.password_LB.Name = StringTable.GetString(2013243819);
            this.password_LB.Size = new System.Drawing.Size(59, 13);
            this.password_LB.TabIndex = 16;
            this.password_LB.Text = StringTable.GetString(2013243814);
            // 
            // gbAdvancedSettings_GB
            // 
            this.gbAdvancedSettings_GB.Controls.Add(this.maxTicker_Value);
            this.gbAdvancedSettings_GB.Controls.Add(this.waitItems_LB);
            this.gbAdvancedSettings_GB.Controls.Add(this.nMaxReq_Value);
            this.gbAdvancedSettings_GB.Controls.Add(this.waitRequest_LB);
            this.gbAdvancedSettings_GB.Controls.Add(this.cbAddTickers_CB);
            this.gbAdvancedSettings_GB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbAdvancedSettings_GB.Location = new System.Drawing.Point(3, 156);
            this.gbAdvancedSettings_GB.Name = StringTable.GetString(2013243785);
            this.gbAdvancedSettings_GB.Size = new System.Drawing.Size(268, 463);
            this.gbAdvancedSettings_GB.TabIndex = 1;
            this.gbAdvancedSettings_GB.TabStop = false;
            this.gbAdvancedSettings_GB.Text = StringTable.GetString(2013247104);
            // 
            // maxTicker_Value
            // 
            this.maxTicker_Value.Location = new System.Drawing.Point(11, 128);
            this.maxTicker_Value.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.maxTicker_Value.Name = StringTable.GetString(2013243897);
            this.maxTicker_Value.Size = new System.Drawing.Size(95, 20);
            this.maxTicker_Value.TabIndex = 4;
            this.maxTicker_Value.ValueChanged += new System.EventHandler(MaxTicker_ValueChanged);
            // 
            // waitItems_LB
            // 
            this.waitItems_LB.AutoSize = true;
            this.waitItems_LB.Location = new System.Drawing.Point(8, 112);
            this.waitItems_LB.Name = StringTable.GetString(2013243879);
            this.waitItems_LB.Size = new System.Drawing.Size(220, 13);
            this.waitItems_LB.TabIndex = 3;
            this.waitItems_LB.Text = StringTable.GetString(2013243861);
            // 
            // nMaxReq_Value
            // 
            this.nMaxReq_Value.Location = new System.Drawing.Point(11, 78);
            this.nMaxReq_Value.Maximum = new decimal(new int[] {
            6000,
            0,
            0,
            0});
            this.nMaxReq_Value.Name = StringTable.GetString(2013243684);
            this.nMaxReq_Value.Size = new System.Drawing.Size(95, 20);
            this.nMaxReq_Value.TabIndex = 2;
            this.nMaxReq_Value.ValueChanged += (e, o) =>
            {
                Data.WaitBetweenRequest = (int)nMaxReq_Value.Value;
            };
            // 
            // waitRequest_LB
            // 
            this.waitRequest_LB.AutoSize = true;
            this.waitRequest_LB.Location = new System.Drawing.Point(8, 62);
            this.waitRequest_LB.Name = StringTable.GetString(2013243655);
            this.waitRequest_LB.Size = new System.Drawing.Size(187, 13);
            this.waitRequest_LB.TabIndex = 1;
            this.waitRequest_LB.Text = StringTable.GetString(2013243765);
            // 
            // cbAddTickers_CB
            // 
            this.cbAddTickers_CB.AutoSize = true;
            this.cbAddTickers_CB.Location = new System.Drawing.Point(11, 32);
            this.cbAddTickers_CB.Name = StringTable.GetString(2013243726);
            this.cbAddTickers_CB.Size = new System.Drawing.Size(126, 17);
            this.cbAddTickers_CB.TabIndex = 0;
            this.cbAddTickers_CB.Text = StringTable.GetString(2013243561);
            this.cbAddTickers_CB.UseVisualStyleBackColor = true;
            this.cbAddTickers_CB.CheckedChanged += new System.EventHandler(AddTickers_CheckedChanged);
            // 
            // P123
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(288, 654);
            this.Controls.Add(this.tabMain);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight;
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.GetString(2013243539))));
            this.Name = StringTable.GetString(2013247919);
            this.TabText = StringTable.GetString(2013243522);
            this.Text = StringTable.GetString(2013243522);
            this.Load += new System.EventHandler(P123_Load);
            this.tabMain.ResumeLayout(false);
            this.tpDownload.ResumeLayout(false);
            this.tlpMain.ResumeLayout(false);
            this.gbStatus_GB.ResumeLayout(false);
            this.gbStatus_GB.PerformLayout();
            this.gpResourceData_GB.ResumeLayout(false);
            this.tbDownload.ResumeLayout(false);
            this.selectDeselect_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.searchResult_DG)).EndInit();
            this.datafeed_Panel.ResumeLayout(false);
            this.datafeed_Panel.PerformLayout();
            this.tpCustomFormula.ResumeLayout(false);
            this.gbCustomFormula_GB.ResumeLayout(false);
            this.gbCustomFormula_GB.PerformLayout();
            this.structureTable.ResumeLayout(false);
            this.structureTable.PerformLayout();
            this.queryPanel.ResumeLayout(false);
            this.queryPanel.PerformLayout();
            this.typePanel.ResumeLayout(false);
            this.typePanel.PerformLayout();
            this.gpFactorRanking_GB.ResumeLayout(false);
            this.gpFactorRanking_GB.PerformLayout();
            this.gbQueryMethod_GB.ResumeLayout(false);
            this.gbQueryMethod_GB.PerformLayout();
            this.tabFactorRanking.ResumeLayout(false);
            this.btnFactorRankingLayout.ResumeLayout(false);
            this.quickPanel.ResumeLayout(false);
            this.quickPanel.PerformLayout();
            this.tabOptions.ResumeLayout(false);
            this.tlpConnection.ResumeLayout(false);
            this.gbManage_GB.ResumeLayout(false);
            this.gpLogin.ResumeLayout(false);
            this.gpLogin.PerformLayout();
            this.gbAdvancedSettings_GB.ResumeLayout(false);
            this.gbAdvancedSettings_GB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxTicker_Value)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nMaxReq_Value)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Shared settings read and written by the option handlers; null until the first panel has
        /// been constructed.
        /// </summary>
        public static P123Data Data
        {
            get { return _data; }
        }

        /// <summary>
        /// The host stored here is handed to every new P123Download; it stays null until this
        /// method is called.
        /// </summary>
        public void SetAbPluginHost(AbPluginHost host)
        {
            _host = host;
        }

        #endregion

        #region Overridden Methods
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Subscribes to item-store events so the table is rebuilt whenever items change, move
            // or are renamed, or categories change; OnClosing removes the same four handlers.
            base.OnLoad(e);
            PlugIn.P123Items.UpdatedItem += OnItemUpdate;
            PlugIn.P123Items.CategoriesChanged += UpdateCategories;
            PlugIn.P123Items.RenamedItem += OnItemRename;
            PlugIn.P123Items.MovedItem += OnItemMoved;
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.Forms.Form.Closing"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops a running download before the handlers are removed, so that no progress
            // callback targets a form that is closing.
            if (_downloader != null)
                _downloader.Stop();

            PlugIn.P123Items.UpdatedItem -= OnItemUpdate;
            PlugIn.P123Items.CategoriesChanged -= UpdateCategories;
            PlugIn.P123Items.RenamedItem -= OnItemRename;
            PlugIn.P123Items.MovedItem -= OnItemMoved;

            // Persists the settings after unsubscribing and before the base closing logic runs.
            Serialize();

            base.OnClosing(e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ignores both arguments and rebuilds the whole table, as do the move and rename handlers
        /// below.
        /// </summary>
        void OnItemUpdate(ListItemsItem eid, ItemChange ci)
        {
            RefreshItems();
        }

        void OnItemMoved(ListItemsItem oldi, ListItemsItem newi)
        {
            RefreshItems();
        }

        void OnItemRename(ListItemsItem old, ListItemsItem newn)
        {
            RefreshItems();
        }

        /// <summary>
        /// Rebuilds the category combo box; its SelectedIndex reset then raises
        /// DataFeed_SelectedIndexChanged, which refreshes the items.
        /// </summary>
        void UpdateCategories()
        {
            RefreshCategories();
        }

        /// <summary>
        /// Copies the current control values into _data before saving, so the file matches the
        /// screen even if a change handler was skipped. It saves under the same two keys that
        /// LoadData reads.
        /// </summary>
        public void Serialize()
        {
            _data.Login = login_TB.Text;
            _data.Password = password_TB.Text;
            _data.IsAddTickers = cbAddTickers_CB.Checked;

            _data.WaitBetweenRequest = (int)nMaxReq_Value.Value;
            _data.WaitBetweenItems = (int)maxTicker_Value.Value;

            TickerManagement.SerializeManager(_data, StringTable.GetString(2013247919), StringTable.GetString(2013243616), false, true);
        }

        /// <summary>
        /// Loads saved settings, falling back to a fresh P123Data when nothing is stored or
        /// deserialization throws. The finally block always pushes the values into the controls;
        /// that raises their change handlers, which write the same values back into Data. The
        /// stored wait values must lie within the NumericUpDown ranges of 0–6000 and 0–600, because
        /// setting Value outside Minimum..Maximum throws.
        /// </summary>
        private void LoadData()
        {
            try
            {
                object oObject = TickerManagement.DeserializeManager(StringTable.GetString(2013247919), StringTable.GetString(2013243616), false, true);

                _data = oObject != null ? (P123Data)oObject : new P123Data();
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.Error, ex);
                _data = new P123Data();
            }
            finally
            {
                login_TB.Text = _data.Login;
                password_TB.Text = _data.Password;
                cbAddTickers_CB.Checked = _data.IsAddTickers;
                nMaxReq_Value.Value = _data.WaitBetweenRequest;
                maxTicker_Value.Value = _data.WaitBetweenItems;
            }
        }

        /// <summary>
        /// Runs on the form's Load event, after the handles exist, so the progress bar handle used
        /// by SendMessage is valid here.
        /// </summary>
        private void P123_Load(object sender, EventArgs e)
        {
            Color barColor = Color.Red;
            // The OLE colour is COLORREF order 0x00BBGGRR, so pure red becomes 0x000000FF; ToArgb
            // below yields 0xAARRGGBB instead.
            int oleColor = ColorTranslator.ToOle(Color.FromArgb(barColor.R, barColor.G, barColor.B));

            adbar.BackColor = Color.Red;
            SendMessage(adbar.Handle.ToInt32(), PBM_SETBARCOLOR, 0, Color.FromArgb(10, 100, 100).ToArgb());
            // Sent second, so this colour is the one that stays on the bar.
            SendMessage(adbar.Handle.ToInt32(), PBM_SETBARCOLOR, 0, oleColor);
            adbar.BackColor = Color.Red;

            // Defaults the start of the history range to seven days before now.
            mDTP_HistoricalDate.Value = DateTime.Now.AddDays(-7);
            // Filled before the handler is attached, so the SelectedIndex assignment inside does
            // not refresh yet; the status filter assignment below triggers the single initial
            // RefreshItems.
            RefreshCategories();
            dataFeed_CB.SelectedIndexChanged += DataFeed_SelectedIndexChanged;
            statusFilter_CB.SelectedIndex = 0;
            // Starts the background login and ranking download as soon as the panel loads.
            LoadRankings();
        }

        #endregion

        #region Login and Data Retrieval
        /// <summary>
        /// Gathers the checked table rows and asks a new downloader to fill gaps back to the
        /// history date. It warns once if any checked row cannot be resolved to a P123Item, and
        /// returns without downloading when none can. The event handlers are attached before that
        /// early return.
        /// </summary>
        private void DownloadMissingDates()
        {
            _downloader = new P123Download(_host, this);

            _downloader.SetEnded += DownloaderOnSetEnded;
            _downloader.SetStarted += DownloaderOnSetStarted;
            _downloader.SetProgress += DownloaderOnSetProgress;

            List<P123Item> items = new List<P123Item>();

            bool bIgnored = false;
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                if (row.Cells[0].Checked)
                {
                    // Cells[1].Data holds the list item that RefreshItems stored when it built the
                    // row.
                    P123Item meta = PlugIn.GetP123Item((ListItemsItem)row.Cells[1].Data);
                    if (meta != null)
                    {
                        items.Add(meta);
                    }
                    else
                    {
                        bIgnored = true;
                    }
                }
            }

            //Ignored Items
            if (bIgnored)
            {
                MessageBox.Show(StringTable.GetString(2013243496), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            if (items.Count == 0)
            {
                MessageBox.Show(StringTable.GetString(2013243462), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            _downloader.DownloadMissingDates(items, mDTP_HistoricalDate.Value);
        }

        /// <summary>
        /// The same button starts or stops a download. When its lowercased caption equals a given
        /// string-table entry, the click stops the download and disables the button until
        /// DownloadCompletion enables it again. Otherwise the checked items are collected as in
        /// DownloadMissingDates and downloaded over the range from the history date to
        /// itemDate_DTP.
        /// </summary>
        private void StartDownload_Click(object sender, EventArgs e)
        {
            if (startDownload_BT.Text.ToLowerInvariant() == StringTable.GetString(2013243519))
            {
                startDownload_BT.Enabled = false;
                StopDownload();
            }
            else
            {
                _downloader = new P123Download(_host, this);

                _downloader.SetEnded += DownloaderOnSetEnded;
                _downloader.SetStarted += DownloaderOnSetStarted;
                _downloader.SetProgress += DownloaderOnSetProgress;

                List<P123Item> items = new List<P123Item>();

                bool bIgnored = false;
                foreach (XPTable.Models.Row row in tableModel1.Rows)
                {
                    if (row.Cells[0].Checked)
                    {
                        P123Item meta = PlugIn.GetP123Item((ListItemsItem)row.Cells[1].Data);
                        if (meta != null)
                        {
                            items.Add(meta);
                        }
                        else
                        {
                            bIgnored = true;
                        }
                    }
                }

                //Ignored Items
                if (bIgnored)
                {
                    MessageBox.Show(StringTable.GetString(2013243496), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                if (items.Count == 0)
                {
                    MessageBox.Show(StringTable.GetString(2013243462), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                _downloader.DownloadDates(items, mDTP_HistoricalDate.Value, itemDate_DTP.Value);
            }
        }

        /// <summary>
        /// Called by the downloader, possibly from a worker thread. It packs the arguments into a
        /// ProgressReporter and runs its update on the UI thread with a synchronous Invoke, so the
        /// caller waits until the controls are updated. It returns early once the form is disposed.
        /// </summary>
        private void DownloaderOnSetProgress(string message, string sCurItem, int max, int curVal)
        {
            ProgressReporter reporter = new ProgressReporter();

            reporter.statusMessage = message;
            reporter.detailMessage = sCurItem;
            reporter.maximum = max;
            reporter.value = curVal;
            reporter.owner = this;

            if (IsDisposed)
            {
                return;
            }

            System.Windows.Forms.MethodInvoker mi = reporter.UpdateProgressUi;
            if (InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi.Invoke();
            }
        }

        /// <summary>
        /// Sets AboutToStop before asking the user. Yes queues SaveData_Stopped on the thread pool
        /// with true, so the dialog's thread is not blocked while data is saved; No stops at once.
        /// In both cases the downloader's handlers are then unhooked.
        /// </summary>
        private void StopDownload()
        {
            _downloader.AboutToStop = true;

            if (MessageBox.Show(StringTable.GetString(2013244318), StringTable.GetString(2013247983), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(_downloader.SaveData_Stopped, true);
            }
            else
            {
                _downloader.Stop();
            }

            _downloader.UnhookHandlers();
        }

        /// <summary>
        /// Switches the UI into its running state on the UI thread; it does nothing once the form
        /// is disposed.
        /// </summary>
        private void DownloaderOnSetStarted()
        {
            if (IsDisposed)
            {
                return;
            }
            System.Windows.Forms.MethodInvoker mi = new System.Windows.Forms.MethodInvoker(ShowDownloadRunning);
            if (InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi.Invoke();
            }
        }

        /// <summary>
        /// Hands the stopped flag to a DownloadCompletion and runs its reset on the UI thread.
        /// </summary>
        private void DownloaderOnSetEnded(bool bStopped)
        {
            DownloadCompletion completion = new DownloadCompletion();

            completion.stopped = bStopped;
            completion.owner = this;

            if (IsDisposed)
            {
                return;
            }

            System.Windows.Forms.MethodInvoker mi = completion.ShowDownloadIdle;

            if (InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi.Invoke();
            }
        }

        /// <summary>
        /// Changes the start button caption (StartDownload_Click compares against it) and disables
        /// the missing-dates button while a download runs.
        /// </summary>
        private void ShowDownloadRunning()
        {
            startDownload_BT.Text = StringTable.GetString(2013243984);
            bGetMissingTickers.Enabled = false;
        }

        #endregion

        /// <summary>
        /// Sends one HTTP request through the shared cookie container and returns the whole
        /// response body as a string. For one method value the parameters are appended to the URL
        /// after a separator. For another, non-empty parameters are written as an ASCII body with a
        /// matching ContentLength. The timeout is 10000 ms (10 s). Exceptions from GetResponse,
        /// such as WebException on timeouts or HTTP errors, reach the caller; the finally block
        /// closes whichever streams were opened.
        /// </summary>
        public string LoadPage(string url, string parameters, string type)
        {
            Stream dataStream = null;
            WebResponse response = null;
            Stream respStream = null;
            StreamReader readStream = null;
            try
            {
                if (type.ToLowerInvariant() == StringTable.GetString(2013247835))
                {
                    url = url + StringTable.GetString(2013249123) + parameters;
                }
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(url);
                string postData = parameters;
                byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(postData);

                oRequest.Method = type;
                oRequest.AllowAutoRedirect = true;
                oRequest.KeepAlive = true;
                oRequest.Timeout = 10000;
                oRequest.CookieContainer = _cookies;
                if (byteArray.Length > 0 && type.ToLowerInvariant() == StringTable.GetString(2013247605))
                {
                    oRequest.ContentLength = byteArray.Length;

                    dataStream = oRequest.GetRequestStream();

                    dataStream.Write(byteArray, 0, byteArray.Length);
                    dataStream.Flush();
                }
                response = oRequest.GetResponse();

                respStream = response.GetResponseStream();
                readStream = new StreamReader(respStream);
                return readStream.ReadToEnd();
            }
            finally
            {
                if (dataStream != null)
                {
                    dataStream.Close();
                }

                if (response != null)
                {
                    response.Close();
                }

                if (respStream != null)
                {
                    respStream.Close();
                }

                if (readStream != null)
                {
                    readStream.Close();
                }
            }
        }

        /// <summary>
        /// Parses HTML through an MSHTML document and maps link text to numeric ids. It reads an
        /// attribute from every element with a given tag name, keeps those containing a marker
        /// string, and parses the text after the last separator as the id. An element that fails to
        /// parse is skipped. Duplicate texts keep the first id: "A" with ids 5 then 9 stays 5. A
        /// COMException shows a message and returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, int> GetRankings(string html)
        {
            try
            {
                Dictionary<string, int> list = new Dictionary<string, int>();

                object[] oarr = new object[1];
                oarr[0] = html;

                IHTMLDocument2 doc = new HTMLDocumentClass();
                doc.write(oarr);

                IHTMLDocument3 document = (IHTMLDocument3)doc;
                foreach (IHTMLElement ele in document.getElementsByTagName(StringTable.GetString(2013244399)))
                {
                    try
                    {
                        string p = (string)ele.getAttribute(StringTable.GetString(2013244391), 0);
                        if (p.Contains(StringTable.GetString(2013244368)))
                        {
                            try
                            {
                                string idText = p.Substring(p.LastIndexOf(StringTable.GetString(2013248706)) + 1);
                                int rankingId = Convert.ToInt32(idText);
                                if (ele.innerText != null)
                                {
                                    if (!list.ContainsKey(ele.innerText))//this is to avoid errors if a ranking name had double values, this ensures the first one is the one with the ranking ID
                                    {
                                        list.Add(ele.innerText, rankingId);
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                    catch (Exception) { }
                }
                return list;
            }
            catch (COMException com)
            {
                MessageBox.Show(StringTable.GetString(2013244221), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Error);
                General.WriteLine(LogType.Log, LogLevel.Error, com.ToString());
                return new Dictionary<string, int>();
            }
            catch (Exception e)
            {
                General.WriteException(LogLevel.Error, e);
                return new Dictionary<string, int>();
            }
        }

        #region Rankings and Factors
        /// <summary>
        /// Reloads rankings on demand; the button stays disabled until the background load
        /// finishes.
        /// </summary>
        private void BtnRanking_Click(object sender, EventArgs e)
        {
            LoadRankings();
        }

        private void BtnDeselectAll_Click(object sender, EventArgs e)
        {
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                row.Cells[0].Checked = false;
            }
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread through OnFactorsCreated, after _Funds has been assigned. It
        /// clears the factor list too, because no category is selected after the refill.
        /// </summary>
        private void FillFactorCategories()
        {
            lbCatList.Items.Clear();
            lstResult.Items.Clear();

            foreach (FundCategory category in _Funds.PList)
            {
                lbCatList.Items.Add(category);
            }
        }

        /// <summary>
        /// Shows the factors of the selected category; SelectedIndex is -1 after the list is
        /// cleared, and that case is ignored.
        /// </summary>
        private void CatList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lbCatList.SelectedIndex >= 0)
                {
                    FundCategory category = (FundCategory)lbCatList.Items[lbCatList.SelectedIndex];

                    lstResult.Items.Clear();
                    foreach (FundFactor factor in category.List)
                    {
                        lstResult.Items.Add(factor);
                    }
                }
            }
            catch (Exception ee)
            {
                General.WriteException(LogLevel.Error, ee);
            }
        }

        /// <summary>
        /// FindNextFactor returns false and resets the cursor when it reaches the end, so the
        /// second call restarts from the top. The search wraps around once; if nothing matches at
        /// all, both calls fail.
        /// </summary>
        private void BtnSearch_Click(object sender, EventArgs e)
        {
            if (!FindNextFactor())
            {
                FindNextFactor();
            }
        }

        /// <summary>
        /// Adds the checked ranking under the name typed by the user. Only top-level nodes are
        /// examined and only the first checked one is used; the tree's BeforeCheck handler allows
        /// just one anyway.
        /// </summary>
        private void BtnQuickRanking_Click(object sender, EventArgs e)
        {
            if (quickName_TB.Text.Trim() == String.Empty)
            {
                MessageBox.Show(StringTable.GetString(2013244169), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            foreach (System.Windows.Forms.TreeNode node in tvRankings.Nodes)
            {
                if (node.Checked)
                {
                    P123ItemRanking itemAdd = (P123ItemRanking)node.Tag;

                    itemAdd.UpdateName(quickName_TB.Text);

                    if (!PlugIn.AddP123Item(itemAdd))
                    {
                        MessageBox.Show(StringTable.GetString(2013244232), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        ShowStatusMessage(quickStatus_LB);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Finds the next factor after the cursor (_iCategory, _iLstIndex) whose description or
        /// name contains the search text, ignoring case. With the cursor at (1,3), the scan skips
        /// category 0 and entries 0–3 of category 1, and starts at (1,4). An empty search text
        /// matches every factor, so each click steps one entry. Requires _Funds to be loaded.
        /// </summary>
        private bool FindNextFactor()
        {
            string sSearch = searchFormulas_TB.Text.ToLowerInvariant();

            for (int i = 0; i < _Funds.PList.Count; i++)
            {
                if (i >= _iCategory)
                {
                    for (int j = 0; j < _Funds.PList[i].List.Count; j++)
                    {
                        if (i != _iCategory || j > _iLstIndex)
                        {
                            if (_Funds.PList[i].List[j].desc.ToLowerInvariant().Contains(sSearch) || _Funds.PList[i].List[j].name.ToLowerInvariant().Contains(sSearch))
                            {
                                _iCategory = i;
                                _iLstIndex = j;
                                // Selecting the category first refills lstResult through
                                // CatList_SelectedIndexChanged, so index j below refers to the new
                                // list; selecting it then fills the name boxes through the list's
                                // handler.
                                lbCatList.SelectedIndex = i;
                                lstResult.SelectedIndex = j;
                                return true;
                            }
                        }
                    }
                }
            }

            // Rewinds the cursor to before the first factor of category 0 when no match remains.
            _iCategory = 0;
            _iLstIndex = -1;

            return false;
        }

        /// <summary>
        /// Resets the tree to one loading node with checkboxes off, then loads everything on a
        /// background thread. Status nodes arrive by BeginInvoke in posting order: node 0 is the
        /// loading text, OnFactorsCreated adds node 1, and OnLoggedIn adds node 2. The lambdas that
        /// rewrite Nodes[1] and Nodes[2] are always posted after those nodes were queued.
        /// </summary>
        private void LoadRankings()
        {
            btnAskRanking_BT.Enabled = false;
            tvRankings.CheckBoxes = false;
            TreeNode loadingNode = new TreeNode(StringTable.GetString(2013243605));
            loadingNode.ForeColor = Color.Black;
            tvRankings.Nodes.Clear();
            tvRankings.Nodes.Add(loadingNode);

            Thread thread = new Thread(() =>
            {
                try
                {
                    // Building the factor catalogue happens on this thread; filling the list boxes
                    // is posted to the UI thread.
                    _Funds = new FundFactorsClass();
                    this.BeginInvoke((MethodInvoker)OnFactorsCreated);

                    // Posts the login form with the user name and password escaped by
                    // Uri.EscapeDataString; the session cookies land in _cookies.
                    string html = LoadPage(StringTable.GetString(2013247945), StringTable.GetString(2013247781) + Uri.EscapeDataString(login_TB.Text) + StringTable.GetString(2013247752) + Uri.EscapeDataString(password_TB.Text) + StringTable.GetString(2013247870), StringTable.GetString(2013247605));

                    // A given marker in the response is taken as a failed login, and the ranking
                    // pages are then not requested.
                    if (html.Contains(StringTable.GetString(2013247662)))
                    {
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            tvRankings.Nodes[1].Text = StringTable.GetString(2013244113);
                        }));

                        _Prc = 0;
                    }
                    else
                    {
                        RankingLoader loader = new RankingLoader();
                        loader.owner = this;

                        this.BeginInvoke((MethodInvoker)OnLoggedIn);

                        // The body of this page is not used; any cookies it sets stay in _cookies
                        // for the rankings request that follows.
                        LoadPage(StringTable.GetString(2013247727), String.Empty, StringTable.GetString(2013247605));
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            tvRankings.Nodes[2].Text = StringTable.GetString(2013243409);
                        }));

                        this.BeginInvoke((MethodInvoker)OnRankingsRequested);

                        html = LoadPage(StringTable.GetString(2013247598), String.Empty, StringTable.GetString(2013247605));
                        loader.rankings = GetRankings(html);

                        // The parsed dictionary is handed to the UI thread inside the
                        // RankingLoader, because the tree may only be changed there.
                        this.BeginInvoke((MethodInvoker)loader.PopulateRankingNodes);
                    }

                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        btnAskRanking_BT.Enabled = true;
                    }));
                }
                catch (Exception e)
                {
                    General.WriteLine(LogType.Log, LogLevel.Error, e.ToString());
                    _Prc = 0;
                    // BeginInvoke needs a live handle, so the error node is posted only while the
                    // form is not disposed.
                    if (!IsDisposed)
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            tvRankings.Nodes.Add(e.Message);
                            btnAskRanking_BT.Enabled = true;
                        }));
                }

            });

            // A background thread does not keep the process alive if the panel closes during the
            // requests.
            thread.IsBackground = true;
            thread.Start();
        }

        private void OnFactorsCreated()
        {
            tvRankings.Nodes.Add(StringTable.GetString(2013244149));
            FillFactorCategories();
        }

        private void OnLoggedIn()
        {
            tvRankings.Nodes[1].Text = StringTable.GetString(2013243967);
            tvRankings.Nodes.Add(StringTable.GetString(2013243943));
        }

        private void OnRankingsRequested()
        {
            tvRankings.Nodes.Add(StringTable.GetString(2013244028));
        }

        /// <summary>
        /// Rebuilds the category choices with two fixed entries in front; after both inserts the
        /// first one is at index 0 and the second at index 1. RefreshItems treats the index-0 entry
        /// as every item and the index-1 entry as items with an empty category.
        /// </summary>
        internal void RefreshCategories()
        {
            dataFeed_CB.Items.Clear();

            List<String> categories = PlugIn.GetCategories();

            categories.Insert(0, StringTable.GetString(2013243611));
            categories.Insert(0, StringTable.GetString(2013246288));

            dataFeed_CB.Items.AddRange(categories.ToArray());

            // Selects the show-every-item entry; once P123_Load has attached the handler, this
            // also rebuilds the table.
            dataFeed_CB.SelectedIndex = 0;
        }

        private void DataFeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshItems();
        }

        private void StatusFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshItems();
        }

        /// <summary>
        /// Rebuilds the item table for the chosen category and status, keeping check marks by item
        /// name. A name stays checked in every row that has it. The &amp;&amp; binds tighter than
        /// ||, so a row matches when the category is the all-items entry, or it is the
        /// empty-category entry and the item has none, or it equals the item's category, ignoring
        /// case.
        /// </summary>
        internal void RefreshItems()
        {
            List<string> checkedNames = new List<string>();
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                if (row.Cells[0].Checked)
                {
                    checkedNames.Add(row.Cells[1].Text);
                }
            }

            searchResult_DG.BeginUpdate();

            tableModel1.Rows.Clear();

            String sCat = (String)dataFeed_CB.SelectedItem;

            // Index 0, or no selection at all, means no status filter.
            if (statusFilter_CB.SelectedIndex == 0 || statusFilter_CB.SelectedItem == null)
            {
                foreach (ListItemsItemMeta item in PlugIn.GetP123Items())
                {
                    if (sCat == StringTable.GetString(2013246288) || sCat == StringTable.GetString(2013243611) && item.Category == string.Empty || string.Compare(sCat, item.Category, true) == 0)
                    {
                        tableModel1.Rows.Add(new XPTable.Models.Row(new XPTable.Models.Cell[] {
                            new XPTable.Models.Cell(string.Empty, checkedNames.Contains(item.Name)),
                            new XPTable.Models.Cell(item.Name, item.GetListItem()),
                            new XPTable.Models.Cell(item.GetItem<String>(StringTable.GetString(2013246231))),
                            new XPTable.Models.Cell(item.GetItem<DateTime>(StringTable.GetString(2013243438))) }));
                    }
                }
            }
            else
            {
                string sInfo = (String)statusFilter_CB.SelectedItem;

                foreach (ListItemsItemMeta item in PlugIn.GetP123Items())
                {
                    if (sCat == StringTable.GetString(2013246288) || sCat == StringTable.GetString(2013243611) && item.Category == string.Empty || string.Compare(sCat, item.Category, true) == 0)
                    {
                        string sInfo2 = item.GetItem<string>(StringTable.GetString(2013246231));

                        // Status matching ignores case; the status column shows the item's own
                        // text.
                        if (string.Compare(sInfo2, sInfo, true) == 0)
                        {
                            tableModel1.Rows.Add(new XPTable.Models.Row(new XPTable.Models.Cell[] {
                                new XPTable.Models.Cell(string.Empty, checkedNames.Contains(item.Name)),
                                new XPTable.Models.Cell(item.Name, item.GetListItem()),
                                new XPTable.Models.Cell(sInfo2),
                                new XPTable.Models.Cell(item.GetItem<DateTime>(StringTable.GetString(2013243438))) }));
                        }
                    }
                }
            }
            searchResult_DG.EndUpdate();
        }

        /// <summary>
        /// Validates the name and formula, then adds a factor or formula item from the tab's
        /// options. The query method is coded as 0 for name, 1 for description and 2 for factor
        /// name. A factor's direction is 1 for the delay option, else 0. A formula also allows 2
        /// for the third option. A formula with that option and description query gives (name, 2,
        /// 1, formula).
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            if (nameFactor_TB.Text.Trim() == String.Empty)
            {
                MessageBox.Show(StringTable.GetString(2013244169), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (formula_TB.Text.Trim() == String.Empty)
            {
                MessageBox.Show(StringTable.GetString(2013244278), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (rbFactor.Checked)
            {
                P123ItemFactor factor = new P123ItemFactor(nameFactor_TB.Text, delayFactorCalc_RAD.Checked ? 1 : 0, rbQueryName.Checked ? 0 : rbQueryDescription.Checked ? 1 : 2, formula_TB.Text);

                if (!PlugIn.AddP123Item(factor))
                {
                    MessageBox.Show(StringTable.GetString(2013244232), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    ShowStatusMessage(lbLogMessage);
                }
            }
            else
            {
                P123ItemFormula formula = new P123ItemFormula(nameFactor_TB.Text, delayFactorCalc_RAD.Checked ? 1 : includeEarningsSurprise_eS_RAD.Checked ? 0 : 2, rbQueryName.Checked ? 0 : rbQueryDescription.Checked ? 1 : 2, formula_TB.Text);

                if (!PlugIn.AddP123Item(formula))
                {
                    MessageBox.Show(StringTable.GetString(2013244232), StringTable.GetString(2013247983), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    ShowStatusMessage(lbLogMessage);
                }
            }
        }

        /// <summary>
        /// Shows a status text in the given label and clears it 3000 ms (3 s) later.
        /// System.Timers.Timer fires on a thread-pool thread, so the clearing goes through the
        /// label's Invoke. The timer disposes itself after its first firing, and failures such as a
        /// disposed label are logged.
        /// </summary>
        private void ShowStatusMessage(Label control)
        {
            _statusLabel = control;
            _statusLabel.Text = StringTable.GetString(2013244056);

            System.Timers.Timer statusTimer = new System.Timers.Timer(3000);

            statusTimer.Elapsed += (source, ex) =>
            {
                try
                {
                    if (_statusLabel != null)
                    {
                        _statusLabel.Invoke(new MethodInvoker(() =>
                        {
                            _statusLabel.Text = String.Empty;
                        }));
                    }
                    ((System.Timers.Timer)source).Dispose();
                }
                catch (Exception e)
                {
                    General.WriteException(LogLevel.Error, e);
                }
            };
            statusTimer.Start();
        }

        /// <summary>
        /// A right-click on a row opens an info popup at the cursor for the item stored in that
        /// row; any exception here is ignored.
        /// </summary>
        private void SearchResult_CellMouseDown(object sender, XPTable.Events.CellMouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    ListItemsItem meta = (ListItemsItem)tableModel1.Rows[e.Row].Cells[1].Data;
                    P123Item item = PlugIn.GetP123Item(meta);
                    if (item != null)
                    {
                        P123ItemInfo info = new P123ItemInfo(item.GetDatabaseName(), meta, item);
                        info.Show(Cursor.Position);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ManageCategory_Click(object sender, EventArgs e)
        {
            PlugIn.OpenManager();
        }

        /// <summary>
        /// Each change is written into the shared settings immediately, not only when Serialize
        /// runs.
        /// </summary>
        private void Login_TextChanged(object sender, EventArgs e)
        {
            Data.Login = login_TB.Text;
        }

        private void Password_TextChanged(object sender, EventArgs e)
        {
            Data.Password = password_TB.Text;
        }

        private void AddTickers_CheckedChanged(object sender, EventArgs e)
        {
            Data.IsAddTickers = cbAddTickers_CB.Checked;
        }

        private void MaxTicker_ValueChanged(object sender, EventArgs e)
        {
            Data.WaitBetweenItems = (int)maxTicker_Value.Value;
        }

        #region Control Methods For Reverse Logic Checkboxes and Radio button controls Events

        /// <summary>
        /// Makes the eS option exclusive among the three direction options. The guard stops the
        /// assignments below from running the sibling handlers, which would otherwise try to check
        /// their own buttons.
        /// </summary>
        private void OptionsDelayButton_RAD_CheckedChanged(object sender, EventArgs e)
        {
            if (_bRadioStop)
            {
                _bRadioStop = false;
                includeEarningsSurprise_eS_RAD.Checked = true;
                delayFactorCalc_RAD.Checked = false;
                includeEarningsSurprise_iES_RAD.Checked = false;
                _bRadioStop = true;
            }
        }

        /// <summary>
        /// Keeps the name query option exclusive among the three query methods, using the same
        /// guard pattern.
        /// </summary>
        private void RbQueryName_CheckedChanged(object sender, EventArgs e)
        {
            if (_bRadioStop)
            {
                _bRadioStop = false;
                rbQueryName.Checked = true;
                rbQueryDescription.Checked = false;
                rbQueryFactorName.Checked = false;
                _bRadioStop = true;
            }
        }

        /// <summary>
        /// Switches to factor mode. The third direction option is only allowed for formulas, so a
        /// selection there moves back to the delay option. The formula box is disabled because
        /// selecting a factor fills it.
        /// </summary>
        private void RbFactor_CheckedChanged(object sender, EventArgs e)
        {
            if (_bRadioStop)
            {
                _bRadioStop = false;
                rbFactor.Checked = true;
                rbFormula.Checked = false;
                _bRadioStop = true;

                if (includeEarningsSurprise_iES_RAD.Checked)
                {
                    delayFactorCalc_RAD.Checked = true;
                }

                formula_TB.Text = String.Empty;
                nameFactor_TB.Text = String.Empty;
                formula_TB.Enabled = false;
                includeEarningsSurprise_iES_RAD.Enabled = false;
            }
        }

        /// <summary>
        /// Switches to formula mode, clearing both text boxes and enabling the formula box and the
        /// third direction option.
        /// </summary>
        private void RbFormula_CheckedChanged(object sender, EventArgs e)
        {
            if (_bRadioStop)
            {
                _bRadioStop = false;
                rbFormula.Checked = true;
                rbFactor.Checked = false;
                _bRadioStop = true;

                formula_TB.Text = String.Empty;
                nameFactor_TB.Text = String.Empty;
                formula_TB.Enabled = true;
                includeEarningsSurprise_iES_RAD.Enabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Carries one progress report to the UI thread. Reports after the downloader has stopped
        /// are dropped. An empty string leaves its text box unchanged, and a negative maximum such
        /// as -1 leaves the bar alone. The value must lie within 0..maximum, or ProgressBar throws.
        /// </summary>
        private sealed class ProgressReporter
        {
            public P123 owner;
            public string statusMessage;
            public string detailMessage;
            public int maximum;
            public int value;

            public void UpdateProgressUi()
            {
                if (owner._downloader.IsStopped)
                {
                    return;
                }

                if (statusMessage != string.Empty)
                {
                    owner.networkStatus_TB.Text = statusMessage;
                }

                if (detailMessage != string.Empty)
                {
                    owner.updateItem_TB.Text = detailMessage;
                }

                if (maximum >= 0)
                {
                    owner.adbar.Maximum = maximum;
                }

                if (maximum >= 0)
                {
                    owner.adbar.Value = value;
                }
            }
        }

        /// <summary>
        /// Replaces the status nodes with one checkable node per ranking, each tagged with a
        /// P123ItemRanking that holds its name and id. A null or empty result shows a single
        /// placeholder node with checkboxes left off.
        /// </summary>
        private sealed class RankingLoader
        {
            public Dictionary<string, int> rankings;
            public P123 owner;

            public void PopulateRankingNodes()
            {
                owner.tvRankings.Nodes.Clear();

                if (rankings == null)
                {
                    owner.tvRankings.Nodes.Add(StringTable.GetString(2013245824));
                    return;
                }

                foreach (string name in rankings.Keys)
                {
                    TreeNode node = new TreeNode(name);
                    node.Tag = new P123ItemRanking(name, rankings[name]);
                    owner.tvRankings.Nodes.Add(node);
                }

                if (owner.tvRankings.Nodes.Count > 0)
                {
                    owner.tvRankings.CheckBoxes = true;
                    return;
                }

                owner.tvRankings.Nodes.Add(StringTable.GetString(2013245824));
            }
        }

        /// <summary>
        /// Returns the download controls to idle on the UI thread: it restores the start caption,
        /// re-enables both buttons, shows a stopped message when needed, and clears the item text
        /// and the bar.
        /// </summary>
        private sealed class DownloadCompletion
        {
            public P123 owner;
            public bool stopped;

            public void ShowDownloadIdle()
            {
                owner.startDownload_BT.Text = StringTable.GetString(2013245921);
                owner.startDownload_BT.Enabled = true;
                owner.bGetMissingTickers.Enabled = true;

                if (stopped)
                {
                    owner.networkStatus_TB.Text = StringTable.GetString(2013248273);
                }

                owner.updateItem_TB.Text = string.Empty;
                owner.adbar.Value = 0;
            }
        }
    }
}
