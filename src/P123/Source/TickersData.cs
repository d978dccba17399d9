/*
 * Collects downloaded values in memory, keyed by ticker and calendar day, then writes them into a
 * daily SQLite-backed table database named after FieldName. The indexers read and write the nested
 * ticker, date and value map, and they move every date to midnight so that any time on the same
 * day shares one key. AddToDataTable makes sure the database and its field exist and may register
 * unknown tickers. It then inserts each ticker's series inside one transaction and raises
 * AddToDataTableProgress for every ticker and once at the end. Tickers that were committed are
 * announced through Management.
 */
using System;
using System.Collections.Generic;
using QualaTra.Structs;
using QualaTra.DataManipulation;
using System.Reflection;

namespace QualaTra.P123
{
    public class TickersData
    {
        /// <summary>
        /// Raised once per ticker with the ticker name and an error flag, then once more with a
        /// null ticker when the run ends or fails. Handlers stop the run by setting IsCancel on a
        /// per-ticker event.
        /// </summary>
        public event AddToDataTableProgressEventHandler AddToDataTableProgress;
        /// <summary>
        /// Null until FieldName is set. AddToDataTable calls Trim on it before its try block, so
        /// FieldName must be assigned first.
        /// </summary>
        private string fieldname = null;
        private DateTime lastDownloadedDate;
        /// <summary>
        /// Maps each ticker name to a map of midnight dates and values. Keys are unique, so writing
        /// the same ticker and day again overwrites the earlier value.
        /// </summary>
        private Dictionary<string, Dictionary<DateTime, float>> tickers;

        #region Public Methods
        public TickersData()
        {
            this.tickers = new Dictionary<string, Dictionary<DateTime, float>>();            
        }

        public string FieldName
        {
            get
            {
                return this.fieldname;
            }
            set
            {
                this.fieldname = value;
                // Assigning null stores "P123" instead, so the field name is never null after any
                // set.
                if (this.fieldname == null)
                    this.fieldname = "P123";
            }
        }

        public DateTime LastDownloadedDate
        {
            get 
            {
                return this.lastDownloadedDate;
            }
            set 
            {
                this.lastDownloadedDate = value;
            }
        }

        public int Count
        {
            get
            {
                return this.tickers.Count;
            }
        }

        /// <summary>
        /// For a known ticker this returns the stored per-day map itself, so changes to it change
        /// this object. An unknown ticker, or a null name through the catch, gets a new empty map
        /// that is not stored.
        /// </summary>
        public Dictionary<DateTime, float> this[string tickerName]
        {
            get
            {
                try{
                Dictionary<DateTime, float> data = new Dictionary<DateTime, float>();
                if (this.tickers.TryGetValue(tickerName, out data))
                    return data;
                return new Dictionary<DateTime, float>();
                }
                catch(Exception){}
                return new Dictionary<DateTime, float>();
            }
        }

        /// <summary>
        /// Looks up by calendar day only, so a time of 14:30 reads that day's midnight entry. An
        /// unknown ticker returns 0. A known ticker without that day throws KeyNotFoundException,
        /// which is logged and also returns 0.
        /// </summary>
        public float this[string tickerName, DateTime date]
        {
            get
            {
                try
                {
                    Dictionary<DateTime, float> data = new Dictionary<DateTime, float>();
                    if (this.tickers.TryGetValue(tickerName, out data))
                        return data[new DateTime(date.Year, date.Month, date.Day)];
                    return 0.0f;
                }
                catch (Exception ex) 
                {
                    General.WriteException(LogLevel.ERROR, ex);
                    return 0.0f; 
                }
            }
            // The setter uses the same midnight key, so two writes on one day at different times
            // replace each other. A new ticker gets its own map holding this single value.
            set
            {
                try
                {
                    Dictionary<DateTime, float> data = new Dictionary<DateTime, float>();
                    if (this.tickers.TryGetValue(tickerName, out data))
                    {
                        DateTime key = new DateTime(date.Year, date.Month, date.Day);

                        if (data.ContainsKey(key))
                            data[key] = value;
                        else
                            data.Add(key, value);

                        this.tickers[tickerName] = data;
                    }
                    else
                    {
                        Dictionary<DateTime, float> temp = new Dictionary<DateTime, float>();
                        temp.Add(new DateTime(date.Year, date.Month, date.Day), value);
                        this.tickers.Add(tickerName, temp);
                    }
                }
                catch (Exception ex) 
                {
                    General.WriteException(LogLevel.ERROR, ex);
                }
            }
        }

        /// <summary>
        /// Empties every ticker but leaves FieldName and LastDownloadedDate as they are.
        /// </summary>
        internal void ClearTickers()
        {
            if (this.tickers == null)
                return;

            this.tickers.Clear();
        }

