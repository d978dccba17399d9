// Stand-in for XPTable: the columns of a column model.
using System.Collections.Generic;

namespace XPTable.Models
{
    public class ColumnCollection
    {
        #region variable(s)
        private readonly List<Column> columns = new List<Column>();
        #endregion

        #region method(s)
        /// <summary>
        /// This stub offers only AddRange, while XPTable's ColumnCollection also has Add for a
        /// single column.
        /// </summary>
        public void AddRange(Column[] columns)
        {
            this.columns.AddRange(columns);
        }

        internal Column[] ToArray()
        {
            return this.columns.ToArray();
        }
        #endregion
    }
}
