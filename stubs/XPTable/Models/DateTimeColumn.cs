// Stand-in for XPTable: a column that shows its cells' data as dates.
using System;
using System.Windows.Forms;

namespace XPTable.Models
{
    public class DateTimeColumn : Column
    {
        #region propertie(s)
        /// <summary>
        /// the format of the dates when DateTimeFormat is Custom
        /// </summary>
        public string CustomDateTimeFormat { get; set; }

        /// <summary>
        /// how the dates show
        /// </summary>
        public DateTimePickerFormat DateTimeFormat { get; set; } = DateTimePickerFormat.Long;

        /// <summary>
        /// whether the cells show a drop down button (the stand-in shows none)
        /// </summary>
        public bool ShowDropDownButton { get; set; } = true;
        #endregion

        #region internal method(s)
        internal override object GetValue(Cell cell)
        {
            if (!(cell.Data is DateTime))
            {
                return cell.Text;
            }

            switch (this.DateTimeFormat)
            {
                case DateTimePickerFormat.Custom:
                    return ((DateTime)cell.Data).ToString(this.CustomDateTimeFormat);
                case DateTimePickerFormat.Time:
                    return ((DateTime)cell.Data).ToString("T");
                case DateTimePickerFormat.Short:
                    return ((DateTime)cell.Data).ToString("d");
                default:
                    return ((DateTime)cell.Data).ToString("D");
            }
        }
        #endregion
    }
}
