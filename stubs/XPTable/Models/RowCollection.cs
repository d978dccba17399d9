// Stand-in for XPTable: the rows of a table model; adding or clearing shows in the table.
using System.Collections;
using System.Collections.Generic;

namespace XPTable.Models
{
    public class RowCollection : IEnumerable<Row>
    {
        #region variable(s)
        private readonly TableModel owner;
        private readonly List<Row> rows = new List<Row>();
        #endregion

        #region constructor(s)
        internal RowCollection(TableModel owner)
        {
            this.owner = owner;
        }
        #endregion

        #region propertie(s)
        public Row this[int index]
        {
            get { return this.rows[index]; }
        }

        /// <summary>
        /// Count and IndexOf are internal in this stub, whereas XPTable's RowCollection, a
        /// CollectionBase, makes both public.
        /// </summary>
        internal int Count
        {
            get { return this.rows.Count; }
        }
        #endregion

        #region method(s)
        public void Add(Row row)
        {
            row.TableModel = this.owner;
            this.rows.Add(row);
            this.owner.OnRowsChanged();
        }

        public void Clear()
        {
            foreach (Row row in this.rows)
            {
                row.TableModel = null;
            }

            this.rows.Clear();
            this.owner.OnRowsChanged();
        }

        public IEnumerator<Row> GetEnumerator()
        {
            return this.rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal int IndexOf(Row row)
        {
            return this.rows.IndexOf(row);
        }
        #endregion
    }
}
