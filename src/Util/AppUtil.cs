using BarCode.Entity;

namespace BarCode.Util
{
    /// <summary>
    /// 程序全局设置
    /// </summary>
    public static class AppUtil
    {
        /// <summary>
        /// 税务系统数据库设置
        /// </summary>
        public static IDBSetting EnsuretheDBSetting { get; set; }

        /// <summary>
        /// 当前租户
        /// </summary>
        public static string CurrentRentId { get; set; }

        /// <summary>
        /// 当前门店
        /// </summary>
        public static string CurrentChainId { get; set; }

        /// <summary>
        /// 当前用户
        /// </summary>
        public static string CurrentUserCode { get; set; }

        /// <summary>
        /// ERP服务地址
        /// </summary>
        public static string BarCodeSoaUrl { get; set; }
    }
}
