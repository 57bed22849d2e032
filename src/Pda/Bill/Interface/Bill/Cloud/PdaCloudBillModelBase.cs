/*
 * Base for K3Cloud bill models. Saving builds a SaveBillParam from the source and target form ids
 * and RuleId, and turns each submit-table row into a field dictionary. Subclasses can then adjust
 * it in BeforeSaveBill. The K3Cloud client's SaveBill is called synchronously, and its commit
 * results are folded into one PdaSubmitMessage. OnHandleSave saves without auditing, and
 * HandleAudit can then submit and audit the ids that save returned. Initialization puts a stock
 * scan before the base scan steps and a source bill scan after them.
 */
using System.Data;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Newtonsoft.Json;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// K3Cloud 单据模型基类: 源单按转换规则(RuleId)下推生成目标单, 提交表的行为下推后的目标单明细
/// </summary>
public abstract class PdaCloudBillModelBase : PdaBillModelBase
{
    protected PdaCloudBillModelBase(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider)
    {
        K3CloudInterface = k3CloudInterface;
    }

    /// <summary>
    /// Preset with PdaCloudBillModelParams so that RuleId's cast finds it; any other BillParams
    /// type makes RuleId null.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new() { BillParams = new PdaCloudBillModelParams() };

    /// <summary>K3Cloud 接口</summary>
    protected K3CloudInterface K3CloudInterface { get; }

    /// <summary>日志</summary>
    protected ILogger Logger => App.GetService<ILogger<PdaCloudBillModelBase>>(_serviceProvider);

    /// <summary>源单下推目标单的转换规则</summary>
    public virtual string RuleId => (Config?.BillParams as PdaCloudBillModelParams)?.RuleId;

    /// <summary>保存后自动提交审核</summary>
    protected virtual bool IsAutoAudit => Config?.BillParams?.IsAutoAudit ?? true;

    /// <summary>源单选择模型的 Key: 源单_目标单(转换规则)</summary>
    protected override string SourceLookupKey => $"{BillSchema.BillLink.SourceKey}_{BillSchema.BillLink.DestKey}({RuleId})";

    /// <summary>先扫仓库, 再扫条码, 最后扫源单号</summary>
    public override void Initialization()
    {
        // Base runs first so the list is filled. Inserting at index 0 puts the stock scan ahead of
        // every existing step, and the source bill scan goes last.
        base.Initialization();
        Config.BillParams.ScanBarcodeOperations.Insert(0, App.GetService<PdaCloudScanStockOperation>(_serviceProvider));
        Config.BillParams.ScanBarcodeOperations.Add(App.GetService<PdaCloudScanSourceBillOperation>(_serviceProvider));
    }

    /// <summary>用户可用的 K3Cloud 组织</summary>
    protected List<CloudOrg> GetUserCloudOrgs(long tranId)
    {
        var userId = PdaCacheService.GetBillData(tranId).UserId;
        // A null result from the barcode service becomes an empty list.
        return App.GetService<BarBarcodeService>(_serviceProvider).GetUserCloudOrgByUserId(userId) ?? new List<CloudOrg>();
    }

    /// <summary>汇总行的序列号(单码条码和录入的序列号), 逗号分隔</summary>
    protected string GetToCloudSerialNo(PdaSummaryInfo summaryInfo)
    {
        // Only IsSnManage barcodes count, and entries without a Barcode are skipped. For example,
        // S1, S2, S1 give "S1,S2", and none gives "".
        var serials = summaryInfo.PdaBarcodes.Where(r => r.Barcode?.IsSnManage == true).Select(r => r.Barcode.Barcode).ToList();
        return string.Join(",", serials.Distinct());
    }

    /// <summary>汇总行包含的条码内码, 逗号分隔</summary>
    protected string GetRelateBarcodeIds(PdaSummaryInfo summaryInfo)
    {
        // Ids 5, 5, 7 give "5,7". An entry without a Barcode adds a null id, which is written as
        // an empty item.
        return string.Join(",", summaryInfo.PdaBarcodes.Select(r => r.Barcode?.Id).Distinct());
    }

