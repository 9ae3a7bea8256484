namespace BarCode
{
    /// <summary>
    /// 值选中事件
    /// </summary>
    public delegate void ValueSelectedHandle(object sender, ValueItem item);
}
