/*
 * Receives goods against receipt bills on the PDA and submits the scanned quantities as inbound
 * stock bills. Lookups page through receipt bills or fetch one by number, and a source-bill scan
 * operation replaces the default barcode scan. RefreshShow recomputes which print barcodes still
 * belong to scanned entries. GetSourceMatching lets a receipt bill be linked only once.
 * HandleSubmit saves one target bill per source bill and logs each attempt. If any save fails, the
 * ERP bills listed under "ErpBill" are deleted; on success the transaction's cached scan data is
 * cleared.
 */
using Lanvirex.Application.Bd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkReceive_StkInStock
{
    /// <summary>
    /// 收货-入库单 本地单据
    /// </summary>
    public class PdaLocalBillStkReceive_StkInStockModel : ProjPdaLocalBillBarcodeShowModel<StkReceive, StkInStock, StkReceiveEntry, StkInStockEntry>
    {
        public override string Key => "StkReceive_StkInStock";


        /// <summary>
        /// Static setup for the bill: the first stock is chosen by selection, three field pairs
        /// drive summarizing, and SummaryBillFields lists the bill fields used for summaries.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig()
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams()
            {
                FirstStockType = FirstStockType.Select,
                SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>()
                {
                    new PdaLocalBillSummaryOperationField()
                    {
                        // Each entry pairs a bill field name with a scan field name; the three
                        // pairs cover material number, source bill id and source bill entry id.
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber",

                    },
                    new PdaLocalBillSummaryOperationField()
                    {
                        FieldName = "SrcBillId",
                        ScanFieldName = "SrcBillId",
                    },
                    new PdaLocalBillSummaryOperationField()
                    {
                        FieldName = "SrcBillEntryId",
                        ScanFieldName = "SrcBillEntryId",

                    }
                },
                SummaryBillFields = new List<PdaLocalBillSummaryBillField>() {
                                    new PdaLocalBillSummaryBillField{FieldName = "MaterialId"},
                                    new PdaLocalBillSummaryBillField{FieldName = "MaterialNumber"},
                                    new PdaLocalBillSummaryBillField{FieldName = "MaterialName"},
                                    new PdaLocalBillSummaryBillField{FieldName = "UnitId"},
                                    new PdaLocalBillSummaryBillField{FieldName = "UnitNumber"},
                                    new PdaLocalBillSummaryBillField{FieldName = "UnitName"},
                                    new PdaLocalBillSummaryBillField{FieldName = "BatchNo"},
                                    new PdaLocalBillSummaryBillField{FieldName = "ProduceDate"},
                                    new PdaLocalBillSummaryBillField{FieldName = "ExpPeriod"},
                                    new PdaLocalBillSummaryBillField{FieldName = "ExpUnit"},
                                    new PdaLocalBillSummaryBillField{FieldName = "ExpiryDate"},
                                    new PdaLocalBillSummaryBillField{FieldName = "WhAreaId"},
                                    new PdaLocalBillSummaryBillField{FieldName = "WhAreaNumber"},
                                    new PdaLocalBillSummaryBillField{FieldName = "WhAreaName"},
                                    new PdaLocalBillSummaryBillField{FieldName = "WhLocId"},
                                    new PdaLocalBillSummaryBillField{FieldName = "WhLocNumber"},
                                    new PdaLocalBillSummaryBillField{FieldName = "WhLocName"},
                                    new PdaLocalBillSummaryBillField{FieldName = "SrcBillId"},
                                    new PdaLocalBillSummaryBillField{FieldName = "SourceBillEntryId"},
                                    new PdaLocalBillSummaryBillField{FieldName = "SrcBillKey"},
                                    new PdaLocalBillSummaryBillField{FieldName = "SupplierId"},
                }
            }
        };

        public PdaLocalBillStkReceive_StkInStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }



        /// <summary>
        /// 单据数据初始化
        /// </summary>
        /// <param name="pdaData"></param>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            // Base initialization runs first, so any date the base writes is replaced by today's
            // date below.
            base.BillDataInitialization(pdaData);

            // Reads the cached data for the transaction and stamps the head date with
            // DateTime.Now.Date, which is today with the time set to midnight by the server clock.
            // The refresh that follows makes the head display show the new date.
            var billData = GetPdaData(pdaData.TranId);
            //单据日期
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);


            //刷新头部显示，主要日期和单据类型
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// 查询单据列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // The keyword filter applies only when a keyword is given.
            var source = await SourceRep.AsQueryable()
                .WhereIF(!input.Keyword.IsNull(), u => u.BillNo.Contains(input.Keyword))
                .ToPagedListAsync(input.Page, input.PageSize);

            // Maps each receipt bill to a lookup row: Key is the bill id as text, Title is the
            // bill number, and SubTitle is the date as yyyy-MM-dd, or null when the bill has no
            // date. Paging figures are copied unchanged.
            return new SqlSugarPagedList<PdaLookupOutput>
            {
                Page = source.Page,
                PageSize = source.PageSize,
                Total = source.Total,
                TotalPages = source.TotalPages,
                Items = source.Items.Select(u => new PdaLookupOutput
                {
                    Key = u.Id + "",
                    Title = u.BillNo,
                    SubTitle = u.Date?.ToString("yyyy-MM-dd")
                }),
                HasPrevPage = source.HasPrevPage,
                HasNextPage = source.HasNextPage
            };
        }

        public override void Initialization()
        {
            base.Initialization();
            // Swaps the default barcode scan operation, found by its key, for the source-bill scan
            // operation once base.Initialization has run.
            var removeMan = Config.BillParams.ScanBarcodeOperations.FirstOrDefault(r => r.Key == nameof(PdaLocalBillScanBarcodeOperation));
            Config.BillParams.ScanBarcodeOperations.Remove(removeMan);
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillScanSourceBillSjOperation(ServiceProvider));
        }

     

        public override async Task<dynamic> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // Scopes the query context by warehouse on the head and by warehouse area and owner on
            // the entries. These filters are added before the lookup below so that it runs with
            // them.
            SourceRep.Context
                .AddWarehouseFilter<StkReceive>(ServiceProvider, u => u.WarehouseId)
                .AddWhAreaFilter<StkReceiveEntry>(ServiceProvider, u => u.WhAreaId)
                .AddOwnerFilter<StkReceiveEntry>(ServiceProvider, u => u.OwnerId);

            // A bill matches when the typed number equals either BillNo or EsBillNo, and the first
            // match is taken.
            var nav = await SourceRep.AsQueryable().IncludeNavCol(false)
                .FirstAsync(r => r.BillNo == input.BillNo || r.EsBillNo == input.BillNo);

            // When no bill matches, null is returned and GetBill is not called.
            if (nav == null)
            {
                return null;
            }
            // Loads the found bill through the normal selection path, using its id as text,
            // marking it as not a local bill and passing true to GetBill.
            return await GetBill(new PdaLocalBillLookSelectInput
            {
                Key = input.Key,
                TranId = input.TranId,
                Id = nav.Id + "",
                LookupDataKey = null,
                LookupKey = null,
                IsLocalBill = false,
            }, true);
        }



        protected override void BeforeLookupBdQuery(long tranId, PdaLocalBillPageInput input)
        {
            // Base preparation runs first. Location lookups are then narrowed to a fixed area type
            // and number, and other lookups pass through unchanged.
            base.BeforeLookupBdQuery(tranId, input);
            if (input.LookupKey == nameof(BdWhAreaLocModel))
            {
                input["WhAreaType"] = BdWhAreaType.讯检Probe;
                input.Number = "1D1";
            }

        }

        public override void RefreshShow(long tranId)
        {
            base.RefreshShow(tranId);

            var pdaData = GetPdaData(tranId);
            // Scanned entries are those with ScanQty above zero. Their OrderSrcBillEntryId is
            // parsed as a long, with null or empty mapped to 0; a non-numeric value makes
            // long.Parse throw.
            var show = GetPdaShow(tranId);


            //已扫
            var scanSrcEntryIds = pdaData.ScanDetails.Where(r => r.ScanQty > 0).Select(r => string.IsNullOrEmpty(r["OrderSrcBillEntryId"]?.ToString()??"") ? 0 : long.Parse(r["OrderSrcBillEntryId"]?.ToString()??"")).ToList();
            // Keeps only print barcodes whose source entry was scanned and whose id is not yet in
            // BarcodeList. Example: scans with entry ids "101" (qty 2), "" (qty 1) and "102" (qty
            // 0) give [101, 0]. An unlisted print barcode for entry 101 is shown, while one for
            // entry 102 is not.
            show.PrintsBarcodes = pdaData.PrintsBarcodes.Where(m => m.SrcBillEntryId.HasValue && scanSrcEntryIds.Contains(m.SrcBillEntryId.Value)).Where(m => pdaData.BarcodeList.All(r => r.Barcode.Id != m.Id)).ToList();
        }



        public override bool GetSourceMatching(List<PdaLocalBillSourceHead> newHeads, List<PdaLocalBillSourceHead> sourceHeads, BdBarcode barcode)
        {
            newHeads.ForEach(m =>
            {
                // A new head without a source bill id is rejected with Pda1027.
                if (string.IsNullOrEmpty(m.SrcBillId))
                {
                    throw Oops.Bah(PdaErrorCode.Pda1027);
                }

                sourceHeads.ForEach(r =>
                {
                    // A source bill id already present among the current heads is rejected with
                    // Pda1018, so the same source bill cannot be linked twice.
                    if (r.SrcBillId.Equals(m.SrcBillId))
                    {
                        throw Oops.Bah(PdaErrorCode.Pda1018);
                    }
                });
            });

            // This method never returns false; every rejection is an exception.
            return true;

        }


        protected override async Task<PdaSubmitMessage> HandleSubmit(long tranId, ILocalBillLinkParam linkParam, StkInStock submitObj, Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails)
        {
            // A missing SubmitBillType stops the submit before any grouping or saving.
            if (linkParam.SubmitBillType == null)
            {
                throw Oops.Bah(L.Text["未指定[SubmitBillType]提交单据类型"]);
            }

            //服务
            var paramLogRep = App.GetService<SqlSugarRepository<PdaSaveBillParamLog>>(ServiceProvider);



            //根据源单单号分组，
            var dicSrcBillIdGroup = new Dictionary<string, Dictionary<string, PdaLocalBillSummaryInfo>>();
            // Groups summary lines by source bill id and keeps their original keys. Example: lines
            // A and B from source 1 and line C from source 2 give {1: {A, B}, 2: {C}}, so two
            // bills are saved.
            foreach (var dic in summaryDetails)
            {
                if (!dicSrcBillIdGroup.ContainsKey(dic.Value.Values.SrcBillId))
                {
                    dicSrcBillIdGroup.Add(dic.Value.Values.SrcBillId, new Dictionary<string, PdaLocalBillSummaryInfo>());
                }
                dicSrcBillIdGroup[dic.Value.Values.SrcBillId].Add(dic.Key, dic.Value);
            }

            // ErpBill starts empty. The rollback below deletes every bill listed in it, so what
            // the saves add to this list decides what gets undone.
            var saveResult = new PdaSubmitMessage
            {
                ErrCode = 0,
                ["ErpBill"] = new List<ProjPdaErpBillInfo>()
            };

            foreach (var item in dicSrcBillIdGroup)
            {
                // Stops at the first group whose save failed or threw; later groups are not
                // attempted.
                if (saveResult.ErrCode != 0) break;
                // If SetSubmitObj throws, this empty log is the one written in the catch.
                var paramLog = new PdaSaveBillParamLog();
                try
                {

                    var wsbill = SetSubmitObj(tranId, linkParam, item.Value);
                    // The request is logged with IsSuccess false and empty result fields; these
                    // are filled in after save and audit.
                    paramLog = new PdaSaveBillParamLog
                    {
                        TranId = tranId,
                        Param = JsonConvert.SerializeObject(wsbill),
                        IsSuccess = false,
                        Result = "",
                        SourceKey = Config.BillSchema.BillLink.SourceKey,
                        TargetKey = Config.BillSchema.BillLink.DestKey,
                        TargetBillId = "",
                        TargetBillNo = "",
                        Extra1 = null,
                        Extra2 = null,
                        Extra3 = null,
                        CreateTime = DateTime.Now,
                        CreateUserId = UserManager.UserId,
                        CreateUserName = UserManager.Account
                    };
                    var splitSaveResult = await OnHandleSave(tranId, linkParam, wsbill, item.Value);
                    if (splitSaveResult.ErrCode == 0)
                    {
                        // A PdaSaveBillLog row is written only for a successful save, holding the
                        // target id, number and message.
                        var paramlog = new PdaSaveBillLog
                        {
                            CreateTime = DateTime.Now,
                            UpdateTime = null,
                            CreateUserId = UserManager.UserId,
                            CreateUserName = UserManager.Account,
                            UpdateUserId = null,
                            UpdateUserName = null,
                            IsDelete = false,
                            TranId = tranId,
                            SourceKey = Config.BillSchema.BillLink.SourceKey,
                            TargetKey = Config.BillSchema.BillLink.DestKey,
                            TargetBillId = splitSaveResult.InterId,
                            TargetBillNo = splitSaveResult.BillNo ?? "",
                            Result = splitSaveResult.Message ?? "",
                            Extra1 = paramLog.Extra1,
                            Extra2 = paramLog.Extra2,
                            Extra3 = paramLog.Extra3,
                        };
                        await Rep.Change<PdaSaveBillLog>().CopyNew().InsertAsync(paramlog);
                    }
                    // ErrCode, InterId and BillNo are overwritten for each group, so after the
                    // loop they hold the last group's values. Messages accumulate, separated by a
                    // line break.
                    saveResult.ErrCode = splitSaveResult.ErrCode;
                    saveResult.Message = saveResult.Message + "\r\n" + splitSaveResult.Message;
                    saveResult.InterId = splitSaveResult.InterId;
                    saveResult.BillNo = splitSaveResult.BillNo;
                    // Audit runs whenever IsAutoAudit is set and uses the accumulated result. Its
                    // message and the bill id are appended.
                    if (Config.BillParams.IsAutoAudit)
                    {
                        var splitAuditResult = await HandleAudit(tranId, linkParam, saveResult);
                        saveResult.Message = saveResult.Message + ";" + splitAuditResult.Message + L.Text["单据Id:{0}", saveResult.InterId];
                    }

                    paramLog.TargetBillId = saveResult.InterId;
                    paramLog.TargetBillNo = saveResult.BillNo ?? "";
                    paramLog.Result = saveResult.Message ?? "";
                    paramLog.IsSuccess = saveResult.ErrCode == 0;
                    // The request log is written once per group, after save and audit, through
                    // CopyNew().
                    await paramLogRep.CopyNew().InsertAsync(paramLog);
                }
                catch (Exception e)
                {
                    // An exception marks the whole submit as failed and replaces the accumulated
                    // message with the exception text.
                    saveResult.ErrCode = -1;
                    saveResult.Message = e.Message;
                    paramLog.IsSuccess = false;
                    paramLog.Result = e.Message;
                    await paramLogRep.CopyNew().InsertAsync(paramLog);
                }

            }


            //如果保存失败，则删除已经提交到cloud的数据。
            if (saveResult.ErrCode != 0)
            {
                // On failure, each bill recorded in ErpBill is deleted from the ERP by form id and
                // bill number, waiting synchronously on each call. A failed delete sets ErrCode to
                // -1 and appends the reason.
                var erp = App.GetService<K3CloudInterface>(ServiceProvider);
                var dataCenter = erp.GetK3CloudClient();
                ((List<ProjPdaErpBillInfo>)saveResult["ErpBill"]).ForEach(r =>
                {
                    var result = dataCenter.DeleteBill(r.FormId, r.TargetBillNo).GetAwaiter().GetResult();
                    if (!result.IsSuccess)
                    {
                        saveResult.ErrCode = -1;
                        saveResult.Message += Environment.NewLine + L.Text["Erp回滚失败，请检查原因，回滚信息：{0}", result.Message];
                    }
                });
            }
            else if (saveResult.ErrCode == 0)
            {
                // The transaction's cached bill data and temporary store are deleted only after a
                // fully successful submit.
                var dataCache = App.GetService<PdaDataCacheService>(ServiceProvider);
                dataCache.DelBillData(tranId);
                dataCache.DeleteTempStore(tranId);
            }

            return saveResult;
        }


        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public override Task Submit(long tranId, string submitKey, dynamic submitData, bool isRepeat)
        {
            // Casting the dynamic argument to object binds the base call at compile time rather
            // than at run time.
            return base.Submit(tranId, submitKey, (object)submitData, isRepeat);
        }


        /// <summary>
        /// Screen columns and the source-to-target link for this model.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// This property has no initializer, so BillDetail stays null.
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; }

            /// <summary>
            /// Head columns: the date is editable and bound to ScanHead.Date, while the bill type
            /// is read-only and bound to ScanHead.BillTypeName.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn
                {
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
                    Fieldname = "billtypename",
                    Caption = L.Text["单据类型"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.BillTypeName"
                }
            };

            /// <summary>
            /// Barcode grid: the id column is hidden, and scanQty, bound to ScanQty, is the only
            /// editable column. The qty column shows the barcode's own quantity.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn
                {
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
            /// HandleSubmit writes SourceKey and DestKey into every save log.
            /// </summary>
            public PdaBillLink BillLink { get; } = new PdaBillLink
            {
                SourceKey = "StkReceive",
                SourceTitle = L.Text["收货"],
                DestKey = "StkInStock",
                DestTitle = L.Text["入库单"],
                Rob = 1
            };
        }

    }
}
