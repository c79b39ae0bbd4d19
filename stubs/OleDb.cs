// Stand-in for SQL Server and its OLE DB provider SQLOLEDB, neither of which runs here.
// Only the members the forms call. The server name is a folder, the database is the SQLite file
// <server>/<database>.db (see stubs/sample.sql). Statements go to SQLite as they are, but for
// sp_helptext and ALTER PROCEDURE, which read and write the procedures' text in syscomments.
// Login and password are not checked.
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            string server = "", database = "";
            foreach (string part in connectionString.Split(';'))
            {
                string[] pair = part.Split(new char[] { '=' }, 2);
                string key = pair[0].Trim().ToLowerInvariant();
                if (key == "data source") server = pair[1].Trim();
                if (key == "database" || key == "initial catalog") database = pair[1].Trim();
            }
            // Reads only Data Source and Database or Initial Catalog. The real OleDbConnection
            // also requires a Provider keyword, which this stub ignores along with every other
            // key.
            sqlite = new SqliteConnection("Data Source=" + Path.Combine(server, database + ".db") + ";FailIfMissing=True");
        }

        public void Close()
        {
            sqlite.Close();
        }
    }

    public class OleDbDataAdapter
    {
        private string sql;
        private OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            sql = selectCommandText;
            connection = selectConnection;
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            SqliteConnection con = connection.sqlite;
            // This always opens and then closes the connection. The real Fill opens and closes a
            // connection only when it was closed, and leaves an already open one open.
            con.Open();
            try
            {
                Match help = Regex.Match(sql, @"^\s*sp_helptext\s+\[((?:[^\]]|\]\])*)\]\s*$", RegexOptions.IgnoreCase);
                Match alter = Regex.Match(sql, @"\bALTER\s+PROCEDURE\s+(\[(?:[^\]]|\]\])*\]|[^\s(;]+)", RegexOptions.IgnoreCase);
                if (help.Success)
                {
                    SqliteCommand cmd = new SqliteCommand("select c.text from syscomments c join sysobjects o on o.id = c.id where o.name = @name and o.xtype = 'P'", con);
                    cmd.Parameters.AddWithValue("@name", help.Groups[1].Value.Replace("]]", "]"));
                    object text = cmd.ExecuteScalar();
                    if (text == null) throw new InvalidOperationException("The object '" + help.Groups[1].Value + "' does not exist in database.");
                    DataTable table = dataSet.Tables.Add(srcTable);
                    table.Columns.Add("Text");
                    foreach (Match line in Regex.Matches((string)text, @"[^\n]*\n|[^\n]+"))
                        table.Rows.Add(line.Value);
                    return table.Rows.Count;
                }
                if (alter.Success)
                {
                    string name = alter.Groups[1].Value;
                    if (name.StartsWith("[")) name = name.Substring(1, name.Length - 2).Replace("]]", "]");
                    SqliteCommand cmd = new SqliteCommand("update syscomments set text = @text where id = (select id from sysobjects where name = @name and xtype = 'P')", con);
                    cmd.Parameters.AddWithValue("@text", sql.Substring(0, alter.Index) + "CREATE" + sql.Substring(alter.Index + 5));
                    cmd.Parameters.AddWithValue("@name", name);
                    if (cmd.ExecuteNonQuery() == 0) throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
                    return 0;
                }
                return new SqliteDataAdapter(sql, con).Fill(dataSet, srcTable);
            }
            finally
            {
                con.Close();
            }
        }
    }
}
