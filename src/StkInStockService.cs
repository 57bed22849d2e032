/*
 * Handles "other inbound" stock bills (StkInStock) by overriding the base bill service's query,
 * save, audit and un-audit hooks and by adding a few HTTP endpoints. The query overrides set the
 * list columns, default search fields, default visible fields and data-scope filters for the
 * custom paged list. Add and update run one shared validation that checks the header and every
 * entry, fills auxiliary property values, assigns entry ids, links barcode rows and checks the
 * quantities drawn from source bills. Audit checks the source bills again, releases lock and
 * pre-in quantities held by tasks, and posts inventory moves; after audit it updates barcodes,
 * batch trace and source-bill status, and un-audit rolls these back. The endpoints build an
 * out-notice from quantities not yet returned, recompute ReturnQty from audited out-notices, push
 * bills to an external system, reset the push flag, and copy a bill as a new draft.
 */
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Admin.NET.Core.Service;
using System.Collections;
using Lanvirex.Core.Extension;
using Lanvirex.Application.Extension;
using Lanvirex.Application.Model;
using Magicodes.ExporterAndImporter.Excel;
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// 其他入库业务处理接口
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkInStock", Order = 100)]
public class StkInStockService : StkBaseBillService<StkInStock>, IDynamicApiController, ITransient, IPrivateDependency
{
    /// <summary>
    /// 实体名称常量
    /// </summary>
    protected string EntityName => nameof(StkInStock);

    /// <summary>
    /// Adds no state of its own; the service provider and repository go to the base class, which
    /// exposes them as ServiceProvider and Rep.
    /// </summary>
    public StkInStockService(IServiceProvider serviceProvider, SqlSugarRepository<StkInStock> rep) : base(serviceProvider, rep)
    {
    }


    /// <summary>
    /// Gives a new StkInStockImportModel on every call, so no import state is kept between calls.
    /// </summary>
    protected override IImportModel GetImportModel()
    {
        return new StkInStockImportModel();
    }


    /// <summary>
    /// Starts from the base column list and turns the BillType column into a dropdown. First throws
    /// if the base list has no BillType column.
    /// </summary>
    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var result = base.GetCustomQueryListColumns(columnInfos);

        var docColumn = result.First(u => u.FieldName == nameof(StkInStock.BillType));
        // The async bill type lookup is blocked on with GetAwaiter().GetResult() because this
        // override is synchronous. Only bill types registered under EntityName ("StkInStock") are
        // offered. Each one becomes an option whose value is its Number and whose title is its
        // Name.
        var srcBillTypes = ServiceProvider.GetService<StkBillTypeService>().GetBillType(EntityName).GetAwaiter().GetResult();
        docColumn.Options = srcBillTypes.Select(u => new SelectOption { Value = u.Number, Title = u.Name }).ToList();

