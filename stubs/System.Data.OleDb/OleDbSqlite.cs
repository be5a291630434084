// Stand-in for the Jet OLE DB provider (System.Data.OleDb over Microsoft.Jet.OLEDB.4.0): the same type names, compiled into the program so they take the place of System.Data's, storing in the SQLite file that the connection string's Data Source names.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    /// <summary>
    /// Only four of OleDbType's members exist here. They carry the same numbers as System.Data's
    /// enum.
    /// </summary>
    public enum OleDbType
    {
        BigInt = 20,
        Date = 7,
        Integer = 3,
        VarChar = 200
    }

    public sealed class OleDbParameter
    {
        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }

        public OleDbParameter(string name, OleDbType dataType, int size) : this(name, dataType)
        {
            Size = size;
        }

        public string ParameterName { get; set; }
        public OleDbType OleDbType { get; set; }
        /// <summary>
        /// Size is stored, but ToSQLite never passes it on, so it limits nothing here. OleDb uses
        /// it as the length of variable-length types.
        /// </summary>
        public int Size { get; set; }
        public object Value { get; set; }

        internal SQLiteParameter ToSQLite()
        {
            var value = Value ?? DBNull.Value;
            switch (OleDbType)
            {
                case OleDbType.Integer:
                    return new SQLiteParameter(DbType.Int32) { Value = value };
                case OleDbType.BigInt:
                    return new SQLiteParameter(DbType.Int64) { Value = value };
                case OleDbType.Date:
                    return new SQLiteParameter(DbType.DateTime) { Value = value };
                default:
                    return new SQLiteParameter(DbType.String) { Value = value };
            }
        }
    }

    /// <summary>
    /// "Provider=...;Data Source=path" opens the SQLite file at path.
    /// </summary>
    public sealed class OleDbConnection : IDisposable
    {
        internal readonly SQLiteConnection Connection;

        public OleDbConnection(string connectionString)
        {
            var builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = GetDataSource(connectionString);
            builder.DefaultTimeout = 30;
            Connection = new SQLiteConnection(builder.ConnectionString);
        }

        /// <summary>
        /// Only the Data Source part is read. Provider, which OleDb uses to pick the driver, is
        /// ignored like every other keyword. A string without Data Source already throws
        /// ArgumentException in the constructor.
        /// </summary>
        private static string GetDataSource(string connectionString)
        {
            foreach (var part in connectionString.Split(';'))
            {
                var pair = part.Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    // Jet reads "\" as the path separator, as Windows does.
                    return pair[1].Trim().Replace('\\', System.IO.Path.DirectorySeparatorChar);
                }
            }
            throw new ArgumentException("Data Source missing", "connectionString");
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }

        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(Connection.BeginTransaction());
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public sealed class OleDbTransaction : IDisposable
    {
        internal readonly SQLiteTransaction Transaction;

        internal OleDbTransaction(SQLiteTransaction transaction)
        {
            Transaction = transaction;
        }

        public void Commit()
        {
            Transaction.Commit();
        }

        public void Rollback()
        {
            Transaction.Rollback();
        }

        public void Dispose()
        {
            Transaction.Dispose();
        }
    }

    /// <summary>
    /// Jet binds parameters by position whatever their names; the text's "?" and "@name"
    /// markers are bound in order. Jet's Now() and @@IDENTITY are given their SQLite forms.
    /// </summary>
    public sealed class OleDbCommand : IDisposable
    {
        /// <summary>
        /// A quoted literal is matched as a whole and given back unchanged, so a ? or @ inside
        /// quotes is not turned into a parameter.
        /// </summary>
        private static readonly Regex Marker = new Regex(@"@@IDENTITY|@[A-Za-z_][A-Za-z0-9_]*|\?|Now\(\)|'[^']*'", RegexOptions.IgnoreCase);

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            Parameters = new List<OleDbParameter>();
        }

        public OleDbCommand(string commandText, OleDbConnection connection, OleDbTransaction transaction) : this(commandText, connection)
        {
            Transaction = transaction;
        }

        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbTransaction Transaction { get; set; }
        /// <summary>
        /// This is a plain List, not an OleDbParameterCollection, so AddWithValue and Add(name,
        /// type) are not there. Add OleDbParameter objects in the order their markers appear in the
        /// text.
        /// </summary>
        public List<OleDbParameter> Parameters { get; private set; }

        internal SQLiteCommand ToSQLite()
        {
            var command = new SQLiteCommand(Translate(CommandText), Connection.Connection);
            if (Transaction != null)
            {
                command.Transaction = Transaction.Transaction;
            }
            foreach (var parameter in Parameters)
            {
                command.Parameters.Add(parameter.ToSQLite());
            }
            return command;
        }

        private static string Translate(string sql)
        {
            return Marker.Replace(sql, m =>
            {
                var text = m.Value;
                if (text.StartsWith("'"))
                {
                    return text;
                }
                if (text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase))
                {
                    return "last_insert_rowid()";
                }
                if (text.Equals("Now()", StringComparison.OrdinalIgnoreCase))
                {
                    return "datetime('now','localtime')";
                }
                return "?";
            });
        }

        public int ExecuteNonQuery()
        {
            using (var command = ToSQLite())
            {
                return command.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (var command = ToSQLite())
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Dispose does nothing here, because ExecuteNonQuery and ExecuteScalar each build their
        /// own SQLiteCommand and dispose it themselves.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class OleDbDataAdapter
    {
        private readonly OleDbCommand _selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            _selectCommand = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            using (var command = _selectCommand.ToSQLite())
            using (var adapter = new SQLiteDataAdapter(command))
            {
                return adapter.Fill(dataSet);
            }
        }
    }
}
