// Stand-in for the QualaTra platform (host): its main window, which loads plug-ins and serves them as their AbPluginHost.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QualaTra.Structs;
using WeifenLuo.WinFormsUI.Docking;

namespace QualaTra
{
    public class Chart
    {
        public long Id { get; internal set; }
        public string Ticker { get; internal set; }
        public string Name { get; internal set; }
        public List<ChartPane> Panes { get; } = new List<ChartPane>();
    }

    public class ChartPane
    {
        public string Name { get; internal set; }
        public string BlockData { get; internal set; }
    }

    /// <summary>the host's main window: plug-in menu, shortcut menu and bar, charts, tasks, dock panel, status bar</summary>
    public class MainWindow : Form
    {
        #region Private Variables
        private readonly List<AbPlugin> plugins = new List<AbPlugin>();
        private readonly List<Chart> charts = new List<Chart>();
        private readonly Dictionary<long, TaskDetails> tasks = new Dictionary<long, TaskDetails>();
        private readonly HostServices host;
        private readonly MenuStrip menu = new MenuStrip();
        private readonly ToolStripMenuItem pluginMenu = new ToolStripMenuItem("Plug-ins");
        private readonly ToolStripMenuItem shortCutMenu = new ToolStripMenuItem("Shortcuts");
        private readonly FlowLayoutPanel shortCutBar = new FlowLayoutPanel();
        private readonly TreeView chartTree = new TreeView();
        private readonly ListBox taskList = new ListBox();
        private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
        private readonly ToolTip toolTip = new ToolTip();
        private long lastTaskId;
        #endregion

        public MainWindow()
        {
            Storage.Init();
            Current = this;
            this.host = new HostServices(this);
            this.Text = "QualaTra";
            this.Size = new Size(1200, 800);

            this.DockPanel = new DockPanel { Name = "dockPanel", Dock = DockStyle.Fill };
            Panel side = new Panel { Dock = DockStyle.Left, Width = 200 };
            this.chartTree.Dock = DockStyle.Fill;
            this.chartTree.HideSelection = false;
            this.taskList.Dock = DockStyle.Bottom;
            this.taskList.Height = 80;
            Button stop = new Button { Text = "Stop task", Dock = DockStyle.Bottom };
            stop.Click += (sender, e) =>
            {
                KeyValuePair<long, TaskDetails>? task = this.taskList.SelectedItem as KeyValuePair<long, TaskDetails>?;
                if (task != null)
                    this.StopTask(task.Value.Key);
            };
            side.Controls.AddRange(new Control[] { this.chartTree, this.taskList, stop });
            this.shortCutBar.Dock = DockStyle.Top;
            this.shortCutBar.Height = 30;
            this.menu.Items.AddRange(new ToolStripItem[] { this.pluginMenu, this.shortCutMenu });
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(this.status);

            this.Controls.AddRange(new Control[] { this.DockPanel, side, this.shortCutBar, this.menu, statusStrip });
            this.MainMenuStrip = this.menu;
        }

        #region Public API (used by Program and tests)
        /// <summary>the last main window created</summary>
        public static MainWindow Current { get; private set; }

        public DockPanel DockPanel { get; private set; }

        public AbPluginHost Host
        {
            get { return this.host; }
        }

        public List<Chart> Charts
        {
            get { return new List<Chart>(this.charts); }
        }

        public Dictionary<long, TaskDetails> Tasks
        {
            get { lock (this.tasks) return new Dictionary<long, TaskDetails>(this.tasks); }
        }

        public string StatusText
        {
            get { return this.status.Text; }
        }

        /// <summary>creates every non-abstract AbPlugin of the assembly and loads it</summary>
        public List<AbPlugin> LoadPlugins(Assembly assembly)
        {
            return assembly.GetTypes()
                .Where(t => typeof(AbPlugin).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => this.LoadPlugin((AbPlugin)Activator.CreateInstance(t)))
                .ToList();
        }

        /// <summary>sets the plug-in's Host, which registers its menu entries and shortcut types</summary>
        public AbPlugin LoadPlugin(AbPlugin plugin)
        {
            this.plugins.Add(plugin);
            plugin.Host = this.host;
            this.RefreshShortCutMenu();
            return plugin;
        }

        /// <summary>clicks the first menu entry with this text; false when there is none</summary>
        public bool ClickMenu(string text)
        {
            ToolStripMenuItem item = FindItem(this.menu.Items, text);
            if (item == null)
                return false;
            item.PerformClick();
            return true;
        }

        /// <summary>the layout-restore entry: asks the named plug-in for the window saved under persistString and docks it</summary>
        public DockContent RestoreForm(string pluginName, string persistString, string windowName)
        {
            AbPlugin plugin = this.plugins.FirstOrDefault(p => p.Name == pluginName);
            return plugin == null ? null : this.ShowDocked(plugin.ShowForm(persistString, windowName));
        }

        /// <summary>asks the shortcut type for a new shortcut and puts it in the shortcut bar; null when none was made</summary>
        public AbWidget CreateShortCut(string typeName)
        {
            IDDElement type = WidgetManagement.GetShortCuts().FirstOrDefault(e => e.GetTypeName() == typeName);
            AbWidget widget = type == null ? null : type.OnCreateShortCut(true);
            if (widget == null)
                return null;
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            foreach (MenuItemWidget item in type.OnRequestMenuItems())
            {
                MenuItemWidget menuItem = item;
                contextMenu.Items.Add(item.Text, item.Image, (sender, e) => menuItem.Click(widget, e));
            }
            widget.ContextMenuStrip = contextMenu;
            widget.MouseEnter += (sender, e) => this.toolTip.SetToolTip(widget, this.GetShortCutInformation(widget));
            this.toolTip.SetToolTip(widget, this.GetShortCutInformation(widget));
            this.shortCutBar.Controls.Add(widget);
            return widget;
        }

