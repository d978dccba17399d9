// Stand-in for XPTable: the table control; it shows its models through a DataGridView and raises CellMouseDown.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using XPTable.Events;

namespace XPTable.Models
{
    public class Table : Control, ISupportInitialize
    {
        #region variable(s)
        private readonly DataGridView grid;
        private ColumnModel columnModel;
        private TableModel tableModel;
        private Column[] shownColumns = new Column[0];
        private bool initializing;
        private int updating;
        #endregion

        #region constructor(s)
        public Table()
        {
            // This stub shows its rows through a DataGridView that it holds, whereas XPTable's
            // Table paints its rows itself.
            this.grid = new DataGridView();
            this.grid.Dock = DockStyle.Fill;
            this.grid.ReadOnly = true;
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.MultiSelect = false;
            this.grid.RowHeadersVisible = false;
            this.grid.BackgroundColor = SystemColors.Window;
            this.grid.CellMouseDown += this.Grid_CellMouseDown;
            this.Controls.Add(this.grid);
        }
        #endregion

        #region event(s)
        /// <summary>
        /// raised when a mouse button goes down over a cell
        /// </summary>
        public event CellMouseEventHandler CellMouseDown;
        #endregion

        #region propertie(s)
        /// <summary>
        /// the columns the table shows
        /// </summary>
        public ColumnModel ColumnModel
        {
            get { return this.columnModel; }
            set
            {
                this.columnModel = value;
                this.RefreshRows();
            }
        }

        /// <summary>
        /// the rows the table shows
        /// </summary>
        public TableModel TableModel
        {
            get { return this.tableModel; }
            set
            {
                if (this.tableModel != null)
                {
                    this.tableModel.Table = null;
                }

                this.tableModel = value;
                if (this.tableModel != null)
                {
                    this.tableModel.Table = this;
                }

                this.RefreshRows();
            }
        }

        public Color AlternatingRowColor
        {
            get { return this.grid.AlternatingRowsDefaultCellStyle.BackColor; }
            set { this.grid.AlternatingRowsDefaultCellStyle.BackColor = value; }
        }

        public bool FullRowSelect
        {
            get { return this.grid.SelectionMode == DataGridViewSelectionMode.FullRowSelect; }
            set { this.grid.SelectionMode = value ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect; }
        }

        public Color SelectionBackColor
        {
            get { return this.grid.DefaultCellStyle.SelectionBackColor; }
            set { this.grid.DefaultCellStyle.SelectionBackColor = value; }
        }

        public Color SelectionForeColor
        {
            get { return this.grid.DefaultCellStyle.SelectionForeColor; }
            set { this.grid.DefaultCellStyle.SelectionForeColor = value; }
        }
        #endregion

        #region method(s)
        /// <summary>
        /// stops showing model changes until EndUpdate
        /// </summary>
        public void BeginUpdate()
        {
            this.updating++;
        }

        /// <summary>
        /// shows the models again, as they are now
        /// </summary>
        public void EndUpdate()
        {
            if (this.updating > 0)
            {
                this.updating--;
            }

            this.RefreshRows();
        }

        public void BeginInit()
        {
            this.initializing = true;
        }

        public void EndInit()
        {
            this.initializing = false;
            this.RefreshRows();
        }
        #endregion

        #region internal method(s)
        /// <summary>
        /// shows all the rows of the model (taken on the calling thread, shown on the grid's)
        /// </summary>
        internal void RefreshRows()
        {
            if (this.initializing || this.updating > 0 || this.columnModel == null || this.tableModel == null)
            {
                return;
            }

            Column[] columns = this.columnModel.Columns.ToArray();
            List<object[]> values = new List<object[]>();
            foreach (Row row in this.tableModel.Rows)
            {
                object[] rowValues = new object[columns.Length];
                for (int i = 0; i < columns.Length && i < row.Cells.Count; i++)
                {
                    rowValues[i] = columns[i].GetValue(row.Cells[i]);
                }

                values.Add(rowValues);
            }

            this.RunOnGridThread(() => this.ShowRows(columns, values));
        }

        /// <summary>
        /// shows one changed cell of the model
        /// </summary>
        internal void RefreshCell(Row row, Cell cell)
        {
            if (this.initializing || this.updating > 0 || this.tableModel == null)
            {
                return;
            }

            int rowIndex = this.tableModel.Rows.IndexOf(row);
            int columnIndex = row.Cells.IndexOf(cell);
            Column[] columns = this.shownColumns;
            if (rowIndex < 0 || columnIndex < 0 || columnIndex >= columns.Length)
            {
                return;
            }

            object value = columns[columnIndex].GetValue(cell);
            this.RunOnGridThread(() =>
            {
                if (rowIndex < this.grid.Rows.Count)
                {
                    this.grid.Rows[rowIndex].Cells[columnIndex].Value = value;
                }
            });
        }
        #endregion

        #region private method(s)
        /// <summary>
        /// runs the action on the thread of the grid's window (the caller's when there is no window yet)
        /// </summary>
        private void RunOnGridThread(MethodInvoker action)
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }

            Control control = this;
            while (control != null && !control.IsHandleCreated)
            {
                control = control.Parent;
            }

            if (control != null && control.InvokeRequired)
            {
                control.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void ShowRows(Column[] columns, List<object[]> values)
        {
            if (this.grid.IsDisposed)
            {
                return;
            }

            if (this.shownColumns.Length != columns.Length)
            {
                this.grid.Columns.Clear();
                foreach (Column column in columns)
                {
                    this.grid.Columns.Add(column.CreateGridColumn());
                }

                this.shownColumns = columns;
            }

            this.grid.Rows.Clear();
            foreach (object[] rowValues in values)
            {
                this.grid.Rows.Add(rowValues);
            }
        }

        private void Grid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || this.tableModel == null || e.RowIndex >= this.tableModel.Rows.Count)
            {
                return;
            }

            Row row = this.tableModel.Rows[e.RowIndex];
            if (e.Button == MouseButtons.Left && this.shownColumns[e.ColumnIndex] is CheckBoxColumn && e.ColumnIndex < row.Cells.Count)
            {
                row.Cells[e.ColumnIndex].Checked = !row.Cells[e.ColumnIndex].Checked;
            }

            if (this.CellMouseDown != null)
            {
                this.CellMouseDown(this, new CellMouseEventArgs(e, e.RowIndex));
            }
        }
        #endregion
    }
}
