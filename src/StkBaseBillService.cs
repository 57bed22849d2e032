/*
 * Gives the warehouse bill services a shared base over BaseBillService. The constructor resolves
 * four helper services from the service provider. SrcBillRefreshStatus refreshes the upstream
 * bills and tasks a bill came from. Derived services pass delegates that say which upstream bill
 * kinds an entity refers to, the ids for each kind and the task ids, so the base reads no entity
 * fields itself. The import and export hooks return the warehouse default models.
 */
namespace Lanvirex.Application;

/// <summary>
/// Base for the warehouse bill services that take only the entity type (StkInStock, StkOutStock, StkTask ...):
/// the same helpers as <see cref="StkBaseBillService{TEntity, TPageInputDto, TPageOutputDto}"/> on top of
/// <see cref="BaseBillService{TEntity}"/>.
/// </summary>
public abstract class StkBaseBillService<TEntity> : BaseBillService<TEntity> where TEntity : BillEntityBase, new()
{
    /// <summary>
    /// Resolved once in the constructor from the provider handed to the base class, and shared by
    /// every method of the derived service.
    /// </summary>
    protected StkInventoryService InventoryService { get; }

    protected BdBarcodeService BarcodeService { get; }

    protected BdBatchFileService BatchFileService { get; }

    protected ExternalSyncService ExternalSyncService { get; }

    protected StkBaseBillService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
        InventoryService = serviceProvider.GetService<StkInventoryService>()!;
        BarcodeService = serviceProvider.GetService<BdBarcodeService>()!;
        BatchFileService = serviceProvider.GetService<BdBatchFileService>()!;
        ExternalSyncService = serviceProvider.GetService<ExternalSyncService>()!;
    }

    /// <summary>
    /// 刷新上游单据状态
    /// </summary>
    protected void SrcBillRefreshStatus(TEntity entity, Func<TEntity, List<string>> getSrcBillKeys, Func<TEntity, string, List<long>> getSrcBillIds, Func<TEntity, List<long>> getSrcTaskIds)
    {
        // Ids are fetched per key, so a bill that refers to two kinds of notice refreshes each
        // kind with only its own ids.
        var srcBillKeys = getSrcBillKeys.Invoke(entity);
        foreach (var srcBillKey in srcBillKeys)
        {
            var srcBillIds = getSrcBillIds.Invoke(entity, srcBillKey);
            switch (srcBillKey)
            {
                case nameof(StkInNotice):
                    App.GetService<StkInNoticeService>(ServiceProvider).RefreshStatus(srcBillIds);
                    break;
                case nameof(StkReceive):
                    App.GetService<StkReceiveService>(ServiceProvider).RefreshStatus(srcBillIds);
                    break;
                case nameof(StkOutNotice):
                    App.GetService<StkOutNoticeService>(ServiceProvider).RefreshStatus(srcBillIds);
                    break;
                case nameof(StkTransferNotice):
                    App.GetService<StkTransferNoticeService>(ServiceProvider).RefreshStatus(srcBillIds);
                    break;
                // These two keys are accepted but refresh nothing. Any other unlisted key throws,
                // and because keys are handled in order, the kinds handled before it have already
                // been refreshed.
                case nameof(StkStockCount):
                case "ProjStockCycle":
                    break;
                default:
                    throw new NotImplementedException($"{srcBillKey} 上游单据刷新状态未实现");
            }
        }

        // Tasks are refreshed after all bill kinds, and only when the returned list is non-empty.
        var srcTaskIds = getSrcTaskIds.Invoke(entity);
        if (srcTaskIds.Count > 0)
        {
            App.GetService<StkTaskService>(ServiceProvider).RefreshStatus(srcTaskIds);
        }
    }

    protected override IImportModel GetImportModel()
    {
        return new StkDefaultImportModel();
    }

    protected override IExportModel GetExportModel()
    {
        return new StkDefaultExportModel();
    }
}