        /// <summary>the information text its type gives for a shortcut</summary>
        public string GetShortCutInformation(AbWidget widget)
        {
            ShortCutWidget shortCut = widget as ShortCutWidget;
            IDDElement type = shortCut == null ? null : WidgetManagement.GetShortCuts().FirstOrDefault(e => e.GetTypeName() == shortCut.TypeName);
            return type == null ? string.Empty : type.OnRequestInformation(shortCut);
        }

        /// <summary>clicks an entry of a shortcut's context menu; false when there is none</summary>
        public bool ClickShortCutMenu(AbWidget widget, string text)
        {
            ToolStripItem item = widget.ContextMenuStrip == null ? null
                : widget.ContextMenuStrip.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == text);
            if (item == null)
                return false;
            item.PerformClick();
            return true;
        }

        public void StopTask(long id)
        {
            TaskDetails task;
            lock (this.tasks)
                this.tasks.TryGetValue(id, out task);
            if (task != null && task.Stop != null)
                task.Stop(id);
        }
        #endregion

        #region Overridden Methods
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            foreach (AbPlugin plugin in this.plugins)
            {
                try
                {
                    plugin.CallSerializeYourData();
                }
                catch (Exception ex)
                {
                    General.WriteException(LogLevel.ERROR, ex);
                }
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (Current == this)
                Current = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Internal Methods
        internal void ShowStatus(string text)
        {
            this.status.Text = text;
        }
        #endregion

        #region Private Methods
        private DockContent ShowDocked(DockContent content)
        {
            if (content != null && content.DockPanel == null)
            {
                content.DockPanel = this.DockPanel;
                content.DockState = DockState.DockRight;
            }
            return content;
        }

        private static ToolStripMenuItem FindItem(ToolStripItemCollection items, string text)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = item.Text == text ? item : FindItem(item.DropDownItems, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void RefreshShortCutMenu()
        {
            this.shortCutMenu.DropDownItems.Clear();
            foreach (IDDElement type in WidgetManagement.GetShortCuts())
            {
                string typeName = type.GetTypeName();
                this.shortCutMenu.DropDownItems.Add("New " + typeName + " shortcut", type.GetIcon(), (sender, e) => this.CreateShortCut(typeName));
            }
        }

        private void RefreshTasks()
        {
            Storage.OnUi(() =>
            {
                this.taskList.Items.Clear();
                lock (this.tasks)
                    this.taskList.Items.AddRange(this.tasks.Cast<object>().ToArray());
            });
        }

        private void RefreshCharts(Chart selected)
        {
            this.chartTree.Nodes.Clear();
            foreach (Chart chart in this.charts)
            {
                TreeNode node = this.chartTree.Nodes.Add("Chart " + chart.Id + ": " + chart.Name);
                node.Tag = chart;
                chart.Panes.ForEach(p => node.Nodes.Add(p.Name));
                if (chart == selected)
                    this.chartTree.SelectedNode = node;
            }
            this.chartTree.ExpandAll();
        }

        private Chart SelectedChart()
        {
            TreeNode node = this.chartTree.SelectedNode;
            while (node != null && node.Parent != null)
                node = node.Parent;
            return node == null ? null : (Chart)node.Tag;
        }
        #endregion

        private class HostServices : AbPluginHost
        {
            private readonly MainWindow window;

            public HostServices(MainWindow window)
            {
                this.window = window;
            }

            public override void RegisterInMenu(AbPlugin plugin, string text, DefinedParentMenuName parent, bool isEnabled)
            {
                this.window.pluginMenu.DropDownItems.Add(text, null, (sender, e) => this.window.ShowDocked(plugin.ShowWindow(text)));
            }

            public override long AddTaskInfo(TaskDetails task)
            {
                long id;
                lock (this.window.tasks)
                {
                    id = ++this.window.lastTaskId;
                    this.window.tasks[id] = task;
                }
                this.window.RefreshTasks();
                return id;
            }

            public override void RemoveTaskInfo(long id)
            {
                lock (this.window.tasks)
                    this.window.tasks.Remove(id);
                this.window.RefreshTasks();
            }

            public override long AddNewChart(string ticker, string name, string blockData)
            {
                Chart chart = new Chart { Id = this.window.charts.Count + 1, Ticker = ticker, Name = name };
                chart.Panes.Add(new ChartPane { Name = name, BlockData = blockData });
                this.window.charts.Add(chart);
                this.window.RefreshCharts(chart);
                return chart.Id;
            }

            public override int AddNewPane(long chartId, int position, string name, string blockData)
            {
                Chart chart = this.window.charts.FirstOrDefault(c => c.Id == chartId);
                if (chart == null)
                    return -1;
                int index = position < 0 || position > chart.Panes.Count ? chart.Panes.Count : position;
                chart.Panes.Insert(index, new ChartPane { Name = name, BlockData = blockData });
                this.window.RefreshCharts(chart);
                return index;
            }

            public override long GetSelectedChartId()
            {
                Chart chart = this.window.SelectedChart();
                return chart == null ? -1 : chart.Id;
            }
        }
    }
}
