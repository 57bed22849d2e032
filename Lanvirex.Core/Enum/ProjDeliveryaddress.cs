namespace Lanvirex.Core.Enum;

/// <summary>
/// 产品签收地点（送货单的收货地址编码）；编码由前端维护，此处只按数值存取与比较
/// </summary>
public enum ProjDeliveryaddress
{
}
