// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe), which is not served here.
// It carries only the members the project calls and hands each call on to System.Data.SQLite,
// turning the SQL Server Compact dialect the project's SQL uses into SQLite's at execution time.
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to one database file. Like SQL Server Compact, opening a file that does not
    /// exist fails; SqlCeEngine.CreateDatabase makes it. Write-ahead logging lets a reader the
    /// code leaves open stand beside a writer, as SQL Server Compact allows.
    /// </summary>
    public class SqlCeConnection : IDisposable
    {
        internal readonly SQLiteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            Inner = new SQLiteConnection("Data Source=" + SqlCeEngine.FilePath(connectionString) + ";FailIfMissing=True;Journal Mode=Wal");
        }

        public ConnectionState State { get { return Inner.State; } }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(null, this);
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>
    /// Creates the database file named by a SQL Server Compact connection string.
    /// </summary>
    public class SqlCeEngine : IDisposable
    {
        private readonly string path;

        public SqlCeEngine(string connectionString)
        {
            path = FilePath(connectionString);
        }

        public void CreateDatabase()
        {
            if (File.Exists(path))
            {
                throw new SqlCeException("The database file already exists: " + path);
            }
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            SQLiteConnection.CreateFile(path);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The "Data Source" of a connection string, with Windows separators turned into this
        /// system's. Password and the other keys have no meaning for SQLite and are left out.
        /// </summary>
        internal static string FilePath(string connectionString)
        {
            foreach (string part in (connectionString ?? string.Empty).Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(eq + 1).Trim().Trim('"').Replace('\\', Path.DirectorySeparatorChar);
                }
            }
            throw new SqlCeException("The connection string names no Data Source.");
        }
    }

    public class SqlCeException : Exception
    {
        internal SqlCeException(string message) : base(message)
        {
        }
    }

    public class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, SqlDbType dbType, int size)
        {
            ParameterName = parameterName;
        }

        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        internal string ParameterName { get; }

        public object Value { get; set; }
    }

    public class SqlCeParameterCollection : List<SqlCeParameter>
    {
        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            SqlCeParameter parameter = new SqlCeParameter(parameterName, value);
            Add(parameter);
            return parameter;
        }
    }

    /// <summary>
    /// One SQL statement in SQL Server Compact's dialect, run by SQLite.
    /// </summary>
    public class SqlCeCommand : IDisposable
    {
        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        internal SqlCeConnection Connection { get; }

        public SqlCeParameterCollection Parameters { get; } = new SqlCeParameterCollection();

        public int ExecuteNonQuery()
        {
            using (SQLiteCommand command = Build())
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// SQL Server Compact gives COUNT(*) and int columns as Int32, where SQLite gives Int64.
        /// </summary>
        public object ExecuteScalar()
        {
            using (SQLiteCommand command = Build())
            {
                object value = command.ExecuteScalar();
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                {
                    return (int)(long)value;
                }
                return value;
            }
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(Build());
        }

        public void Dispose()
        {
        }

        internal SQLiteCommand Build()
        {
            SQLiteCommand command = new SQLiteCommand(Translate(CommandText), Connection.Inner);
            foreach (SqlCeParameter parameter in Parameters)
            {
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        private static readonly Regex Convert120 = new Regex(@"convert\s*\(\s*nvarchar\s*\(\s*(\d+)\s*\)\s*,\s*((?:'[^']*'|[^,()])+?)\s*,\s*120\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex SchemaColumns = new Regex(@"FROM\s+INFORMATION_SCHEMA\.COLUMNS\s+WHERE\s+TABLE_NAME\s*=\s*(@\w+)\s+AND\s+COLUMN_NAME\s*=\s*(@\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex Identity = new Regex(@"\b(?:int|bigint)\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*(?:NOT\s+NULL\s*)?PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+)TOP\s*\(?\s*(@?\w+)\s*\)?\s+(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Turns the SQL Server Compact forms the project's SQL uses into SQLite's: style-120
        /// date text, the column catalogue, identity keys and TOP.
        /// </summary>
        internal static string Translate(string sql)
        {
            sql = Convert120.Replace(sql, "substr($2, 1, $1)");
            sql = SchemaColumns.Replace(sql, "FROM pragma_table_info($1) WHERE name = $2");
            sql = Identity.Replace(sql, "INTEGER PRIMARY KEY AUTOINCREMENT");
            return Top.Replace(sql, "$1$3 LIMIT $2");
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        private readonly SQLiteCommand command;
        private readonly SQLiteDataReader reader;

        internal SqlCeDataReader(SQLiteCommand command)
        {
            this.command = command;
            reader = command.ExecuteReader();
        }

        public object this[string name] { get { return reader[name]; } }

        public object this[int ordinal] { get { return reader[ordinal]; } }

        public bool Read()
        {
            return reader.Read();
        }

        public void Dispose()
        {
            reader.Dispose();
            command.Dispose();
        }
    }

    public class SqlCeDataAdapter : IDisposable
    {
        public SqlCeCommand SelectCommand { get; set; }

        /// <summary>
        /// Like a data adapter, opens a closed connection for the query and closes it again.
        /// </summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            SqlCeConnection connection = SelectCommand.Connection;
            bool wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed)
            {
                connection.Open();
            }
            try
            {
                int before = table.Rows.Count;
                using (SQLiteCommand command = SelectCommand.Build())
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table.Rows.Count - before;
            }
            finally
            {
                if (wasClosed)
                {
                    connection.Close();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
