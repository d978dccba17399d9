// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking): the host's dock area, holding docked contents as child forms.
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class DockPanel : Panel
    {
        #region internal method(s)
        /// <summary>
        /// shows the content as a child form docked inside this panel, on the side its state names
        /// (sent to the back, so it takes the edge and what fills the panel takes the rest)
        /// </summary>
        internal void ShowContent(DockContent content)
        {
            if (content.DockState != DockState.DockRight)
            {
                return;
            }

            content.TopLevel = false;
            content.MinimizeBox = false;
            content.MaximizeBox = false;
            content.Dock = DockStyle.Right;
            if (!this.Controls.Contains(content))
            {
                this.Controls.Add(content);
            }

            content.Show();
            content.SendToBack();
        }
        #endregion
    }
}
