/*
 * Allowed records per page, where each member's value is the count itself.
 */
namespace BarCode
{
    /// <summary>
    /// 每页记录数
    /// </summary>
    public enum PageSizeRange
    {
        PageSize30 = 30,
        PageSize50 = 50,
        PageSize100 = 100,
    }
}
