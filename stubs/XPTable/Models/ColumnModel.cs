// Stand-in for XPTable: the columns a table shows.
namespace XPTable.Models
{
    public class ColumnModel
    {
        #region constructor(s)
        public ColumnModel()
        {
            this.Columns = new ColumnCollection();
        }
        #endregion

        #region propertie(s)
        /// <summary>
        /// the columns of the model
        /// </summary>
        public ColumnCollection Columns { get; private set; }
        #endregion
    }
}
