// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking): a form that shows docked in a DockPanel.
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class DockContent : Form
    {
        #region variable(s)
        private DockPanel dockPanel;
        private DockState dockState = DockState.Unknown;
        #endregion

        #region propertie(s)
        /// <summary>
        /// the places this content allows
        /// </summary>
        public DockAreas DockAreas { get; set; } = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight;

        /// <summary>
        /// the text of this content's tab
        /// </summary>
        public string TabText { get; set; }

        /// <summary>
        /// the panel this content docks in
        /// </summary>
        public DockPanel DockPanel
        {
            get { return this.dockPanel; }
            set
            {
                this.dockPanel = value;
                this.ShowDocked();
            }
        }

        /// <summary>
        /// where this content shows in its panel; setting it shows the content there
        /// </summary>
        public DockState DockState
        {
            get { return this.dockState; }
            set
            {
                this.dockState = value;
                this.ShowDocked();
            }
        }
        #endregion

        #region private method(s)
        private void ShowDocked()
        {
            if (this.dockPanel != null && !this.IsDisposed)
            {
                this.dockPanel.ShowContent(this);
            }
        }
        #endregion
    }
}