    /// <summary>保存前调整保存参数</summary>
    protected virtual void BeforeSaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable,
        Dictionary<string, PdaSummaryInfo> summaryDetails, SaveBillParam saveBillParam)
    {
    }

    /// <summary>按转换规则下推保存, 自动审核时一并提交审核</summary>
    protected override PdaSubmitMessage SaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable,
        Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        var saveBillParam = new SaveBillParam
        {
            SourceFormId = sourceKey,
            TargetFormId = destKey,
            RuleId = RuleId,
            Data = ToData(submitTable)
        };
        // Runs after Data is filled, so an override can edit the rows as well as the form ids and
        // RuleId.
        BeforeSaveBill(tranId, sourceKey, destKey, rob, submitTable, summaryDetails, saveBillParam);
        return Save(tranId, saveBillParam);
    }

    /// <summary>保存提交表(不按源单的单据)</summary>
    protected PdaSubmitMessage OnHandleSave(long tranId, DataTable submitDataTable, SaveBillParam saveBillParam)
    {
        saveBillParam ??= new SaveBillParam
        {
            SourceFormId = BillSchema.BillLink.SourceKey,
            TargetFormId = BillSchema.BillLink.DestKey,
            RuleId = RuleId
        };
        // A caller's parameter keeps its form ids and RuleId, but Data is always replaced by this
        // table.
        saveBillParam.Data = ToData(submitDataTable);
        // False, so this path never audits in the same call; HandleAudit does that separately.
        return Save(tranId, saveBillParam, false);
    }

    /// <summary>提交审核已保存的单据</summary>
    protected PdaSubmitMessage HandleAudit(long tranId, PdaSubmitMessage saveResult)
    {
        // "101,102" gives [101, 102], and null or empty gives an empty list. A non-numeric item
        // makes long.Parse throw.
        var ids = (saveResult.InterId ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
        var result = K3CloudInterface.GetK3CloudClient().SubmitAndAudit(BillSchema.BillLink.DestKey, ids, tranId).GetAwaiter().GetResult();
        // ErrCode follows the audit result, while InterId and BillNo are carried over from the
        // save.
        return new PdaSubmitMessage { ErrCode = result.IsSuccess ? 0 : -1, Message = result.Message, InterId = saveResult.InterId, BillNo = saveResult.BillNo };
    }

    private PdaSubmitMessage Save(long tranId, SaveBillParam saveBillParam, bool? isAutoAudit = null)
    {
        Logger.LogInformation("{Key} 保存 {Param}", Key, JsonConvert.SerializeObject(saveBillParam));
        // A null isAutoAudit falls back to IsAutoAudit, and the call blocks on the client's task.
        var saveResult = K3CloudInterface.GetK3CloudClient().SaveBill(saveBillParam, isAutoAudit ?? IsAutoAudit, tranId).GetAwaiter().GetResult();
        var results = saveResult.CommitResults ?? new();
        // Only messages of failed commits are joined; if none has text, the overall message is
        // used instead.
        var message = string.Join(",", results.Where(r => !r.IsSuccess).Select(r => r.Message).Where(r => !string.IsNullOrEmpty(r)));
        // Each target is listed once, skipping empty bill numbers and zero ids, so fids 101, 101,
        // 0 give "101". The raw results are attached under CommitResults.
        return new PdaSubmitMessage
        {
            ErrCode = saveResult.IsSuccess ? 0 : -1,
            BillNo = string.Join(",", results.Select(r => r.TargetBillNo).Where(r => !string.IsNullOrEmpty(r)).Distinct()),
            InterId = string.Join(",", results.Select(r => r.TargetFId).Where(r => r != 0).Distinct()),
            Message = string.IsNullOrEmpty(message) ? saveResult.Message : message,
            ["CommitResults"] = results
        };
    }

    /// <summary>提交表的行转为保存数据(列名为字段键)</summary>
    protected static List<Dictionary<string, dynamic>> ToData(DataTable table)
    {
        // DBNull becomes null, so a row with Qty 5 and a DBNull Note gives {Qty: 5, Note: null}.
        return table.Rows.Cast<DataRow>()
            .Select(row => table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c] is DBNull ? null : (dynamic)row[c]))
            .ToList();
    }
}
