// Stand-in for DBMapper, the author's own ORM, which no registry serves: queries and commands on
// System.Data's interfaces. Every value goes into the SQL as a parameter.
using System;
using System.Data;
using System.Linq;

namespace DBMapper
{
    /// <summary>A SELECT of all of T's mapped columns, narrowed by an optional WHERE clause.</summary>
    public class SQLQuery<T>
    {
        public SQLQuery(string where = null)
        {
            Where = where;
        }

        internal string Where { get; private set; }
    }

    /// <summary>An ordering handed to a caller's own load function.</summary>
    public class SqlOrder<T> where T : new()
    {
    }

    public class SQLCommandFactory
    {
        public static SQLCommandFactory Current { get; set; }

        readonly Func<IDbConnection> openConnection_;

        /// <summary>
        /// openConnection gives the default connection for commands made without one; it stays
        /// the caller's to keep and close.
        /// </summary>
        public SQLCommandFactory(Func<IDbConnection> openConnection)
        {
            openConnection_ = openConnection;
        }

        internal IDbConnection DefaultConnection()
        {
            return Statement.Open(openConnection_());
        }

        public SQLCommand Select<T>(SQLQuery<T> query)
        {
            var map = MapStorage.Get<T>();
            var sql = "SELECT " + string.Join(", ", map.Columns.Select(c => c.Property.Name)) + " FROM " + map.DBTable;
            if (!string.IsNullOrEmpty(query.Where)) sql += " WHERE " + query.Where;
            return new SQLCommand(this, sql);
        }
    }

    public class SQLCommand
    {
        readonly SQLCommandFactory factory_;
        readonly string sql_;

        internal SQLCommand(SQLCommandFactory factory, string sql)
        {
            factory_ = factory;
            sql_ = sql;
        }

        /// <summary>A null connection means the factory's default one.</summary>
        public IDbCommand CreateCommand(IDbConnection connection, IDbTransaction transaction)
        {
            return Statement.Create(connection == null ? factory_.DefaultConnection() : Statement.Open(connection), transaction, sql_);
        }
    }

    internal static class Statement
    {
        internal static IDbConnection Open(IDbConnection connection)
        {
            if (connection.State != ConnectionState.Open) connection.Open();
            return connection;
        }

        /// <summary>values become the parameters @p0, @p1, ... in that order.</summary>
        internal static IDbCommand Create(IDbConnection connection, IDbTransaction transaction, string sql, params object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            for (int i = 0; i < values.Length; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }

    /// <summary>What a long job reports its progress to.</summary>
    public interface IProgress
    {
        bool Abort();
        void Title(string title);
        void Message(string text);
        void Log(string text);
        void Range(int min, int max);
        void Progress(int value);
        bool SubProgress { set; }
    }
}
