// Stand-in for XPTable: the cells of a row.
using System.Collections.Generic;

namespace XPTable.Models
{
    public class CellCollection
    {
        #region variable(s)
        private readonly List<Cell> cells;
        #endregion

        #region constructor(s)
        internal CellCollection(IEnumerable<Cell> cells)
        {
            this.cells = new List<Cell>(cells);
        }
        #endregion

        #region propertie(s)
        public Cell this[int index]
        {
            get { return this.cells[index]; }
        }

        /// <summary>
        /// Count is internal in this stub, while XPTable's CellCollection exposes a public Count.
        /// </summary>
        internal int Count
        {
            get { return this.cells.Count; }
        }
        #endregion

        #region internal method(s)
        internal int IndexOf(Cell cell)
        {
            return this.cells.IndexOf(cell);
        }
        #endregion
    }
}
