// Stand-in for XFrame.DB of the XFrame framework. SQL Server can't run here, so DBHelper runs the
// statements on the SQLite file named by the connection string's Initial Catalog, through Mono's
// Mono.Data.Sqlite, after turning the T-SQL forms that the program uses into SQLite's.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace XFrame.DB
{
    public enum DbProvider
    {
        MsSql,
    }

    public class DBHelper
    {
        // SQL Server's catalog views, answered from SQLite's own schema: an object's id is its name,
        // and a table's xtype is 'u'.
        private const string CatalogViews = @"
create temp view sysobjects as
    select name as id, name, case type when 'table' then 'u' when 'view' then 'v' end as xtype from main.sqlite_master;
create temp view syscolumns as
    select m.name as id, c.name from main.sqlite_master m, pragma_table_info(m.name) c;";

        private readonly string _file;

        public DBHelper(DbProvider provider, string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            _file = Convert.ToString(builder["Initial Catalog"]);
        }

        public object ExecuteScalar(string sql)
        {
            return Run(sql, cmd => cmd.ExecuteScalar());
        }

        public DataTable ExecuteDataTable(string sql)
        {
            return Run(sql, cmd =>
            {
                var table = new DataTable();
                new SqliteDataAdapter(cmd).Fill(table);
                return table;
            });
        }

        public int Execute(string sql)
        {
            return Run(sql, cmd => cmd.ExecuteNonQuery());
        }

        private T Run<T>(string sql, Func<SqliteCommand, T> run)
        {
            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _file }.ToString()))
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = CatalogViews;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = ToSqlite(sql);
                    return run(cmd);
                }
            }
        }

        private static string ToSqlite(string sql)
        {
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            // Style 120 is the text yyyy-mm-dd hh:mi:ss.
            return Regex.Replace(sql, @"\bconvert\s*\(\s*varchar\s*,\s*([^,()]+?)\s*,\s*120\s*\)",
                "strftime('%Y-%m-%d %H:%M:%S', $1)", RegexOptions.IgnoreCase);
        }
    }
}
