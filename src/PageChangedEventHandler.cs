using System;

namespace BarCode
{
    /// <summary>
    /// 页码变更事件
    /// </summary>
    public delegate void PageChangedEventHandler(object sender, EventArgs e);
}
