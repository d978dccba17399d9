// Stand-in for the QualaTra platform (host): the plug-in contract, the host's services to plug-ins and its task details.
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace QualaTra.Structs
{
    public enum DefinedParentMenuName
    {
        MENU_PLUGIN
    }

    public delegate void StopTaskDeleg(long id);

    /// <summary>a plug-in: the host creates it, sets its Host, and asks it for its windows</summary>
    public abstract class AbPlugin
    {
        public abstract AbPluginHost Host { get; set; }

        public abstract string Name { get; set; }

        public abstract void CallSerializeYourData();

        /// <summary>the layout-restore entry: the window saved under persistantString</summary>
        public abstract DockContent ShowForm(string persistantString, string windowName);

        /// <summary>the window behind the plug-in's menu entry</summary>
        public abstract DockContent ShowWindow(string windowsName);
    }

    /// <summary>what the host offers a plug-in</summary>
    public abstract class AbPluginHost
    {
        /// <summary>adds an entry that calls plugin.ShowWindow(text)</summary>
        public abstract void RegisterInMenu(AbPlugin plugin, string text, DefinedParentMenuName parent, bool isEnabled);

        /// <summary>shows a running task; returns its id</summary>
        public abstract long AddTaskInfo(TaskDetails task);

        public abstract void RemoveTaskInfo(long id);

        /// <summary>opens a chart holding one pane with blockData; returns the chart id</summary>
        public abstract long AddNewChart(string ticker, string name, string blockData);

        /// <summary>adds a pane with blockData to a chart (position -1: at the end); returns the pane index, -1 when there is no such chart</summary>
        public abstract int AddNewPane(long chartId, int position, string name, string blockData);

        /// <summary>the selected chart's id, -1 when there is no chart</summary>
        public abstract long GetSelectedChartId();
    }

    public class ThreadStyle
    {
        public ThreadStyle(Thread thread)
        {
            this.Thread = thread;
        }

        public Thread Thread { get; private set; }
    }

    /// <summary>a task the host shows while it runs, and can stop</summary>
    public class TaskDetails
    {
        /// <summary>the icon and the three flags are not used by the stand-in, which offers Stop for every task</summary>
        public TaskDetails(string name, string description, Image icon, Form owner, ThreadStyle threadStyle, StopTaskDeleg stop,
            bool canStop, bool isModal, bool showProgress)
        {
            this.Name = name;
            this.Description = description;
            this.Owner = owner;
            this.ThreadStyle = threadStyle;
            this.Stop = stop;
        }

        #region Properties
        public string Name { get; private set; }
        public string Description { get; private set; }
        public Form Owner { get; private set; }
        public ThreadStyle ThreadStyle { get; private set; }
        public StopTaskDeleg Stop { get; private set; }
        #endregion

        public override string ToString()
        {
            return this.Name + " - " + this.Description;
        }
    }
}
