// Stand-in for the SQLiteDB/SQLiteQuery reader: the database bytes go to a temp file read through Microsoft.Data.Sqlite.
using System.IO;
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
    internal SqliteConnection connection;
    string path;

    /// <summary>Opens the database held in stream (read from its start).</summary>
    public void OpenStream(string name, Stream stream)
    {
        Close();
        path = Path.Combine(Path.GetTempPath(), name + "_" + Path.GetRandomFileName() + ".db");
        using (var f = File.Create(path))
        {
            stream.Position = 0;
            stream.CopyTo(f);
        }
        connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString());
        connection.Open();
    }

    public void Close()
    {
        if (connection != null) connection.Dispose();
        connection = null;
        if (path != null) File.Delete(path);
        path = null;
    }
}

public class SQLiteQuery
{
    readonly SqliteCommand command;
    readonly SqliteDataReader reader;

    public SQLiteQuery(SQLiteDB db, string sql)
    {
        command = db.connection.CreateCommand();
        command.CommandText = sql;
        reader = command.ExecuteReader();
    }

    public bool Step() { return reader.Read(); }

    /// <summary>The named column of the current row; null for NULL.</summary>
    public string GetString(string column)
    {
        int i = reader.GetOrdinal(column);
        return reader.IsDBNull(i) ? null : reader.GetString(i);
    }

    public void Release()
    {
        reader.Dispose();
        command.Dispose();
    }
}
