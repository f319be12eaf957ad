/*
 * Maps Person onto the people table and builds a private in-memory SQLite database for each test.
 * Db opens the connection, creates the table with the NOT NULL, default and CHECK rules the tests
 * depend on, and inserts the given names in order so they get ids 1, 2, 3 and on. It then installs
 * a factory that hands out this connection. Scalar and Row run raw SQL beside the mapper, so tests
 * can check what was really stored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DBMapper;
using Mono.Data.Sqlite;

[Table("people")]
public class Person
{
    [Key]
    public int Id { get; set; }
    public string Name { get; set; }
    public bool Active { get; set; }
    public DateTime? Born { get; set; }
    public string Tags { get; set; }
    public int Level { get; set; }
    public string Phone { get; set; }
    public int? Rank { get; set; }
    /// <summary>
    /// Filled by the CURRENT_TIMESTAMP default in the table.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string Created { get; set; }
    [NotMapped]
    public string Note { get; set; }
}

/// <summary>
/// An in-memory SQLite database with the people table, made the default connection of
/// SQLCommandFactory.Current.
/// </summary>
public class Db : IDisposable
{
    /// <summary>
    /// An in-memory database lasts only while this one connection is open, so every command must go
    /// through it.
    /// </summary>
    public readonly SqliteConnection Connection = new SqliteConnection("Data Source=:memory:");

    public Db(params string[] names)
    {
        Connection.Open();
        Scalar("CREATE TABLE people (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, Active INTEGER NOT NULL DEFAULT 0, "
            + "Born DATETIME, Tags TEXT, Level INTEGER NOT NULL DEFAULT 0 CHECK (Level < 100), Phone TEXT, Rank INTEGER, Created TEXT DEFAULT CURRENT_TIMESTAMP)");
        // Each name is bound as @p0 through Scalar's numbering.
        foreach (var name in names) Scalar("INSERT INTO people (Name) VALUES (@p0)", name);
        // Every request gets the same open connection, so the mapper sees the rows inserted above.
        SQLCommandFactory.Current = new SQLCommandFactory(() => Connection);
    }

    public object Scalar(string sql, params object[] values)
    {
        using (var command = Connection.CreateCommand())
        {
            command.CommandText = sql;
            // Values are bound by position as @p0, @p1 and so on.
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            return command.ExecuteScalar();
        }
    }

    public object[] Row(string sql)
    {
        using (var command = Connection.CreateCommand())
        {
            command.CommandText = sql;
            using (var reader = command.ExecuteReader())
            {
                // Only the first row is returned, with values as the provider types them, such as
                // Int64 for INTEGER.
                reader.Read();
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                return row;
            }
        }
    }

    public void Dispose()
    {
        // Current is cleared before the connection closes, so it never refers to a disposed
        // connection.
        SQLCommandFactory.Current = null;
        Connection.Dispose();
    }
}
