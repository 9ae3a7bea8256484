namespace BarCode
{
    /// <summary>
    /// 选中的值
    /// </summary>
    public class ValueItem
    {
    }
}