        return result;
    }

    /// <summary>
    /// Header fields use their plain property names. Entry fields use the form "Entries_Field", for
    /// example "Entries_MaterialNumber", and nameof keeps the prefix in step if Entries is renamed.
    /// Text fields use Like with an input box. DocumentStatus, BillType and PushFlag use Equals
    /// with a select. Date uses Between with a date range.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var result = new List<LiteSearchColumn>
        {
            new() { FieldName = nameof(StkInStock.BillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(StkInStock.EsBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(StkInStock.DocumentStatus), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            new() { FieldName = nameof(StkInStock.Date), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
            new() { FieldName = nameof(StkInStock.BillType), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },

            new() { FieldName = nameof(StkInStock.WarehouseNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(StkInStock.WarehouseName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },

            new() { FieldName = nameof(StkInStock.DepartmentNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(StkInStock.DepartmentName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },

            new() { FieldName = nameof(StkInStock.SupplierNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(StkInStock.SupplierName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },

            new() { FieldName = nameof(StkInStock.CustomerNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(StkInStock.CustomerName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },


            new() { FieldName = $"{nameof(StkInStock.Entries)}_MaterialNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_MaterialName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_BatchNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_SrcWhAreaNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_SrcWhAreaName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_SrcWhLocNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_SrcWhLocName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},

            new() { FieldName = $"{nameof(StkInStock.Entries)}_DestWhAreaNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_DestWhAreaName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_DestWhLocNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_DestWhLocName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},

            new() { FieldName = $"{nameof(StkInStock.Entries)}_ContainerNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},

            new() { FieldName = $"{nameof(StkInStock.Entries)}_OwnerNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_OwnerName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},

            new() { FieldName = $"{nameof(StkInStock.Entries)}_SrcBillNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},

            new() { FieldName = $"{nameof(StkInStock.Entries)}_NoticeBillNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new() { FieldName = $"{nameof(StkInStock.Entries)}_NoticeEsBillNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},

            new() { FieldName = nameof(StkInStock.PushFlag), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
        };
        return result;
    }

    /// <summary>
    /// Lists the fields shown by default: header fields first, then entry fields in the "Entries_"
    /// form, then the create, update and cancel metadata.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var result = new List<string>
        {
            nameof(StkInStock.BillNo),
            nameof(StkInStock.DocumentStatus),
            nameof(StkInStock.Date),
            nameof(StkInStock.BillType),
            nameof(StkInStock.WarehouseNumber),
            nameof(StkInStock.WarehouseName),

            nameof(StkInStock.DepartmentNumber),
            nameof(StkInStock.DepartmentName),

            nameof(StkInStock.SupplierNumber),
            nameof(StkInStock.SupplierName),

            nameof(StkInStock.CustomerNumber),
            nameof(StkInStock.CustomerName),

            nameof(StkInStock.PushFlag),
            
            nameof(StkInStock.EsBillNo),

            // 行表
            $"{nameof(StkInStock.Entries)}_Seq",
            $"{nameof(StkInStock.Entries)}_MaterialNumber",
            $"{nameof(StkInStock.Entries)}_MaterialName",
            $"{nameof(StkInStock.Entries)}_BatchNo",
            $"{nameof(StkInStock.Entries)}_ProduceDate",
            $"{nameof(StkInStock.Entries)}_ExpiryDate",

            $"{nameof(StkInStock.Entries)}_SrcWhAreaNumber",
            $"{nameof(StkInStock.Entries)}_SrcWhAreaName",
            $"{nameof(StkInStock.Entries)}_SrcWhLocNumber",
            $"{nameof(StkInStock.Entries)}_SrcWhLocName",

            $"{nameof(StkInStock.Entries)}_DestWhAreaNumber",
            $"{nameof(StkInStock.Entries)}_DestWhAreaName",
            $"{nameof(StkInStock.Entries)}_DestWhLocNumber",
            $"{nameof(StkInStock.Entries)}_DestWhLocName",

            $"{nameof(StkInStock.Entries)}_Qty",
            $"{nameof(StkInStock.Entries)}_UnitNumber",
            $"{nameof(StkInStock.Entries)}_UnitName",
            $"{nameof(StkInStock.Entries)}_ContainerNumber",
            $"{nameof(StkInStock.Entries)}_OwnerNumber",
            $"{nameof(StkInStock.Entries)}_OwnerName",
            $"{nameof(StkInStock.Entries)}_AuxPropValueNumber",
            $"{nameof(StkInStock.Entries)}_AuxPropValueName",

            $"{nameof(StkInStock.Entries)}_ReturnQty",
            $"{nameof(StkInStock.Entries)}_GrossWeight",
            $"{nameof(StkInStock.Entries)}_PackingVolume",
            $"{nameof(StkInStock.Entries)}_PackingQty",
            $"{nameof(StkInStock.Entries)}_Price",
            $"{nameof(StkInStock.Entries)}_TotalPrice",

            $"{nameof(StkInStock.Entries)}_SrcBillNo",
            $"{nameof(StkInStock.Entries)}_SrcBillEntrySeq",
            $"{nameof(StkInStock.Entries)}_EntryMemo",

            nameof(StkInStock.CreateTime),
            nameof(StkInStock.CreateUserName),
            nameof(StkInStock.UpdateTime),
            nameof(StkInStock.UpdateUserName),
            nameof(StkInStock.IsCancel),
            nameof(StkInStock.CancelTime),
            nameof(StkInStock.CancelUserName),
        };
        return result;
    }

    /// <summary>
    /// Adds the filters before the base call so they are already part of the query when the base
    /// method pages it. The warehouse filter is on the header WarehouseId. The warehouse-area
    /// filter is added twice, once for the entries' source area id and once for their destination
    /// area id. The owner filter is on the entry OwnerId.
    /// </summary>
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, nameof(StkInStock.WarehouseId));
        query.AddWhAreaFilter(columnInfos, ServiceProvider, $"{nameof(StkInStock.Entries)}_{nameof(StkInStockEntry.SrcWhAreaId)}");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, $"{nameof(StkInStock.Entries)}_{nameof(StkInStockEntry.DestWhAreaId)}");
        query.AddOwnerFilter(columnInfos, ServiceProvider, $"{nameof(StkInStock.Entries)}_{nameof(StkInStockEntry.OwnerId)}");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    /// <summary>
    /// The base hook runs first and the shared validation second. Add and update therefore enforce
    /// the same rules.
    /// </summary>
    protected override void OnBeforeAdd(StkInStock entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkInStock entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Validates the bill and throws on the first rule broken, so a bill with several problems
    /// reports only one. It also changes the entries: auxiliary property values are filled, new
    /// entries get an EntryId, and barcode rows get their parent entry's id and seq. Header checks
    /// come first, then entries in list order, then the source-bill check.
    /// </summary>
    private void BeforeSaveHandle(StkInStock entity)
    {
        if (entity.WarehouseId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1023);
        }
        // Any returns a bool despite the variable name. It is true only when a StkBillType exists
        // with this EntityName and the bill's BillType number.
        var billTypeEntity = Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType);
        if (!billTypeEntity)
        {
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        }

        // A null Entries ends validation here, so the entry and source-bill checks are skipped. An
        // empty list goes on through an empty loop, and CheckSrcBill then returns because there
        // are no keys.
        if (entity.Entries == null)
        {
            return;
        }

        // 填充辅助属性值
        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkInStockEntry.MaterialId), nameof(StkInStockEntry.AuxPropValueId), nameof(StkInStockEntry.AuxPropValue), true);

        // Loads all referenced materials in one query, with their navigation collections, so the
        // loop does not query once per entry. If some entry has MaterialId 0, that id is included
        // here, but the loop rejects that entry.
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        var materials = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol().Where(u => materialIds.Contains(u.Id)).ToList();

        foreach (var entry in entity.Entries)
        {
            // The required-field checks run in a fixed order (material, unit, owner, quantity,
            // destination area, destination location). The first one that fails picks the error.
            if (entry.MaterialId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1020);
            }

            if (entry.UnitId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1021);
            }

            if (entry.OwnerId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1022);
            }

            // Rejects a zero or negative quantity, so every saved entry adds stock.
            if (entry.Qty <= 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1026);
            }

            if (entry.DestWhAreaId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1015);
            }

            if (entry.DestWhLocId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1016);
            }

            // First throws if the entry's material id was not among the loaded materials.
            var material = materials.First(u => u.Id == entry.MaterialId);

            // A batch-managed material needs a batch number, and a material that is not
            // batch-managed must have none. An empty string counts as no batch number.
            if (material.IsBatchManage && string.IsNullOrEmpty(entry.BatchNo))
            {
                throw Oops.Bah(StkErrorCode.Stk1001, material.Number);
            }

            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
            {
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            }

            // For IsKfPeriod materials, the produce date and the expiry date are checked in
            // separate blocks so the error says which date is missing.
            if (material.IsKfPeriod)
            {
                if (!entry.ProduceDate.HasValue)
                {
                    throw Oops.Bah(StkErrorCode.Stk1003, material.Number);
                }
            }

            if (material.IsKfPeriod)
            {
                if (!entry.ExpiryDate.HasValue)
                {
                    throw Oops.Bah(StkErrorCode.Stk1004, material.Number);
                }
            }

            // 明细主键赋值  雪花编码
            if (entry.EntryId == 0)
            {
                // A new entry gets a snowflake id now, before it is saved, so the barcode rows
                // below can point to it. An entry that already has an EntryId keeps it.
                entry.EntryId = Yitter.IdGenerator.YitIdHelper.NextId();
            }

            // With a null BarcodeEntries list the lifted comparison is false, so entries without
            // barcodes skip the barcode checks.
            if (entry.BarcodeEntries?.Count > 0)
            {
                // 条码单号不能重复
                var duplicateBarcodeIds = entry.BarcodeEntries.GroupBy(u => u.BarcodeId).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
                if (duplicateBarcodeIds.Count > 0)
                {
                    // Groups the rows by BarcodeId and lists every id that appears more than once.
                    // For example, ids 5, 7 and 5 give the message "5". The check covers one entry
                    // only; the same barcode on two different entries is not caught here.
                    throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", duplicateBarcodeIds));
                }

                // The barcode quantities must add up exactly to the entry quantity. For example,
                // entry Qty 10 with barcode rows of 4 and 5 sums to 9, which fails and reports the
                // entry's Seq.
                var barcodeQty = entry.BarcodeEntries.Sum(u => u.Qty);

                if (entry.Qty != barcodeQty)
                {
                    throw Oops.Bah(StkErrorCode.Stk1013, entry.Seq);
                }

                // 赋值明细Id和明细行号
                foreach (var barcodeEntry1 in entry.BarcodeEntries)
                {
                    // Stamps each barcode row with its owning entry's id and line number. This
                    // runs after the EntryId is assigned above.
                    barcodeEntry1.RelEntryId = entry.EntryId;
                    barcodeEntry1.RelEntrySeq = entry.Seq;
                }
            }
        }

        // Runs after the loop, once every entry has passed its own checks.
        CheckSrcBill(entity);
    }

    /// <summary>
    /// Groups the entries by SrcBillKey. For StkInNotice and StkReceive keys it loads the
    /// referenced source entries and checks their status and the quantities drawn from them; any
    /// other key passes without checks. Only entries that carry a SrcBillEntryId are checked. It is
    /// called both on save and before audit, so at audit the quantities are checked again against
    /// the current source data.
    /// </summary>
    private void CheckSrcBill(StkInStock entity)
    {
        // 校验源单
        var srcBillKeys = GetSrcBillKeys(entity);
        // No entry names a source bill, so there is nothing to check.
        if (srcBillKeys.Count == 0)
        {
            return;
        }
        foreach (var srcBillKey in srcBillKeys)
        {
            // 当前单据当前类型原单对应明细行Id（无源单明细的行不校验，同 GetSrcBillIds）
            var srcBillEntryIds = entity.Entries.Where(u => u.SrcBillKey == srcBillKey && u.SrcBillEntryId != null).Select(u => u.SrcBillEntryId!.Value).ToList();
            // The keys are compared with the source entity type names.
            switch (srcBillKey)
            {
                case nameof(StkInNotice):
                    {
                        // Joins the notice header to its entries on Id, so an entry row's Id holds
                        // its header's Id. It also joins the material, to get the number used in
                        // error messages. Only the entries this bill references are returned.
                        var billEntries = Rep.Change<StkInNotice>().AsQueryable()
                            .LeftJoin<StkInNoticeEntry>((t1, t2) => t1.Id == t2.Id)
                            .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
                            .Where((t1, t2) => srcBillEntryIds.Contains(t2.EntryId))
                            .Select((t1, t2, t3) => new
                            {
                                t1.BillNo,
                                t2.EntryId,
                                t2.EntryStatus,
                                t3.Number,
                                t2.RemainInQty,
                                t2.QtyInspected,
                                t2.InQty,
                                t1.IsNeedQuality
                            }).ToList();

                        foreach (var srcBillEntry in billEntries)
                        {
                            // A source entry that is already finished cannot take any more inbound
                            // quantity.
                            if (srcBillEntry.EntryStatus == StkInNoticeEntryStatus.Finish)
                            {
                                throw Oops.Bah(L.Text["{0} 物料：{1} 行已完成", srcBillEntry.BillNo, srcBillEntry.Number]);
                            }

                            // Adds up every line of this bill that points to the same source
                            // entry, so split lines count together. For example, two lines of 3
                            // and 4 against RemainInQty 6 give 7 > 6 and fail.
                            var qty = entity.Entries.Where(u => u.SrcBillEntryId == srcBillEntry.EntryId).Sum(u => u.Qty);
                            if (qty > srcBillEntry.RemainInQty)
                            {
                                throw Oops.Bah(L.Text["{0} 物料：{1} 数量({2})超出剩余入库数量({3})", srcBillEntry.BillNo, srcBillEntry.Number, qty, srcBillEntry.RemainInQty]);
                            }

                            // 判断质检数量
                            if (srcBillEntry.IsNeedQuality == true && (srcBillEntry.InQty + qty) > srcBillEntry.QtyInspected)
                            {
                                // Thrown when the notice needs quality inspection and the quantity
                                // already received plus this bill's quantity is more than the
                                // inspected quantity. For example, InQty 5 + 4 = 9 > QtyInspected
                                // 8.
                                throw Oops.Bah(L.Text["{0} 物料：{1} 数量({2})超出质检数量({3})", srcBillEntry.BillNo, srcBillEntry.Number, qty, srcBillEntry.QtyInspected]);
                            }
                        }

                        // Except gives the referenced ids that the query did not find, such as an
                        // id of another source type or of a removed row, and all of them are
                        // listed in the error. The comparison is by set, so a repeated id appears
                        // only once.
                        var billEntryIds = billEntries.Select(u => u.EntryId).ToList();
                        // 求差集
                        var notBillEntryIds = srcBillEntryIds.Except(billEntryIds).ToList();
                        if (notBillEntryIds.Count > 0)
                        {
                            throw Oops.Bah(L.Text["源单明细Id不存在：{0}", string.Join(", ", notBillEntryIds)]);
                        }

                        break;
                    }
                // Same as the notice branch, but a receive entry has no quality-inspection limit.
                case nameof(StkReceive):
                    {
                        var billEntries = Rep.Change<StkReceive>().AsQueryable()
                            .LeftJoin<StkReceiveEntry>((t1, t2) => t1.Id == t2.Id)
                            .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
                            .Where((t1, t2) => srcBillEntryIds.Contains(t2.EntryId))
                            .Select((t1, t2, t3) => new
                            {
                                t1.BillNo,
                                t2.EntryId,
                                t2.EntryStatus,
                                t3.Number,
                                t2.RemainInQty,
                            }).ToList();

                        foreach (var srcBillEntry in billEntries)
                        {
                            // A finished receive entry rejects any further quantity.
                            if (srcBillEntry.EntryStatus == StkReceiveEntryStatus.Finish)
                            {
                                throw Oops.Bah(L.Text["{0} 物料：{1} 行已完成", srcBillEntry.BillNo, srcBillEntry.Number]);
                            }

                            // Lines that point to the same receive entry are summed before
                            // comparing with RemainInQty.
                            var qty = entity.Entries.Where(u => u.SrcBillEntryId == srcBillEntry.EntryId).Sum(u => u.Qty);
                            if (qty > srcBillEntry.RemainInQty)
                            {
                                throw Oops.Bah(L.Text["{0} 物料：{1} 数量({2})超出剩余入库数量({3})", srcBillEntry.BillNo, srcBillEntry.Number, qty, srcBillEntry.RemainInQty]);
                            }
                        }

                        // Reports referenced receive entry ids that the query did not return.
                        var billEntryIds = billEntries.Select(u => u.EntryId).ToList();
                        // 求差集
                        var notBillEntryIds = srcBillEntryIds.Except(billEntryIds).ToList();
                        if (notBillEntryIds.Count > 0)
                        {
                            throw Oops.Bah(L.Text["源单明细Id不存在：{0}", string.Join(", ", notBillEntryIds)]);
                        }

                        break;
                    }
            }
        }
    }

    /// <summary>
    /// 获取并去重 SrcBillKey
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    private List<string> GetSrcBillKeys(StkInStock entity)
    {
        // Null, empty and whitespace keys are dropped and repeats removed, so each source type is
        // checked once.
        return entity.Entries.Where(u => !string.IsNullOrWhiteSpace(u.SrcBillKey)).Select(u => u.SrcBillKey).Distinct().ToList();
    }

    /// <summary>
    /// 获取并去重 SrcBillId 
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="srcBillKey"></param>
    /// <returns></returns>
    private List<long> GetSrcBillIds(StkInStock entity, string srcBillKey)
    {
        // Gives the distinct source bill ids for one key, ignoring entries without a SrcBillId. It
        // is passed with the other two helpers to SrcBillRefreshStatus.
        return entity.Entries.Where(u => u.SrcBillKey == srcBillKey && u.SrcBillId != null).Select(u => u.SrcBillId!.Value).Distinct().ToList();
    }

    private List<long> GetSrcTaskIds(StkInStock entity)
    {
        // Collects task ids from every entry that has one, whatever its source key.
        return entity.Entries.Where(u => u.SrcTaskId != null).Select(u => u.SrcTaskId!.Value).Distinct().ToList();
    }

    /// <summary>
    /// The order is base checks, then the source-bill check, then releasing task lock and pre-in
    /// quantities, then posting the stock moves. A throw at any step stops the later ones from
    /// running in this method.
    /// </summary>
    protected override void OnBeforeAudit(StkInStock entity)
    {
        base.OnBeforeAudit(entity);
        CheckSrcBill(entity);

        TaskInvQtyHandle(entity);
        // 更新库存
        UpdateInventory(entity);
    }

    /// <summary>
    /// Runs once the audit is done. Barcodes, batch trace and source-bill status are brought in
    /// line with the posted bill.
    /// </summary>
    protected override void OnAfterAudit(StkInStock entity)
    {
        base.OnAfterAudit(entity);

        // 更新条码，创建条码流水，更新条码单所在仓位，创建条码日志
        UpdateBarcodeInfo(entity);

        // 记录批次追溯
        UpdateBatchTrace(entity);

        // 重新计算 源单状态 
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    /// <summary>
    /// Un-audit is refused when the bill has been fully pushed or when any entry has a returned
    /// quantity, because returns are built on the audited quantities. Otherwise the inventory
    /// posted under the same "审核" operation label used at audit is rolled back for this entity and
    /// id.
    /// </summary>
    protected override void OnBeforeUnAudit(StkInStock entity)
    {
        base.OnBeforeUnAudit(entity);
        if (entity.PushFlag == PushFlag.Full)
        {
            throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo);
        }

        // 已有退货数量的单据不允许反审核
        if(entity.Entries.Any(u=>u.ReturnQty>0))
        {
            throw Oops.Bah(StkErrorCode.StkInStock1004, entity.BillNo);
        }

        // 重新计算库存
        InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    /// <summary>
    /// Barcode rollback runs only when some entry has barcode rows. Batch trace is always rolled
    /// back, and source-bill status is then recomputed with the same helper delegates used after
    /// audit.
    /// </summary>
    protected override void OnAfterUnAudit(StkInStock entity)
    {
        base.OnAfterUnAudit(entity);


        if (entity.Entries.Any(u => u.BarcodeEntries?.Count > 0))
        {
            BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id); 
        }

        // 记录批次追溯
        BatchFileService.RollBatchTrace(EntityName, entity.Id);

        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    /// <summary>
    /// 扣减任务单剩余可执行数量，并释放对应的锁库和在途数量
    /// </summary>
    /// <param name="entity"></param>
    private void TaskInvQtyHandle(StkInStock entity)
    {
        // Loads every task entry that this bill's entries reference in a single query. Entries
        // without a SrcTaskEntryId take no part.
        var query = Rep.Context.Queryable<StkTaskEntry>().Where(u => entity.Entries.Where(p => p.SrcTaskEntryId != null).Select(p => p.SrcTaskEntryId).Contains(u.EntryId)).ToList();
        var invChanges = new List<StkInvChange>();
        foreach (var entry in entity.Entries.Where(u => u.SrcTaskEntryId != null))
        {
            // 任务单可执行数量
            var taskEntry = query.First(u => u.EntryId == entry.SrcTaskEntryId);
            // Uses no more than the task still allows. For example, entry Qty 10 with
            // RemainExecQty 6 gives taskQty 6 and leaves 0. If the task has nothing left, the
            // entry produces no change.
            var taskQty = Math.Min(entry.Qty, taskEntry.RemainExecQty);
            if (taskQty == 0)
            {
                continue;
            }
            // 剩余可执行数量
            taskEntry.RemainExecQty = taskEntry.RemainExecQty - taskQty;

            // 锁库
            if (taskEntry.RelLockInvId != null)
            {
                // Releases the lock by a negative LockQty at the task's source location and
                // container. This only happens when the task holds a lock record.
                invChanges.Add(new StkInvChange()
                {
                    InvLockLogType = StkInvLockLogType.Un_InStock,
                    MaterialId = taskEntry.MaterialId,
                    BatchNo = taskEntry.BatchNo,
                    ProduceDate = taskEntry.ProduceDate,
                    ExpiryDate = taskEntry.ExpiryDate,
                    LockQty = -taskQty,
                    WhLocId = taskEntry.SrcWhLocId!.Value,
                    ContainerId = taskEntry.SrcContainerId,
                    OwnerId = taskEntry.OwnerId,
                    UnitId = taskEntry.UnitId,
                    AuxPropValueId = taskEntry.AuxPropValueId,
                    RelBillKey = EntityName,
                    RelBillType = entity.BillType,
                    RelBillNo = entity.BillNo,
                    RelSeq = entry.Seq,
                    RelBillId = entity.Id,
                    RelBillEntryId = entry.EntryId,
                    RelSourceBillNo = null
                });
            }

            // 在途
            if (taskEntry.RelPreInInvId != null)
            {
                // Releases the in-transit quantity by a negative PreInQty at the task's
                // destination location and container. This only happens when the task holds a
                // pre-in record.
                invChanges.Add(new StkInvChange()
                {
                    InvPreInLogType = StkInvPreInLogType.Un_InStock,
                    MaterialId = taskEntry.MaterialId,
                    BatchNo = taskEntry.BatchNo,
                    ProduceDate = taskEntry.ProduceDate,
                    ExpiryDate = taskEntry.ExpiryDate,
                    PreInQty = -taskQty,
                    WhLocId = taskEntry.DestWhLocId!.Value,
                    ContainerId = taskEntry.DestContainerId,
                    OwnerId = taskEntry.OwnerId,
                    UnitId = taskEntry.UnitId,
                    AuxPropValueId = taskEntry.AuxPropValueId,
                    RelBillKey = EntityName,
                    RelBillType = entity.BillType,
                    RelBillNo = entity.BillNo,
                    RelSeq = entry.Seq,
                    RelBillId = entity.Id,
                    RelBillEntryId = entry.EntryId,
                    RelSourceBillNo = null
                });
            }
        }

        // 更新库存
        InventoryService.UpdateInventory(invChanges, "审核", true);
    }

    /// <summary>
    /// Makes one barcode change per barcode row, marking the barcode as in stock at the entry's
    /// destination area and location under the entry's owner. OpQty replaces the barcode quantity
    /// with the total over all this bill's rows for that barcode. For example, barcode 5 on two
    /// entries with 3 and 2 gives OpQty 5 on both changes. Dates are read from each row's Barcode
    /// navigation, so it has to be populated when this runs.
    /// </summary>
    private void UpdateBarcodeInfo(StkInStock entity)
    {
        // Entries without a BarcodeEntries list are skipped.
        var allBarcodeEntries = entity.Entries.Where(v => v.BarcodeEntries != null).SelectMany(v => v.BarcodeEntries).ToList();


        var barcodeChanges = entity.Entries.Where(entry => entry.BarcodeEntries != null).SelectMany(entry => entry.BarcodeEntries.Select(barcodeEntry =>
        {
            return new BdBarcodeChange()
            {
                OpTranId = null,
                BarcodeId = barcodeEntry.BarcodeId,
                OpQty = allBarcodeEntries.Where(v => v.BarcodeId == barcodeEntry.BarcodeId).Sum(v => v.Qty),
                OpQtyType = OpQtyType.Replace,
                CurStatus = BdBarcodeStatus.inStock,
                BatchNo = barcodeEntry.BatchNo,
                ProduceDate = barcodeEntry.Barcode.ProduceDate,
                ExpiryDate = barcodeEntry.Barcode.ExpiryDate,
                RelBillKey = EntityName,
                RelBillType = entity.BillType,
                RelBillId = entity.Id,
                RelBillEntryId = entry.EntryId,
                RelBillNo = entity.BillNo,
                RelBillEntrySeq = entry.Seq,
                SrcWhAreaId = entry.SrcWhAreaId,
                SrcWhLocId = entry.SrcWhLocId,
                DestWhAreaId = entry.DestWhAreaId,
                DestWhLocId = entry.DestWhLocId,
                SrcOwnerId = null,
                DestOwnerId = entry.OwnerId,
            };
        }));

        // ToList runs the deferred projection, so all changes are built before they are sent in
        // one call.
        BarcodeService.UpdateBarcodeInfo(barcodeChanges.ToList());
    }

    /// <summary>
    /// Builds one trace record per entry, with the header's supplier, customer and date.
    /// BatchStatus falls back to Enable when the entry has no BatchFile.
    /// </summary>
    private void UpdateBatchTrace(StkInStock entity)
    {
        var batchTraces = entity.Entries.Select(entry => new BatchTraceInfo
        {
            BatchNo = entry.BatchNo,
            MaterialId = entry.MaterialId,
            ProduceDate = entry.ProduceDate,
            ExpiryDate = entry.ExpiryDate,
            BatchStatus = entry.BatchFile?.BatchStatus ?? BdBatchStatus.Enable,
            Qty = entry.Qty,
            UnitId = entry.UnitId,
            SupplierId = entity.SupplierId,
            CustomerId = entity.CustomerId,
            BillKey = EntityName,
            BillNo = entity.BillNo,
            BillDate = entity.Date,
            BillType = entity.BillType,
            BillEntrySeq = entry.Seq,
            BillId = entity.Id,
            BillEntryId = entry.EntryId,
            OrderBillNo = null
        }).ToList();

        BatchFileService.BatchTrace(batchTraces);
    }


    /// <summary>
    /// Each entry with a source location yields two moves: a MoveOut of the negative quantity at
    /// the source and a MoveIn of the positive quantity at the destination. For example, 8 units
    /// from location A to B give -8 at A and +8 at B. An entry without a source location yields
    /// only the MoveIn. Both moves use the entry's own container.
    /// </summary>
    private void UpdateInventory(StkInStock entity)
    {
        var invChanges = entity.Entries.SelectMany(u =>
        {
            var invChange = new List<StkInvChange>();

            // 移出库存
            if (u.SrcWhLocId != null)
            {
                invChange.Add(new StkInvChange()
                {
                    InvLogType = StkInvLogType.MoveOut,
                    MaterialId = u.MaterialId,
                    BatchNo = u.BatchNo,
                    ProduceDate = u.ProduceDate,
                    ExpiryDate = u.ExpiryDate,
                    Qty = -u.Qty,
                    WhLocId = u.SrcWhLocId!.Value,
                    SourceWhLocId = null,
                    ContainerId = u.ContainerId,
                    OwnerId = u.OwnerId,
                    UnitId = u.UnitId,
                    AuxPropValueId = u.AuxPropValueId,
                    RelBillKey = EntityName,
                    RelBillType = entity.BillType,
                    RelBillNo = entity.BillNo,
                    RelSeq = u.Seq,
                    RelBillId = entity.Id,
                    RelBillEntryId = u.EntryId,
                    RelSourceBillNo = u.SrcBillNo
                });
            }
            // 添加到库存
            invChange.Add(new StkInvChange()
            {
                InvLogType = StkInvLogType.MoveIn,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                Qty = u.Qty,
                WhLocId = u.DestWhLocId,
                SourceWhLocId = u.SrcWhLocId,
                ContainerId = u.ContainerId,
                OwnerId = u.OwnerId,
                UnitId = u.UnitId,
                AuxPropValueId = u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillType = entity.BillType,
                RelBillNo = entity.BillNo,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = u.SrcBillNo,
            });
            return invChange;
        }).ToList();

        InventoryService.UpdateInventory(invChanges, "审核", true);
    }

    /// <summary>
    /// Builds, and returns without saving, a draft out-notice for the quantities of an audited bill
    /// that have not been returned. Its bill type must allow returns.
    /// </summary>
    [HttpPost("pushOutNotice")]
    public StkOutNotice PushOutNotice(IdInput input)
    {
        var entity = Rep.AsQueryable().IncludeNavCol().First(u => u.Id == input.Id);
        if (entity == null)
        {
            throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
        }

        // 获取业务类型扩展数据
        var storageExt = ServiceProvider.GetService<StkBillTypeExtService>().GetExtList<StkBillTypeExtStkInStock>(EntityName).GetAwaiter().GetResult();
        var billTypeExt = storageExt.FirstOrDefault(u => u.Item1.Number == entity.BillType);
        // When no bill type matches, FirstOrDefault gives a default tuple with both parts null,
        // which is reported as an unknown bill type.
        if (billTypeExt.Item1 == null && billTypeExt.Item2 == null)
        {
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        }
        if (!billTypeExt.Item2.AllowReturn)
        {
            throw Oops.Bah(StkErrorCode.StkInStock1002, entity.BillType);
        }
        if (entity.DocumentStatus != DocumentStatus.Audit)
        {
            throw Oops.Bah(StkErrorCode.StkInStock1003, entity.BillNo);
        }

        // Takes the next bill type number from the first NextEntries row whose target is
        // StkOutNotice. It is null when no such row exists.
        var nextBillTypeNumber = billTypeExt.Item1.NextEntries?.FirstOrDefault(u => u.NextEntityName == nameof(StkOutNotice))?.NextBillTypeNumber;

        // 推送为出库通知单
        var result = new StkOutNotice
        {
            DocumentStatus = DocumentStatus.Draft,
            Memo = null,
            EsBillNo = entity.EsBillNo,
            EsId = entity.EsId,

            Date =DateTime.Now.Date,
            BillType = nextBillTypeNumber,
            Status = StkOutNoticeStatus.Create,

            // 表头仓库默认为入库单的仓库
            // 业务类型-是否涉及仓库
            WarehouseId = entity.WarehouseId,
            Warehouse = entity.Warehouse,
            //输入框-部门
            DepartmentId = entity.DepartmentId,
            Department = entity.Department,
            // 输入框-供应商
            SupplierId = entity.SupplierId,
            Supplier = entity.Supplier,
            // 输入框-客户
            CustomerId = entity.CustomerId,
            Customer = entity.Customer,

            PushFlag = PushFlag.No,

            Entries = new(),
        };

        // Only entries with some quantity not yet returned are copied, and the remainder becomes
        // both Qty and RemainOutQty. For example, Qty 10 with ReturnQty 3 gives 7. Seq numbers run
        // 1, 2, 3 over the copied entries only. The source fields point back to this bill and
        // entry so returns can be counted later.
        foreach (var entry in entity.Entries.Where(u => u.Qty - u.ReturnQty > 0))
        {
            var remainQty = entry.Qty - entry.ReturnQty;
            result.Entries.Add(new StkOutNoticeEntry
            {
                Seq = result.Entries.Count + 1,

                EsEntryId = entry.EsEntryId,

                EntryStatus = StkOutNoticeEntryStatus.Create,

                MaterialId = entry.MaterialId,
                Material = entry.Material,

                BatchNo = entry.BatchNo,
                BatchFile = entry.BatchFile,

                ProduceDate = entry.ProduceDate,
                ExpiryDate = entry.ExpiryDate,

                WhAreaId = entry.DestWhAreaId,
                WhArea = entry.DestWhArea,
                WhLocId = entry.DestWhLocId,
                WhLoc = entry.DestWhLoc,

                Qty = remainQty,
                OutQty = 0,
                AllocateQty = 0,
                RemainOutQty = remainQty,

                //输入框-计量单位
                UnitId = entry.UnitId,
                Unit = entry.Unit,

                // 输入框-货主物料信息
                OwnerId = entry.OwnerId,
                Owner = entry.Owner,

                // 输入框-辅助属性组合-基础数据
                AuxPropValueId = entry.AuxPropValueId,
                AuxPropValue = entry.AuxPropValue,

                GrossWeight = entry.GrossWeight,
                PackingVolume = entry.PackingVolume,
                PackingQty = entry.PackingQty,
                Price = entry.Price,
                TotalPrice = entry.TotalPrice,

                SrcBillKey = this.EntityName,
                SrcBillNo = entity.BillNo,
                SrcBillEntrySeq = entry.Seq,
                SrcBillId = entity.Id,
                SrcBillEntryId = entry.EntryId,
                EntryMemo = null,
                MadeQty = 0,
            });

        }
        // Every entry has been fully returned, so there is nothing to push.
        if (result.Entries.Count == 0)
        {
            throw Oops.Bah(StkErrorCode.StkInStock1001, entity.BillNo);
        }
        return result;
    }

    /// <summary>
    /// 刷新源单行状态
    /// </summary>
    /// <param name="billNos"></param>
    [HttpPost("refreshStatus")]
    public void RefreshStatus(List<string> billNos)
    {
        // Turns bill numbers into ids; numbers that match no bill are ignored.
        var ids = Rep.Context.Queryable<StkInStock>().Where(u => billNos.Contains(u.BillNo)).Select(u => u.Id).ToList();

        RefreshStatus(ids);
    }

    /// <summary>
    /// Sets each entry's ReturnQty to the total Qty of audited out-notice entries that name this
    /// bill as their StkInStock source and this entry as their source entry. For example, audited
    /// notices of 4 and 3 give ReturnQty 7, and draft notices count for nothing. It then refreshes
    /// the status of any StkReceive bills these entries came from.
    /// </summary>
    [NonAction]
    public void RefreshStatus(List<long> ids)
    {
        string srcBillKey = this.EntityName;
        var entityList = Rep.Context.Queryable<StkInStock>().Includes(u => u.Entries).Where(u => ids.Contains(u.Id)).ToList();
        foreach (var entity in entityList)
        {
            // Runs one query per bill and keeps only out-notices that are audited.
            var pushEntries = Rep.Context.Queryable<StkOutNoticeEntry>().LeftJoin<StkOutNotice>((te, t) => te.Id == t.Id)
            .Where((te, t) => t.DocumentStatus == DocumentStatus.Audit
                && te.SrcBillKey == srcBillKey
                && te.SrcBillId == entity.Id).ToList();
            foreach (var entry in entity.Entries)
            {
                var retunedQty = pushEntries.Where(u => u.SrcBillEntryId == entry.EntryId).Sum(u => u.Qty);
                entry.ReturnQty = retunedQty;
            }
            // Writes all entries and then the header with full-row updates.
            Rep.Context.Updateable(entity.Entries).ExecuteCommand();
            Rep.Context.Updateable(entity).ExecuteCommand();
        }

        // Only StkReceive sources are refreshed here. The ids are made distinct so each receive
        // bill is refreshed once.
        var srcIds = entityList.SelectMany(u => u.Entries.Where(p => p.SrcBillKey == nameof(StkReceive) && p.SrcBillId != null).Select(p => p.SrcBillId!.Value)).Distinct().ToList();
        if (srcIds.Count > 0)
        {
            ServiceProvider.GetService<StkReceiveService>().RefreshStatus(srcIds);
        }
    }

    /// <summary>
    /// 批量推送
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("push")]
    public Task<List<ExecResult>> Push(IdsInput input)
    {
        // Runs the action for each id through the base ExecActions and wraps the results in a
        // completed task. The work inside is blocking.
        return Task.FromResult(ExecActions(input.Ids, (id) =>
        {
            var entity = Rep.GetFirst(u => u.Id == id);
            if (entity == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }
            // A bill whose PushFlag is already Full is refused.
            if (entity.PushFlag == PushFlag.Full)
            {
                throw Oops.Bah(StkErrorCode.Stk1029, entity.BillNo);
            }

            var storageExt = ServiceProvider.GetService<StkBillTypeExtService>();
            var billTypeExt = storageExt.GetExtList<StkBillTypeExtStkInStock>(EntityName).GetAwaiter().GetResult().FirstOrDefault(u => u.Item1.Number == entity.BillType);
            if (billTypeExt.Item1 == null && billTypeExt.Item2 == null)
            {
                throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
            }
            // The bill type must name a push setting, and that setting must exist.
            if (string.IsNullOrEmpty(billTypeExt.Item2.PushSettingNumberToUse))
            {
                throw Oops.Bah(StkErrorCode.Stk1030, entity.BillType);
            }
            var syncPushSetting = ServiceProvider.GetService<SqlSugarRepository<EsSyncPushSetting>>().GetFirst(u => u.Number == billTypeExt.Item2.PushSettingNumberToUse);
            if (syncPushSetting == null)
            {
                throw Oops.Bah(StkErrorCode.Stk1031, billTypeExt.Item2.PushSettingNumberToUse);
            }
            var esType = syncPushSetting?.EsType;
            var settingNumber = syncPushSetting?.Number;
            // Pushes the bill by its number using the setting's number and EsType, and reads only
            // the first result. A status other than Success becomes an error carrying the external
            // message; on success that message is returned.
            var resul = ServiceProvider.GetService<ExternalSystem.ExternalSyncService>().Push(new ExternalSystem.Dto.EsSyncPushInput2
            {
                BillNo = entity.BillNo,
                SettingNumber = settingNumber,
                EsType = esType
            })
            .GetAwaiter().GetResult().First();
            if (resul.Status != ExternalSystem.Dto.EsSyncHandleStatus.Success)
            {
                throw Oops.Bah(resul.Message);
            }

            if (resul.Status != ExternalSystem.Dto.EsSyncHandleStatus.Success)
            {
                throw Oops.Bah(resul.Message);
            }

            return resul.Message;
        }));
    }

    /// <summary>
    /// Sets PushFlag back to No and saves the bill, so Push, which refuses only Full, will accept
    /// it again.
    /// </summary>
    [HttpPost("resetPush")]
    public Task<List<ExecResult>> ResetPush(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, (id) =>
        {
            var entity = Rep.GetFirst(u => u.Id == id);
            if (entity == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }
            // 重置推送标志
            entity.PushFlag = PushFlag.No;
            Rep.Update(entity);
            return L.Text["单据编号：{0} 重置推送成功", entity.BillNo];
        }));

    }

    /// <summary>
    /// Loads a bill with its navigations and clears its identity, number, approval, cancel and
    /// update data. CreateTime is set to now and PushFlag to No, so the copy looks like a new
    /// draft. Nothing is saved here.
    /// </summary>
    [HttpGet("copyForEdit")]
    public async Task<StkInStock> CopyForEdit([FromQuery] IdInput input)
    {
        var entity = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);

        entity.Id = 0;
        entity.BillNo = null;
        entity.DocumentStatus = DocumentStatus.Draft;
        entity.ApproveTime = null;
        entity.ApproveUserId = null;
        entity.ApproveUserName = null;
        entity.IsCancel = false;
        entity.CancelTime = null;
        entity.CancelUserId = null;
        entity.CancelUserName = null;
        entity.CreateTime = DateTime.Now;
        entity.CreateUserId = null;
        entity.CreateUserName = null;
        entity.UpdateTime = null;
        entity.UpdateUserId = null;
        entity.UpdateUserName = null;
        entity.PushFlag = PushFlag.No;

        foreach (var entry in entity.Entries)
        {
            // Zeroing Id and EntryId makes the entries new, and BeforeSaveHandle gives each one a
            // fresh EntryId when the copy is saved. Source bill and task links and ReturnQty are
            // cleared so the copy draws on nothing.
            entry.Id = 0;
            entry.EntryId = 0;
            entry.SrcBillKey = null;
            entry.SrcBillNo = null;
            entry.SrcBillEntrySeq = null;
            entry.SrcBillId = null;
            entry.SrcBillEntryId = null;
            entry.SrcTaskId = null;
            entry.SrcTaskEntryId = null;
            entry.ReturnQty = 0;
            // The copy starts with an empty barcode list, so the original's barcode rows are not
            // linked to it.
            entry.BarcodeEntries = new();
        }

        return entity;
    }
}
