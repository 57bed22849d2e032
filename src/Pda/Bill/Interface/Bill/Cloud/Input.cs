/*
 * Field names as enum members; ToString yields the member name as written, e.g. "scanQty".
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 单据头和条码列的字段名(ToString 为字段名)
/// </summary>
public enum Input
{
    id,
    barcode,
    materialNumber,
    materialName,
    stockName,
    scanQty,
    qty,
    date,
    orgId,
    orgNumber,
    orgName,
}
