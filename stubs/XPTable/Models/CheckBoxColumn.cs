// Stand-in for XPTable: a column of check boxes that show and set their cells' Checked.
using System.Windows.Forms;

namespace XPTable.Models
{
    public class CheckBoxColumn : Column
    {
        #region internal method(s)
        internal override DataGridViewColumn NewGridColumn()
        {
            return new DataGridViewCheckBoxColumn();
        }

        internal override object GetValue(Cell cell)
        {
            return cell.Checked;
        }
        #endregion
    }
}
