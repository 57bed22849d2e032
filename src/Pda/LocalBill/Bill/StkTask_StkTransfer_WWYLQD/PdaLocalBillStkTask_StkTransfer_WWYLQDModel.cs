/*
 * Drives PDA stock transfers built from stock tasks that are joined to outbound notices, with its
 * own schema. The head shows the work bill number, the work group and an editable destination area
 * and location. Opening a bill by number can match several tasks; each one is loaded through
 * GetBill, which also records the current user as the task's picker the first time the task is
 * opened. The list query shows approved, unfinished tasks along with their work bill, supplier,
 * group and picker. After source info is set, the work bill number and group are copied into the
 * scan head. Deleting a barcode rebuilds the scan counts by replaying the remaining barcodes
 * through the task barcode operation.
 */
using Admin.NET.Core;
using Microsoft.Extensions.Caching.Memory;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using MapsterMapper;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.Linq.Expressions;
using System.Security.Claims;
using Lanvirex.Application.ErrorCodes;

using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Pda;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity.Proj;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_WWYLQD
{
    /// <summary>
    /// 外物流（个人）任务调拨
    /// </summary>
    public class PdaLocalBillStkTask_StkTransfer_WWYLQDModel: Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer.PdaLocalBillStkTask_StkTransferModel
    {
        /// <summary>
        /// 模组键
        /// </summary>
        public override string Key { get; } = "StkTask_StkTransfer_WWYLQD";
        
        /// <summary>
        /// 外物流（个人）任务调拨单模组配置
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig()
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams()
        };
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public PdaLocalBillStkTask_StkTransfer_WWYLQDModel(IServiceProvider serviceProvider) : base(serviceProvider)
        { }
        
        /// <summary>
        /// 模组初始化
        /// 子类如有需要模组初始化的操作可继承重写该方法
        /// </summary>
        public override void Initialization()
        {
            // Same pattern as the other task-transfer modules: base setup first, then the handler
            // list is cleared so that only the three handlers below are used, in the order they
            // are added.
            base.Initialization();
            
            // 清空扫码处理执行器
            Config.BillParams.ScanBarcodeOperations.Clear();
            // 3. 库区扫描处理
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation(ServiceProvider));
            // 4. 任务条码处理
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider));
            // 5. 来源单据条码处理
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
        }


        /// <summary>
        /// 获取单据 根据单据编号
        /// </summary>
        /// <returns></returns>
        public override async Task<dynamic> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // The filters are registered on the repository's shared context before the query, so
            // the task lookup below is scoped by warehouse, both entry areas and owner; what each
            // filter admits is decided by these extension methods.
            SourceRep.Context.AddWarehouseFilter<StkTask>(ServiceProvider, u => u.WarehouseId);  // 任务表仓库过滤
            SourceRep.Context.AddWhAreaFilter<StkTaskEntry>(ServiceProvider, u => u.SrcWhAreaId); //条目表调出库区过滤
            SourceRep.Context.AddWhAreaFilter<StkTaskEntry>(ServiceProvider, u => u.DestWhAreaId); //条目表调入库区库区
            SourceRep.Context.AddOwnerFilter<StkTaskEntry>(ServiceProvider, u => u.OwnerId);//条目表货主过滤
            
            // The link parameters for this transaction supply the allowed source bill types; a
            // task whose SrcBillType is not in that list is never matched, whatever its number.
            var linkParam = GetLinkParam(input.TranId);
            // The input number may be a task number, a source bill number or the work bill number
            // of the joined outbound notice. The join is a left join, so a task without a notice
            // can still match on the first two. Several tasks can share one work bill number, so
            // more than one row may come back.
            var tasks = await SourceRep
                .AsQueryable()
                .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                .Where((t1, t2) => linkParam.SourceBillTypes.Contains(t1.SrcBillType)
                                   && (t1.BillNo == input.BillNo || t1.SrcBillNo == input.BillNo||t2.WorkBillNo == input.BillNo)).ToListAsync();
            // With no matching task the method returns null instead of raising an error.
            if (tasks == null||tasks.Count <= 0)
                return null;
            
            // Every matched task is loaded with isException set to true. The value returned at the
            // end is read back from the transaction's PDA data, not taken from these calls.
            foreach (var task in tasks)
            {
                // The task id is passed as a string; GetBill parses it back with long.Parse and
                // uses it as the key of the picker record.
                await GetBill(new PdaLocalBillLookSelectInput
                {
                    Key = input.Key,
                    TranId = input.TranId,
                    // ReSharper disable once PossibleInvalidOperationException
                    Id = task.Id.ToString()!,
                    DetailIndex = null,
                    IsLocalBill = false,
                    LookupDataKey = null,
                    LookupKey = null,
                }, true);
            }

            // The state is read by TranId after all the loads, so the result reflects what the
            // GetBill calls left in this transaction.
            return GetPdaData(input.TranId);
        }

        /// <summary>
        /// 查询单据列表 
        /// </summary>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // Left joins keep tasks that have no outbound notice or no picker record; their work
            // bill, supplier, group or picker fields are then empty. The source bill type is fixed
            // to "CKSQD" here rather than taken from the link parameters. Paging comes from
            // input.Page and input.PageSize.
            var tasks = await SourceRep.Context.Queryable<StkTask,StkOutNotice,ProjIngredient>((t1,t2,t3)=>new JoinQueryInfos(JoinType.Left,t1.SrcBillId==t2.Id,JoinType.Left,t1.Id==t3.BillId))
                .Where((t1,t2,t3)=>t1.DocumentStatus==DocumentStatus.已审核&&t1.Status != StkTaskStatus.Finished &&t1.SrcBillType=="CKSQD")
                .Select((t1,t2,t3)=>new{ t1.Id,t1.BillNo,t1.SrcBillNo,t1.Date ,t2.WorkBillNo,t2.SupplierName,t3.UserName,t2.WorkGroup})
                .ToPagedListAsync(input.Page, input.PageSize);
            // The paging fields are copied unchanged. Each item's key is the task id, and its
            // title has the form BillNo[SrcBillNo]; for example, task T001 from source S009 shows
            // as "T001[S009]". The subtitle holds the date as yyyy-MM-dd, then the work bill,
            // supplier, group and picker, each on its own line.
            return new SqlSugarPagedList<PdaLookupOutput>
            {
                Page = tasks.Page,
                PageSize = tasks.PageSize,
                Total = tasks.Total,
                TotalPages = tasks.TotalPages,
                HasPrevPage = tasks.HasPrevPage,
                HasNextPage = tasks.HasNextPage,
                Items = tasks.Items.Select(d => new PdaLookupOutput
                {
                    Key = d.Id.ToString(),
                    Title = $"{d.BillNo}[{d.SrcBillNo}]",
                    SubTitle = $"{d.Date:yyyy-MM-dd}\r\n工单号: {d.WorkBillNo}\r\n供应商: {d.SupplierName}\r\n班组: {d.WorkGroup}\r\n配料人: {d.UserName}"
                }).ToList()
            };
        }
        
        /// <summary>
        /// 获取单据数据
        /// </summary>
        /// <param name="input"></param>
        /// <param name="isException"></param>
        public override async Task<dynamic> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
        {
           // The base load runs first, so a failure there (with isException true) stops the method
           // before any picker row is written.
           var pdaBillData = await base.GetBill(input, isException);
           // input.Id must be a numeric task id; a non-numeric value makes long.Parse throw.
           var billId = long.Parse(input.Id);
           var ingredientRep = Furion.App.GetService< SqlSugarRepository<ProjIngredient>>(ServiceProvider);
           // Only the first user to open a task is recorded; later openers find the existing row
           // and the stored picker is not changed.
           var isEx = await ingredientRep.IsAnyAsync(r => r.BillId == billId);
           if (isEx)
           {
               return pdaBillData;
           }
           // The picker row links the task id to the current user's id and name; QueryBillList and
           // AfterSetSourceInfo read the name back through the BillId join.
           await ingredientRep.InsertAsync(new ProjIngredient()
           {
               BillId = billId,
               UserId=CurUserId,
               UserName=CurUserName,
           });
           return pdaBillData;
        }
        
        /// <summary>
        /// 设置单据原始信息后
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="hands"></param>
        /// <param name="sourceDetails"></param>
        /// <param name="barcode"></param>
        public override void AfterSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> hands, List<PdaLocalBillSourceDetail> sourceDetails, BdBarcode barcode)
        {
            // The base processing runs first; the lines below only add head values on top of it.
            base.AfterSetSourceInfo(tranId, hands, sourceDetails, barcode);
            // With no source heads there is no task to look up, so the head is left as the base
            // set it.
            if (hands == null || hands.Count <= 0)
                return;
            
            // Only the first head is used, and its SrcBillId is compared with the task id (t1.Id)
            // below, so it must parse as a long.
            long billId = long.Parse(hands[0].SrcBillId);
            // The task must still be approved and unfinished; otherwise First finds no row and no
            // head values are set. The picker join is selected here but only the work bill number
            // and group are used.
            var mesWorkReport = SourceRep.AsQueryable().LeftJoin<StkOutNotice>((t1,t2)=>t1.SrcBillId==t2.Id)
                .LeftJoin<ProjIngredient>((t1, t2, t3)=>t1.Id==t3.BillId)
                .Where((t1, t2, t3)=>t1.DocumentStatus == DocumentStatus.已审核 && t1.Status != StkTaskStatus.Finished && t1.Id == billId)
                .Select((t1,t2,t3)=>new
                {   t1.Id,t1.BillNo,t1.SrcBillNo,t1.Date,t2.WorkBillNo,t3.UserName,t2.WorkGroup
                })
                .First();

            // A missing or finished task, or one that is not approved, leaves the scan head
            // unchanged.
            if (mesWorkReport == null)
                return;
            
            // The values are written under the keys WorkBillNo and WorkGroup of this transaction's
            // scan head; a task without an outbound notice writes empty values.
            SetScanHeadValue(tranId, "WorkBillNo", mesWorkReport.WorkBillNo);
            SetScanHeadValue(tranId, "WorkGroup", mesWorkReport.WorkGroup);
        }
        
        /// <summary>
        /// 获取合计显示信息
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="scanDetails"></param>
        public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
        {
            // Totals rows with no IsHidden entry are kept. Rows whose IsHidden converts to true
            // are dropped. A row with IsHidden false stays visible.
            return base.GetTotalShowDetails(tranId, scanDetails).Where(r=>
            {
                return !r.Contains("IsHidden", true) || !Convert.ToBoolean(r["IsHidden"]);
            }
            ).ToList();
        }
        
        /// <summary>
        /// 删除条码，由于有商品统计，需要重新统计，无法直接调用基类
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="detailId"></param>
        public override Task DeleteBarcode(long tranId, string detailId)
        {
            // The transaction's data is changed in place; no new data object is built.
            var pdaData = GetPdaData(tranId);
            // An unknown detail id raises Pda1029 with the id, before any list is touched.
            if (pdaData.BarcodeList.Find(r=>r.DetailId==detailId)==null)
                throw Oops.Bah(PdaErrorCode.Pda1029,  detailId);
            
            // The kept list holds every barcode except those with the given DetailId, so all
            // barcodes that share that detail are removed together.
            List<PdaLocalBillBarcode> tmpPdaBarcodes = new List<PdaLocalBillBarcode>();
            pdaData.BarcodeList.ForEach(b=>
            {
                if (b.DetailId != detailId)
                    tmpPdaBarcodes.Add(b);
            });
            // The barcode list and the detail-to-barcode links are emptied, so the replay below
            // rebuilds them from nothing.
            pdaData.BarcodeList.Clear();
            pdaData.DetailIncludeBarcodes.Clear();
            pdaData.ScanDetails.ForEach(r =>
            {
                //扫描数置0
                r.ScanQty = 0;//表体的商品一定要先删除，否则导致再扫商品至目标数量时，单别限制提示 目标数量超出数量
            });
            // Each kept barcode is scanned again with IsRepeat true and an empty barcode list and
            // property set; the counts after deletion are whatever this replay produces.
            foreach (PdaLocalBillBarcode pdaBarcode in tmpPdaBarcodes)
            {
                // The operation is resolved from the service provider on each pass, and the value
                // returned by Operation is not used.
                Furion.App.GetService<ProjPdaLocalBillTaskBarcodeOperation>(ServiceProvider).Operation(new PdaLocalBillScanBarcodeArgs
                    {
                        TranId=tranId,
                        Key=Key,
                        BarcodeString=pdaBarcode.Barcode.Barcode,
                        Barcodes = new List<BdBarcode>(),
                        IsResult=false,
                        IsRepeat=true,
                        Properties = new Dictionary<string,object>()
                        
                    });
            }
           // The display is refreshed once, after all the replays, so it shows the rebuilt counts.
           RefreshShow(tranId);
           return Task.CompletedTask;
        }
        
        
        /// <summary>
        /// 外物流（个人）任务调拨单配置结构
        /// </summary>
        /// <returns></returns>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// 单表体配置
            /// </summary>
            /// <returns></returns>
            public List<PdaLocalBillColumn> BillDetail { get; }

            /// <summary>
            /// 单表头配置，对应当前单表头
            /// </summary>
            /// <returns></returns>
            public List<PdaLocalBillColumn> DestHead { get; } = new List<PdaLocalBillColumn>
            {
                new PdaLocalBillColumn
                {
                    // The date is the only editable plain field and is bound to ScanHead.Date; the
                    // work bill and group fields are read-only and are filled by
                    // AfterSetSourceInfo. The area-and-location lookup copies seven fields from
                    // BdWhAreaLocModel into the Dest* fields of the scan head.
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date"
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "workBillNo",
                    Caption = L.Text["工单号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "workGroup",
                    Caption = L.Text["班组"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "destWhAreaLoc",
                    Caption = L.Text["调入库区库位"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = "BdWhAreaLocModel",
                        LookupDataKey = "ScanHead.DestWhAreaLoc",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("DestWhAreaId", "WhAreaId"),
                            new PdaLookupMapping("DestWhAreaNumber", "WhAreaNumber"),
                            new PdaLookupMapping("DestWhAreaName", "WhAreaName"),
                            new PdaLookupMapping("DestWhLocId", "WhLocId"),
                            new PdaLookupMapping("DestWhLocNumber", "WhLocNumber"),
                            new PdaLookupMapping("DestWhLocName", "WhLocName"),
                            new PdaLookupMapping("DestWhAreaLoc", "WhAreaLoc"),
                        }
                    }
                },
            };

            /// <summary>
            /// 单表体配置，对应当前单表体
            /// </summary>
            /// <returns></returns>
            public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn>
            {
                new PdaLocalBillColumn
                {
                    // The internal id is hidden. scanQty is the only editable barcode column and
                    // is bound to ScanQty, while qty shows the quantity carried by the barcode
                    // itself.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Number",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Name",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "whAreaName",
                    Caption = L.Text["库区名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "whLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanQty"
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                }
            };

            /// <summary>
            /// 单表关联
            /// </summary>
            /// <returns></returns>
            public PdaBillLink BillLink { get; } = new PdaBillLink
            {
                SourceKey = "StkTask",
                SourceTitle = L.Text["任务"],
                DestKey = "StkTransfer",
                DestTitle = L.Text["库存调拨单"],
                Rob = 1
            };
        }
    }
}
