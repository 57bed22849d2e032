/*
 * Serves barcode log records through the base service's custom query page. It supplies the default
 * search columns and the default display fields. When the barcode service reports cloud
 * organisation filtering as enabled, it narrows the query before it is built to rows whose barcode
 * organisation number belongs to the current user.
 */
namespace Lanvirex.Application;

/// <summary>
/// 条码日志服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BarBarcodeLog", Order = 100)]
public class BarBarcodeLogService : LanvirexBaseService<BarBarcodeLog>, IDynamicApiController
{
	/// <summary>
	/// Resolved once in the constructor and used here only for the organisation filter.
	/// </summary>
	private BarBarcodeService BarcodeService { get; }

    public BarBarcodeLogService(IServiceProvider serviceProvider, SqlSugarRepository<BarBarcodeLog> rep
        ) : base(serviceProvider, rep)
	{
        // GetRequiredService throws if BarBarcodeService is not registered, so construction fails
        // rather than leaving the property null.
        BarcodeService = serviceProvider.GetRequiredService<BarBarcodeService>();
    }

    /// <summary>
    /// Text fields match with Like, OpType is an exact match picked from a select, OpTranId is an
    /// exact match typed in, and CreateTime is a Between over a date range.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<LiteSearchColumn>()
        {
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.Barcode), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.TargetBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.OpType), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.BarcodeEntityMaterialNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.BarcodeEntityMaterialName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.BatchNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.CreateUserName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.CreateTime), Op = DataQueryOp.Between,InputCtrl = InputCtrlType.DateRange},
            new LiteSearchColumn {FieldName = nameof(BarBarcodeLog.OpTranId), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Input},
        };
    }


    /// <summary>
    /// Field names come from nameof, so renaming a BarBarcodeLog property without updating this
    /// list is a compile error rather than a silently missing column.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<string>()
        {
            nameof(BarBarcodeLog.Barcode),
            nameof(BarBarcodeLog.OpType),
            nameof(BarBarcodeLog.BarcodeEntityMaterialNumber),
            nameof(BarBarcodeLog.BarcodeEntityMaterialName),
            nameof(BarBarcodeLog.OriginQty),
            nameof(BarBarcodeLog.OpQty),
            nameof(BarBarcodeLog.TargetBillKey),
            nameof(BarBarcodeLog.TargetBillNo),
            nameof(BarBarcodeLog.TargetBillId),
            nameof(BarBarcodeLog.TargetBillEntryId),
            nameof(BarBarcodeLog.TargetBillEntrySeq),
            nameof(BarBarcodeLog.SourceStockNumber),
            nameof(BarBarcodeLog.SourceStockName),
            nameof(BarBarcodeLog.SourceStockLocNumber),
            nameof(BarBarcodeLog.SourceStockLocName),
            nameof(BarBarcodeLog.TargetStockNumber),
            nameof(BarBarcodeLog.TargetStockName),
            nameof(BarBarcodeLog.TargetStockLocNumber),
            nameof(BarBarcodeLog.TargetStockLocName),
            nameof(BarBarcodeLog.BatchNo),
            nameof(BarBarcodeLog.ProduceDate),
            nameof(BarBarcodeLog.ExpiryDate),
            nameof(BarBarcodeLog.OpFuncKey),
            nameof(BarBarcodeLog.CreateTime),
            nameof(BarBarcodeLog.CreateUserName),
            nameof(BarBarcodeLog.OpTranId),
            nameof(BarBarcodeLog.IsOnceInStockOrigin),
            nameof(BarBarcodeLog.IsOnceInStock),
            nameof(BarBarcodeLog.IsInStockOrigin),
            nameof(BarBarcodeLog.IsInStock)
        };
    }


    protected override void BeforeCustomQueryPageBuildQueryable(CustomPageInput input)
    {
        // The base preparation runs before the extra condition is appended.
        base.BeforeCustomQueryPageBuildQueryable(input);
        // 判断启用用户组织筛选，过滤数据
        if (BarcodeService.IsEnableCloudOrgFilter())
        {
            // The organisation numbers for the current user are used as the allowed set of
            // BarcodeEntityOrgNumber values.
            List<string> orgNumbers = BarcodeService.GetUserCloudOrgNumberByUserId();
            if (orgNumbers.Count == 0)
            {
                // With no organisations, "-1" is added so the In condition still carries a value
                // and still restricts rows, instead of being built from an empty list.
                orgNumbers.Add("-1");
            }
            // The condition is appended to the caller's own conditions, so it narrows whatever the
            // user already searched for.
            input.Conditions.Add(new QueryCondition(nameof(BarBarcodeLog.BarcodeEntityOrgNumber), DataQueryOp.In, orgNumbers));
        }
    }
}
