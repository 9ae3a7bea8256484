/*
 * Numbered codes for the data rule a column follows: integer, number, string or dates.
 */
namespace BarCode
{
    /// <summary>
    /// 列数据规则
    /// </summary>
    public enum ColumnRuleCode
    {
        Integer = 0,
        Number = 1,
        String = 2,
        Dates = 3,
    }
}
