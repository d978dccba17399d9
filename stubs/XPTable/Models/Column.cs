// Stand-in for XPTable: a column of a table, with its header text and width.
using System.Windows.Forms;

namespace XPTable.Models
{
    public abstract class Column
    {
        #region propertie(s)
        /// <summary>
        /// the header text of the column
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// the width of the column
        /// </summary>
        public int Width { get; set; } = 75;

        /// <summary>
        /// whether the user may edit the column's cells (the stand-in edits none but check boxes)
        /// </summary>
        public bool Editable { get; set; } = true;

        /// <summary>
        /// whether the user may select the column's cells
        /// </summary>
        public bool Selectable { get; set; } = true;
        #endregion

        #region internal method(s)
        /// <summary>
        /// creates the grid column that shows this column
        /// </summary>
        internal DataGridViewColumn CreateGridColumn()
        {
            DataGridViewColumn column = this.NewGridColumn();
            column.HeaderText = this.Text;
            column.Width = this.Width;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            return column;
        }

        /// <summary>
        /// the kind of grid column that shows this column
        /// </summary>
        internal virtual DataGridViewColumn NewGridColumn()
        {
            return new DataGridViewTextBoxColumn();
        }

        /// <summary>
        /// the value the grid shows for a cell of this column
        /// </summary>
        internal virtual object GetValue(Cell cell)
        {
            return cell.Text;
        }
        #endregion
    }
}
