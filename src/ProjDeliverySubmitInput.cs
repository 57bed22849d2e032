using Admin.NET.Core;
using System.Collections.Generic;

namespace Lanvirex.Application;
/// <summary>
/// 确认交货单输入参数
/// </summary>
public class ProjDeliverySubmitInput
{
    /// <summary>
    /// 子发货单Id列表
    /// </summary>
    public List<long> Ids { get; set; }

    /// <summary>
    /// 交货单Id
    /// </summary>
    public long? DeliveryId { get; set; }

    /// <summary>
    /// 送货方式  (自提  or  配送)
    /// </summary>
    public string? DeliveryType { get; set; }

    /// <summary>
    /// 到货日期
    /// </summary>
    public DateTime? ArriveDate { get; set; }

    /// <summary>
    /// 收货地址 枚举
    /// </summary>
    public Core.Enum.ProjDeliveryaddress? ReceivingAddress { get; set; }
}
