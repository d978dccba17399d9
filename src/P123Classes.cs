/*
 * Plain data holders for downloaded P123 values and fund factor lists. A progress event argument
 * lets a handler request cancellation, downloaded values keyed by string carry a header of date
 * and item, and categories group named factors that each have a description and a direction. The
 * dictionary and item passed in are stored as given, not copied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QualaTra.P123;

namespace QualaTra.P123
{
    public class AddToDataTableProgressEventArgs : EventArgs
    {
        public AddToDataTableProgressEventArgs(string symbol, bool isErrors)
        {
            _symbol = symbol;
            _isErrors = isErrors;
        }

        private string _symbol;
        private bool _isErrors;
        /// <summary>
        /// Starts false and changes only through the setter, so a handler can pass a cancel request
        /// back to the code that raised the event.
        /// </summary>
        private bool _isCancel;

        public string Symbol
        {
            get { return _symbol; }
        }

        public bool IsErrors
        {
            get { return _isErrors; }
        }

        public bool IsCancel
        {
            get { return _isCancel; }
            set { _isCancel = value; }
        }
    }

    public class DownloadedContent
    {
        public Dictionary<string, double> content;
        public DownloadedContentHeader header;

        public DownloadedContent(Dictionary<string, double> content1, DateTime date1, P123Item item)
        {
            content = content1;
            // The header is always built here from the date and item, so every content object has
            // one.
            header = new DownloadedContentHeader(date1, item);
        }
    }

    public class DownloadedContentHeader
    {
        public DateTime date;
        public P123Item item;

        public DownloadedContentHeader(DateTime date1, P123Item item1)
        {
            date = date1;
            item = item1;
        }
    }

    public class FundCategory
    {
        public string name;
        public List<FundFactor> List;

        public FundCategory(string name1)
        {
            name = name1;
            List = new List<FundFactor>();            
        }

        /// <summary>
        /// Appends without checking for duplicate names, so the list keeps call order and may hold
        /// repeats.
        /// </summary>
        public void Add(string name, string desc, int direction)
        {
            List.Add(new FundFactor(name, desc, direction));
        }

        public override string ToString()
        {
            return this.name;
        }
    }

    public class FundFactor
    {
        public string name;
        public string desc;
        public int direction;

        public FundFactor(string name1, string desc1, int direction1)
        {
            name = name1;
            desc = desc1;
            direction = direction1;
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
