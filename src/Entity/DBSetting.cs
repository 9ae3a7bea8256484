/*
 * Holds the values for one database connection and formats them as a SQL Server style connection
 * string. Only Server, Database, UserName and Passwrod go into that string; Title and Provider are
 * kept but not used there.
 */
using XFrame.DB;

namespace BarCode.Entity
{
    /// <summary>
    /// 数据库连接设置
    /// </summary>
    public class DBSetting : IDBSetting
    {
        public string Title { get; set; }

        public DbProvider Provider { get; set; }

        public string Server { get; set; }

        public string Database { get; set; }

        public string UserName { get; set; }

        public string Passwrod { get; set; }

        /// <summary>
        /// SQL Server 连接字符串
        /// </summary>
        public override string ToString()
        {
            return string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", Server, Database, UserName, Passwrod);
        }
    }
}
