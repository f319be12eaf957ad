// Stand-in for DBMapper, the author's own ORM, which no registry serves: loading, saving and
// deleting mapped items. The WC ("with connection") classes work on the connection they are given,
// inside a transaction; the others on SQLCommandFactory.Current's default connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace DBMapper.Service
{
    public static class Loader
    {
        /// <summary>One T a row; each column fills the mapped property of the same name.</summary>
        public static List<T> LoadList<T>(IDbCommand command) where T : new()
        {
            var list = new List<T>();
            var columns = MapStorage.Get<T>().Columns;
            using (var reader = command.ExecuteReader())
            {
                var fields = Enumerable.Range(0, reader.FieldCount).ToDictionary(i => reader.GetName(i), i => i, StringComparer.OrdinalIgnoreCase);
                while (reader.Read())
                {
                    var item = new T();
                    foreach (var column in columns.Where(c => fields.ContainsKey(c.Property.Name)))
                    {
                        var property = column.Property;
                        property.SetValue(item, ToType(reader.GetValue(fields[property.Name]), property.PropertyType), null);
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        internal static object ToType(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull) return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target.IsEnum) return Enum.ToObject(target, value);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    public static class Saver
    {
        public static void Save<T>(T item)
        {
            SaverWC.SaveInTransaction(item, SQLCommandFactory.Current.DefaultConnection());
        }

        public static void Update<T>(T item, MappedProperty property)
        {
            SaverWC.UpdateInTransaction(item, SQLCommandFactory.Current.DefaultConnection(), property);
        }
    }

    public static class SaverWC
    {
        /// <summary>INSERTs the item, then reads the new identity back into it.</summary>
        public static void SaveInTransaction<T>(T item, IDbConnection connection)
        {
            var map = MapStorage.Get<T>();
            var columns = map.Columns.Where(c => !c.IsIdentity && !c.IsGenerated).ToList();
            var sql = "INSERT INTO " + map.DBTable + " (" + string.Join(", ", columns.Select(c => c.Property.Name)) + ") VALUES ("
                + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            var identity = map.Columns.FirstOrDefault(c => c.IsIdentity);
            Transaction.Run(connection, transaction =>
            {
                Transaction.Execute(connection, transaction, sql, columns.Select(c => c.Property.GetValue(item, null)).ToArray());
                if (identity == null) return;
                using (var command = Statement.Create(connection, transaction, "SELECT last_insert_rowid()"))
                    identity.Property.SetValue(item, Loader.ToType(command.ExecuteScalar(), identity.Property.PropertyType), null);
            });
        }

        /// <summary>UPDATEs the one column of property on the row with the item's key.</summary>
        public static void UpdateInTransaction<T>(T item, IDbConnection connection, MappedProperty property)
        {
            var map = MapStorage.Get<T>();
            var key = map.Identity.Property;
            var sql = "UPDATE " + map.DBTable + " SET " + property.Property.Name + " = @p0 WHERE " + key.Name + " = @p1";
            Transaction.Run(connection, transaction =>
                Transaction.Execute(connection, transaction, sql, property.Property.GetValue(item, null), key.GetValue(item, null)));
        }
    }

    public static class Remover
    {
        public static void Delete<T>(T item)
        {
            RemoverWC.DeleteInTransaction(item, SQLCommandFactory.Current.DefaultConnection());
        }
    }

    public static class RemoverWC
    {
        /// <summary>DELETEs the row with the item's key.</summary>
        public static void DeleteInTransaction<T>(T item, IDbConnection connection)
        {
            var map = MapStorage.Get<T>();
            var key = map.Identity.Property;
            Transaction.Run(connection, transaction =>
                Transaction.Execute(connection, transaction, "DELETE FROM " + map.DBTable + " WHERE " + key.Name + " = @p0", key.GetValue(item, null)));
        }
    }

    static class Transaction
    {
        /// <summary>Commits when work returns, rolls back when it throws.</summary>
        internal static void Run(IDbConnection connection, Action<IDbTransaction> work)
        {
            using (var transaction = Statement.Open(connection).BeginTransaction())
            {
                work(transaction);
                transaction.Commit();
            }
        }

        internal static void Execute(IDbConnection connection, IDbTransaction transaction, string sql, params object[] values)
        {
            using (var command = Statement.Create(connection, transaction, sql, values)) command.ExecuteNonQuery();
        }
    }
}
