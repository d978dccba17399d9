// Stand-in for the QualaTra platform (host): its data-field databases (one SQLite file each) and the ticker list builder.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using QualaTra.Structs;

namespace QualaTra.DataManipulation
{
    public enum DatabaseType
    {
        DAILY
    }

    public enum DatabaseFieldType
    {
        REAL
    }

    public class DatabaseFieldInfo
    {
        public DatabaseFieldInfo(string name, DatabaseFieldType type)
        {
            this.Name = name;
            this.Type = type;
        }

        public string Name { get; private set; }
        public DatabaseFieldType Type { get; private set; }
    }

    public class DatabaseHeader
    {
        private DatabaseHeader(string databaseName, DatabaseType type)
        {
            this.DatabaseName = databaseName;
            this.Type = type;
        }

        public string DatabaseName { get; private set; }
        public DatabaseType Type { get; private set; }

        public static DatabaseHeader CreateDatabaseHeader(string databaseName, DatabaseType type)
        {
            return new DatabaseHeader(databaseName, type);
        }
    }

    /// <summary>the values of a database for one ticker: per field, per date (day)</summary>
    public class DatabaseFields
    {
        private readonly Dictionary<string, SortedDictionary<DateTime, object>> fields = new Dictionary<string, SortedDictionary<DateTime, object>>();

        public DatabaseFields(DatabaseHeader header)
        {
            this.Header = header;
        }

        public DatabaseHeader Header { get; private set; }

        public string Ticker { get; internal set; }

        public IEnumerable<string> FieldNames
        {
            get { return this.fields.Keys; }
        }

        /// <summary>sets values[i] at dates[i] (by day); an existing value is kept unless isReplace</summary>
        public void UpdateFieldData(string fieldName, DateTime[] dates, object[] values, bool isReplace)
        {
            SortedDictionary<DateTime, object> data = this.GetFieldData(fieldName);
            for (int i = 0; i < dates.Length; i++)
            {
                if (isReplace || !data.ContainsKey(dates[i].Date))
                    data[dates[i].Date] = values[i];
            }
        }

        /// <summary>the values of a field by date</summary>
        public SortedDictionary<DateTime, object> GetFieldData(string fieldName)
        {
            SortedDictionary<DateTime, object> data;
            if (!this.fields.TryGetValue(fieldName, out data))
                this.fields[fieldName] = data = new SortedDictionary<DateTime, object>();
            return data;
        }
    }

    /// <summary>
    /// databases in Databases/&lt;name&gt;.db under the data folder: table header(name, type),
    /// table data(ticker, date 'yyyy-MM-dd', one REAL column per field)
    /// </summary>
    public static class TableDatabase
    {
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>the header of an existing database, null when there is none</summary>
        public static DatabaseHeader GetDatabaseHeader(string databaseName)
        {
            if (!File.Exists(FileOf(databaseName)))
                return null;
            using (SQLiteConnection cnn = Open(databaseName))
            using (SQLiteCommand command = new SQLiteCommand("SELECT type FROM header", cnn))
                return DatabaseHeader.CreateDatabaseHeader(databaseName, (DatabaseType)Enum.Parse(typeof(DatabaseType), (string)command.ExecuteScalar()));
        }

        /// <summary>creates the database of fields.Header (replacing an existing one when isReplace); (success, message)</summary>
        public static KeyValuePair<bool, string> CreateDatabase(DatabaseFields fields, bool isReplace)
        {
            string name = fields.Header.DatabaseName;
            if (File.Exists(FileOf(name)))
            {
                if (!isReplace)
                    return new KeyValuePair<bool, string>(false, "Database " + name + " exists");
                RemoveDatabase(fields.Header, false);
            }
            try
            {
                using (SQLiteConnection cnn = Open(name))
                {
                    Execute(cnn, "CREATE TABLE header (name TEXT, type TEXT)");
                    Execute(cnn, "INSERT INTO header VALUES (@p0, @p1)", name, fields.Header.Type.ToString());
                    Execute(cnn, "CREATE TABLE data (ticker TEXT NOT NULL, date TEXT NOT NULL, PRIMARY KEY (ticker, date))");
                }
                return new KeyValuePair<bool, string>(true, string.Empty);
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.ERROR, ex);
                return new KeyValuePair<bool, string>(false, ex.Message);
            }
        }

