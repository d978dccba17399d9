// Stand-in for XPTable: one row of a table model, made of cells.
namespace XPTable.Models
{
    public class Row
    {
        #region constructor(s)
        public Row(Cell[] cells)
        {
            this.Cells = new CellCollection(cells);
            foreach (Cell cell in cells)
            {
                cell.Row = this;
            }
        }
        #endregion

        #region propertie(s)
        /// <summary>
        /// the cells of the row
        /// </summary>
        public CellCollection Cells { get; private set; }

        /// <summary>
        /// the model that holds the row
        /// </summary>
        internal TableModel TableModel { get; set; }
        #endregion

        #region internal method(s)
        internal void OnCellChanged(Cell cell)
        {
            if (this.TableModel != null && this.TableModel.Table != null)
            {
                this.TableModel.Table.RefreshCell(this, cell);
            }
        }
        #endregion
    }
}