        public void AddToDataTable()
        {
            // A whitespace-only name is logged and nothing is written. No progress event is raised
            // in this case.
            if (this.fieldname.Trim() == string.Empty)
            {
                General.WriteLine(LogType.SYSTEM, LogLevel.ERROR, "field name is empty");
                return;
            }

            List<string> tickersAdded = new List<string>();
            DatabaseHeader tableHeader = null;
            try
            {
                // Find the database for P123
                tableHeader = TableDatabase.GetDatabaseHeader(this.fieldname);
                if (tableHeader == null)
                {
                    // A missing database is created as a DAILY database named after the field and
                    // then read back. If it still cannot be found, the method logs and returns
                    // without raising any event, and the finally block sends no notification
                    // because the header is null.
                    TableDatabase.CreateDatabase(new DatabaseFields(DatabaseHeader.CreateDatabaseHeader(this.fieldname, DatabaseType.DAILY)), false);
                    tableHeader = TableDatabase.GetDatabaseHeader(this.fieldname);
                }

                if (tableHeader == null)
                {
                    General.WriteLine(LogType.DATABASE, LogLevel.INFO, "Could not create tickers database for " + this.fieldname);
                    return;
                }

                // add missing data-field
                bool isdatafieldexisting = false;
                // A null field list counts as having no fields, so the REAL field named FieldName
                // is then added.
                if (TableDatabase.GetFields(tableHeader.DatabaseName) != null)
                {
                    foreach (DatabaseFieldInfo field in TableDatabase.GetFields(tableHeader.DatabaseName))
                    {
                        if (field.Name == this.fieldname)
                            isdatafieldexisting = true;
                    }
                }

                if (!isdatafieldexisting)
                    TableDatabase.AddFieldInDatabase(tableHeader, this.fieldname, DatabaseFieldType.REAL, false);

                // add the data in the database
                using (System.Data.SQLite.SQLiteConnection cnn = TableDatabase.OpenConnection(tableHeader, true))
                {
                    using (System.Data.SQLite.SQLiteTransaction transaction = cnn.BeginTransaction())
                    {
                        int count = 0;
                        List<string> tickersInserted = new List<string>();
                        
                        // add tickers if needed
                        if (P123.Data.IsAddTickers)
                        {
                            // When P123.Data.IsAddTickers is set, tickers unknown to
                            // TickerManagement are collected and registered in one call before any
                            // rows are written.
                            List<string> missingTickers = new List<string>();
                            foreach (string ticker in this.tickers.Keys)
                            {
                                if (TickerManagement.IsTickerExist(ticker) == false)
                                    missingTickers.Add(ticker);
                            }
                            TickerDataBuilder.AddTickerList(missingTickers);
                        }

                        foreach (string ticker in this.tickers.Keys)
                        {
                            try
                            {
                                // Existing rows for the ticker are read on the same connection.
                                // The in-memory days and values, with each float widened to
                                // double, are then passed to UpdateFieldData before the rows are
                                // written back.
                                DatabaseFields fields = TableDatabase.ReadInDatabase(cnn, tableHeader, ticker);
                                System.Collections.Generic.List<DateTime> dates = new System.Collections.Generic.List<DateTime>();

                                System.Collections.Generic.List<object> data = new System.Collections.Generic.List<object>();
                                foreach (DateTime s in this.tickers[ticker].Keys)
                                {
                                    dates.Add(s);
                                    data.Add((double)this.tickers[ticker][s]);
                                }
                                fields.UpdateFieldData(fieldname, dates.ToArray(), data.ToArray(), true);

                                // Success and failure of the insert raise the same arguments with
                                // the error flag false. Only a success adds the ticker to
                                // tickersInserted.
                                AddToDataTableProgressEventArgs e1 = new AddToDataTableProgressEventArgs(ticker, false);
                                if (TableDatabase.InsertInDatabase(cnn, fields, tickerUseTransaction: false, ticker: ticker, fieldName: fieldname, beforeClearMode: false) == true)
                                {
                                    count++;
                                    tickersInserted.Add(ticker);
                                    if (this.AddToDataTableProgress != null)
                                        this.AddToDataTableProgress(this, e1);
                                }
                                else
                                {
                                    if (this.AddToDataTableProgress != null)
                                        this.AddToDataTableProgress(this, e1);
                                }

                                // Cancelling returns before Commit, so the transaction is disposed
                                // uncommitted and rolled back, and no final event is raised. The
                                // finally block still notifies, but with an empty ticker list.
                                if (e1.IsCancel)
                                    return;
                            }
                            catch (Exception ex)
                            {
                                // A failure on one ticker is logged and reported with the error
                                // flag set. The loop then moves on to the next ticker unless the
                                // handler cancels.
                                AddToDataTableProgressEventArgs e2 = new AddToDataTableProgressEventArgs(ticker, true);

                                General.WriteException(LogLevel.ERROR, ex);
                                if (this.AddToDataTableProgress != null)
                                    this.AddToDataTableProgress(this, e2);

                                if (e2.IsCancel)
                                    return;
                            }
                        }                        

                        // A single commit covers all tickers. Only after it are the inserted names
                        // copied to tickersAdded, so the notification lists only committed
                        // tickers.
                        transaction.Commit();
                        tickersAdded.AddRange(tickersInserted);
                    }
                }

                if (this.AddToDataTableProgress != null)
                {
                    // A null ticker with the error flag clear signals that the whole run has
                    // finished.
                    AddToDataTableProgressEventArgs e = new AddToDataTableProgressEventArgs(null, false);
                    
                    this.AddToDataTableProgress(this, e);
                }
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.ERROR, ex);
                if (this.AddToDataTableProgress != null)
                {
                    // A null ticker with the error flag set reports a failure that happened
                    // outside the per-ticker handling.
                    AddToDataTableProgressEventArgs e = new AddToDataTableProgressEventArgs(null, true);
                    
                    this.AddToDataTableProgress(this, e);
                }
            }
            finally
            {
                // Runs on success, cancel and failure alike, whenever a header was obtained. The
                // single list entry joins the database name and the field name with a space.
                if (tableHeader != null)
                    Management.NotifyNewDataForListOfTickers(new List<string>(new string[] { tableHeader.DatabaseName + " " + this.fieldname }),
                                        tickersAdded);
            }
        }
        #endregion
    }
}
