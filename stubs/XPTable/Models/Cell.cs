// Stand-in for XPTable: one cell of a row, with its text, its data and its check state.
namespace XPTable.Models
{
    public class Cell
    {
        #region variable(s)
        private bool check;
        #endregion

        #region constructor(s)
        public Cell() : this((string)null, (object)null)
        {
        }

        public Cell(string text) : this(text, (object)null)
        {
        }

        public Cell(object data) : this((string)null, data)
        {
        }

        /// <summary>
        /// Only constructors set Text and Data here; XPTable's Cell gives both public setters.
        /// </summary>
        public Cell(string text, object data)
        {
            this.Text = text;
            this.Data = data;
        }

        public Cell(string text, bool check)
        {
            this.Text = text;
            this.check = check;
        }
        #endregion

        #region propertie(s)
        /// <summary>
        /// the text of the cell
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// the data the cell holds
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// whether the cell is checked; the table shows the change
        /// </summary>
        public bool Checked
        {
            get { return this.check; }
            set
            {
                this.check = value;
                if (this.Row != null)
                {
                    this.Row.OnCellChanged(this);
                }
            }
        }

        /// <summary>
        /// the row that holds the cell
        /// </summary>
        internal Row Row { get; set; }
        #endregion
    }
}
