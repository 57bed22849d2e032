/*
 * Defines the local-bill model that builds an outbound stock bill (StkOutStock) from an approved
 * task (StkTask) on the handheld, with a single source bill per transaction because IsMultiSource
 * is false. Initialization writes today's date into the scan head and then refreshes the display,
 * whose source list pairs each source head's number with its EsSrcBillNo value. A typed number
 * finds a task through its own numbers or those of the linked StkOutNotice, and the task is then
 * loaded through the base GetBill. The destination bill type is read from the next-bill
 * configuration of the first scanned detail. The nested schema declares the editable head fields
 * (date, customer, department) and the barcode columns.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock
{
    /// <summary>
    /// 本地建单: 任务单 -> 出库单
    /// </summary>
    public class PdaLocalBillStkTask_StkOutStockModel : PdaLocalBillModel<StkTask, StkOutStock, StkTaskEntry, StkOutStockEntry>
    {
        /// <summary>
        /// 唯一键
        /// </summary>
        public override string Key { get; } = "StkTask_StkOutStock";

        /// <summary>
        /// 配置
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig()
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams()
            {
                IsMultiSource = false
            }
        };

        /// <summary>
        /// The service provider is passed unchanged to the base constructor; this model keeps no
        /// state of its own beyond Key and Config.
        /// </summary>
        public PdaLocalBillStkTask_StkOutStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 单据数据初始化
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            // The base initialization runs first, and the date set below is written on top of
            // whatever the base prepared.
            base.BillDataInitialization(pdaData);
            PdaLocalBillData billData = GetPdaData(pdaData.TranId);
            // "date" is the Fieldname of the first DestHead column, whose FieldDataKey is
            // ScanHead.Date; DateTime.Now.Date drops the time, so a bill opened at 15:42 gets
            // midnight of that day in the server's local time.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            // Refreshing here makes the first display already show the new date and the source
            // bill list.
            RefreshShow(pdaData.TranId);
        }

        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // The list offers only approved tasks, the same filter that GetBillForBillNo applies,
            // so a task that cannot be found by number never appears here either.
            // Each row's key is the task id as a string, and its title joins both numbers, e.g.
            // BillNo "T001" with SrcBillNo "N009" shows "T001[N009]".
            return await base.QueryBillList(input, r => new PdaLookupOutput()
            {
                Key = r.Id + "",
                Title = r.BillNo + "[" + r.SrcBillNo + "]",
                SubTitle = r.Date?.ToString("yyyy-MM-dd"),
            });
        }

        public override void RefreshShow(long tranId)
        {
            // The base refresh runs first, and SourceBill is then replaced with this model's own
            // format.
            base.RefreshShow(tranId);
            PdaLocalBillData billData = GetPdaData(tranId);
            // One entry per source head, so an empty SourceHeads gives an empty list; a head with
            // SrcBillNo "N009" and EsSrcBillNo "E12" shows "N009 - E12".
            GetPdaShow(tranId).SourceBill = billData.SourceHeads.Select(r =>
            {
                return $"{r.SrcBillNo} - {r["EsSrcBillNo"]}";
            }).ToList();
        }

        /// <summary>
        /// 根据单据号获取单据
        /// </summary>
        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // The left join on SrcBillId lets one typed number match any of four fields: the
            // task's BillNo or SrcBillNo, or the notice's EsBillNo or OrderBillNo. FirstAsync has
            // no ordering, so if two approved tasks share, for example, the same order number,
            // which one is taken is not fixed.
            var result = await SourceRep.AsQueryable()
                .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                .Where((t1, t2) => t1.DocumentStatus == DocumentStatus.已审核)
                .Where((t1, t2) => t1.BillNo == input.BillNo ||
                                   t1.SrcBillNo == input.BillNo ||
                                   t2.EsBillNo == input.BillNo ||
                                   t2.OrderBillNo == input.BillNo)
                .Select((t1, t2) => t1)
                .IncludeNavCol(false)
                .FirstAsync();
            // Only approved tasks pass the filter, so a draft task with the typed number also ends
            // up here.
            if (result == null)
            {
                // A number with no approved match returns null instead of throwing, leaving the
                // caller to deal with the empty result.
                return null;
            }
            // Only the found id, as a string, is handed on, together with the caller's Key and
            // TranId; the lookup and detail fields stay null and IsLocalBill is false.
            return await GetBill(new PdaLocalBillLookSelectInput()
            {
                Key = input.Key,
                TranId = input.TranId,
                LookupDataKey = null,
                LookupKey = null,
                Id = result.Id + "",
                DetailIndex = null,
                IsLocalBill = false,
            });
        }

        /// <summary>
        /// 获取目标单据类型
        /// </summary>
        protected override async Task<string> GetBillType(long tranId)
        {
            // The type is derived from the first scanned detail alone, so ScanDetails must hold at
            // least one entry when this runs, or indexing [0] throws.
            PdaLocalBillData billData = GetPdaData(tranId);
            // Joins each bill type to its next-bill entries on Id and keeps the type whose Number
            // equals the detail's DestBillType and whose EntityName equals its SrcBillKey. Of its
            // next entries, only one targeting StkOutStock counts, and that entry's
            // NextBillTypeNumber is returned.
            string destBillType = await Rep.Change<StkBillType>().AsQueryable()
                .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
                .Where((t1, t2) => t1.Number == billData.ScanDetails[0].DestBillType &&
                    t1.EntityName == billData.ScanDetails[0].SrcBillKey)
                .Where((t1, t2) => t2.NextEntityName == nameof(StkOutStock))
                .Select((t1, t2) => t2.NextBillTypeNumber)
                .FirstAsync();
            // A missing configuration row and a configured but empty number are both treated as
            // not found.
            if (string.IsNullOrEmpty(destBillType))
            {
                // The localized message fills three placeholders with the head's DestBillType, the
                // target entity name and the detail's SrcBillKey.
                throw Oops.Bah(L.Text["没有找到单据类型配置: 源单类型[{0}], 目标单类型[{1}], 源单单据类型[{2}]",
                    billData.ScanHead.DestBillType, nameof(StkOutStock), billData.ScanDetails[0].SrcBillKey]);
            }
            // The returned number is the bill type the outbound stock bill is created with.
            return destBillType;
        }

        /// <summary>
        /// 单据配置
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema
        {
            /// <summary>
            /// 物料列表字段
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; set; } = null;

            /// <summary>
            /// 头部字段
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn()
                {
                    // SetScanHeadValue in BillDataInitialization writes to this column through the
                    // Fieldname "date". The two lookup columns that follow copy the chosen
                    // record's Id, Number and Name into the Customer and Department fields of the
                    // scan head.
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date",
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "customerName",
                    Caption = L.Text["客户"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup()
                    {
                        LookupKey = "BdCustomerModel",
                        LookupDataKey = "ScanHead.Customer",
                        LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("CustomerId","Id"),
                            new PdaLookupMapping("CustomerNumber","Number"),
                            new PdaLookupMapping("CustomerName","Name"),
                        }
                    }
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "departmentName",
                    Caption = L.Text["部门"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup()
                    {
                        LookupKey = "BdDepartmentModel",
                        LookupDataKey = "ScanHead.Department",
                        LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("DepartmentId","Id"),
                            new PdaLookupMapping("DepartmentNumber","Number"),
                            new PdaLookupMapping("DepartmentName","Name"),
                        }
                    }
                },
            };

            /// <summary>
            /// 条码头部字段
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn()
                {
                    // The hidden id column keeps the barcode's internal key without showing it.
                    // Every barcode column is read-only except scanQty, which binds to ScanQty, so
                    // the entered quantity can differ from the barcode's own qty shown beside it.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "material.Number",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "material.Name",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "whAreaName",
                    Caption = L.Text["库区名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "whLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanQty",
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
            };

            /// <summary>
            /// 单据连接
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink()
            {
                SourceKey = nameof(StkTask),
                SourceTitle = L.Text["任务单"],
                DestKey = nameof(StkOutStock),
                DestTitle = L.Text["出库单"],
                Rob = 1,
            };
        }
    }
}
