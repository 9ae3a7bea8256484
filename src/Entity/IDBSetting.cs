/*
 * Contract for a database connection setting: a title, a DbProvider, server, database and login
 * fields, and a ToString declared as part of the contract.
 */
using XFrame.DB;

namespace BarCode.Entity
{
    /// <summary>
    /// 数据库连接设置
    /// </summary>
    public interface IDBSetting
    {
        string Title { get; set; }

        DbProvider Provider { get; set; }

        string Server { get; set; }

        string Database { get; set; }

        string UserName { get; set; }

        string Passwrod { get; set; }

        string ToString();
    }
}
