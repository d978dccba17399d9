// Stand-in for XPTable: a column of check boxes that show and set their cells' Checked.
using System.Windows.Forms;

namespace XPTable.Models
{
    public class CheckBoxColumn : Column
    {
        #region internal method(s)
        internal override DataGridViewColumn CreateGridColumn()
        {
            DataGridViewColumn column = new DataGridViewCheckBoxColumn();
            column.HeaderText = this.Text;
            column.Width = this.Width;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            return column;
        }

        internal override object GetValue(Cell cell)
        {
            return cell.Checked;
        }
        #endregion
    }
}
