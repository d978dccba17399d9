// Stand-in for XPTable: a mouse event on a table cell, with the index of the cell's row.
using System.Windows.Forms;

namespace XPTable.Events
{
    public class CellMouseEventArgs : MouseEventArgs
    {
        #region constructor(s)
        public CellMouseEventArgs(MouseEventArgs mouse, int row)
            : base(mouse.Button, mouse.Clicks, mouse.X, mouse.Y, mouse.Delta)
        {
            this.Row = row;
        }
        #endregion

        #region propertie(s)
        /// <summary>
        /// the index of the row under the mouse
        /// </summary>
        public int Row { get; private set; }
        #endregion
    }
}
