/*
 * Lists the columns for linking key 551 source bills to destination key 2, with Rob 1. Unlike the
 * stock-bill models, the head carries FStatus and no checker or party. Form and Where come from
 * the base class, which must define v1, u1, t5 and t6.
 */
using System;
using Furion;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise551_2Model : PdaWiseSourceBillModel
{
    public override string LookupKey { get; } = "551_2";

    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FInterID AS SourceBillId","v1.FTranType AS SourceBillKey"
        ,"v1.FStatus AS FStatus","v1.FBillNo AS SourceBillNo","v1.FDate AS FDate"


    };

    /// <summary>
    /// Qty is the passed auxiliary quantity minus what is already selected into stock; for example,
    /// 20 passed and 15 selected leaves 5.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FInterID AS SourceBillId", "v1.FTranType AS SourceBillKey","u1.FEntryID AS SourceBillEntryId"
        ,"v1.FBillNo AS SourceBillNo","v1.FDate AS Fdate"
        ,"t5.FItemID AS MaterialId","t5.FNumber AS MaterialNumber","t5.FName AS MaterialName","t5.FModel AS MaterialSpec"
        ,"u1.FAuxQtyPass - u1.FAuxQtySelStock AS Qty", "t6.FItemId AS UnitId", "t6.FNumber AS UnitNumber", "t6.FName AS UnitName"
    };

    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "551",
        SourceTitle = string.Empty,
        DestKey = "2",
        DestTitle = string.Empty,
        Rob = 1,
    };

    public PdaWise551_2Model(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
