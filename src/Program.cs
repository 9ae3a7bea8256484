/*
 * Starts the Windows Forms program. Values from the application config file are copied into the
 * static AppUtil properties first, and then the EnsureSyncTicketno form runs as the main window.
 * LoadSettings is internal, so other code in the assembly can pass its own collection in place of
 * the config file.
 */
using BarCode.Entity;
using BarCode.Forms;
using BarCode.Util;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Windows.Forms;

namespace BarCode
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            LoadSettings(ConfigurationManager.AppSettings);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new EnsureSyncTicketno());
        }

        /// <summary>
        /// 读取配置：税务系统数据库、ERP服务地址，以及代替登录的租户、门店、用户代码
        /// </summary>
        internal static void LoadSettings(NameValueCollection settings)
        {
            // A key that is missing from the collection leaves its property null, because a
            // NameValueCollection returns null for an unknown key.
            AppUtil.EnsuretheDBSetting = new DBSetting
            {
                Server = settings["TaxDbServer"],
                Database = settings["TaxDbDatabase"],
                UserName = settings["TaxDbUserName"],
                Passwrod = settings["TaxDbPassword"],
            };
            AppUtil.BarCodeSoaUrl = settings["BarCodeSoaUrl"];
            AppUtil.CurrentRentId = settings["RentId"];
            AppUtil.CurrentChainId = settings["ChainId"];
            AppUtil.CurrentUserCode = settings["UserCode"];
        }
    }
}