        /// <summary>the fields of a database, null when there is none</summary>
        public static List<DatabaseFieldInfo> GetFields(string databaseName)
        {
            if (!File.Exists(FileOf(databaseName)))
                return null;
            List<DatabaseFieldInfo> result = new List<DatabaseFieldInfo>();
            using (SQLiteConnection cnn = Open(databaseName))
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA table_info(data)", cnn))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    string column = Convert.ToString(reader["name"]);
                    if (column != "ticker" && column != "date")
                        result.Add(new DatabaseFieldInfo(column, DatabaseFieldType.REAL));
                }
            }
            return result;
        }

        /// <summary>adds a field (the flag is not used by the stand-in)</summary>
        public static bool AddFieldInDatabase(DatabaseHeader header, string fieldName, DatabaseFieldType type, bool isNotify)
        {
            try
            {
                using (SQLiteConnection cnn = Open(header.DatabaseName))
                    Execute(cnn, "ALTER TABLE data ADD COLUMN " + Quote(fieldName) + " " + type);
                return true;
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.ERROR, ex);
                return false;
            }
        }

        /// <summary>an open connection to the database (the flag is not used by the stand-in)</summary>
        public static SQLiteConnection OpenConnection(DatabaseHeader header, bool isWrite)
        {
            return Open(header.DatabaseName);
        }

        public static DatabaseFields ReadInDatabase(SQLiteConnection cnn, DatabaseHeader header, string ticker)
        {
            DatabaseFields fields = new DatabaseFields(header);
            fields.Ticker = ticker;
            using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM data WHERE ticker = @p0", cnn))
            {
                command.Parameters.AddWithValue("@p0", ticker);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DateTime date = DateTime.ParseExact(reader.GetString(1), DateFormat, CultureInfo.InvariantCulture);
                        for (int i = 2; i < reader.FieldCount; i++)
                        {
                            if (!reader.IsDBNull(i))
                                fields.UpdateFieldData(reader.GetName(i), new[] { date }, new[] { reader.GetValue(i) }, true);
                        }
                    }
                }
            }
            return fields;
        }

        /// <summary>writes the values of fieldName (every field when null) for the ticker; beforeClearMode first clears the ticker's values of those fields</summary>
        public static bool InsertInDatabase(SQLiteConnection cnn, DatabaseFields fields, bool tickerUseTransaction, string ticker, string fieldName, bool beforeClearMode)
        {
            List<string> names = fieldName != null ? new List<string> { fieldName } : fields.FieldNames.ToList();
            SQLiteTransaction transaction = tickerUseTransaction ? cnn.BeginTransaction() : null;
            try
            {
                foreach (string name in names)
                {
                    if (beforeClearMode)
                        Execute(cnn, "UPDATE data SET " + Quote(name) + " = NULL WHERE ticker = @p0", ticker);
                    foreach (KeyValuePair<DateTime, object> value in fields.GetFieldData(name))
                    {
                        string date = value.Key.ToString(DateFormat, CultureInfo.InvariantCulture);
                        Execute(cnn, "INSERT OR IGNORE INTO data (ticker, date) VALUES (@p0, @p1)", ticker, date);
                        Execute(cnn, "UPDATE data SET " + Quote(name) + " = @p2 WHERE ticker = @p0 AND date = @p1", ticker, date, value.Value);
                    }
                }
                if (transaction != null)
                    transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.ERROR, ex);
                if (transaction != null)
                    transaction.Rollback();
                return false;
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }
        }

        /// <summary>deletes the database (the flag is not used by the stand-in)</summary>
        public static bool RemoveDatabase(DatabaseHeader header, bool isNotify)
        {
            SQLiteConnection.ClearAllPools();
            string path = FileOf(header.DatabaseName);
            if (!File.Exists(path))
                return false;
            File.Delete(path);
            return true;
        }

        #region Private Methods
        private static string FileOf(string databaseName)
        {
            return Storage.PathOf("Databases", databaseName + ".db");
        }

        private static SQLiteConnection Open(string databaseName)
        {
            SQLiteConnection cnn = new SQLiteConnection("Data Source=" + FileOf(databaseName));
            cnn.Open();
            return cnn;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static void Execute(SQLiteConnection cnn, string sql, params object[] values)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, cnn))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }
        #endregion
    }

    public static class TickerDataBuilder
    {
        public static void AddTickerList(List<string> tickers)
        {
            TickerManagement.AddTickers(tickers);
        }
    }
}
