// Stand-in for XPTable: the rows a table shows.
namespace XPTable.Models
{
    public class TableModel
    {
        #region constructor(s)
        public TableModel()
        {
            this.Rows = new RowCollection(this);
        }
        #endregion

        #region propertie(s)
        /// <summary>
        /// the rows of the model
        /// </summary>
        public RowCollection Rows { get; private set; }

        /// <summary>
        /// the table that shows the model
        /// </summary>
        internal Table Table { get; set; }
        #endregion

        #region internal method(s)
        internal void OnRowsChanged()
        {
            if (this.Table != null)
            {
                this.Table.RefreshRows();
            }
        }
        #endregion
    }
}
