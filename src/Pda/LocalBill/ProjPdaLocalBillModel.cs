/*
 * Project base for PDA local bills that adds three things: barcode status checks on scan, per-Key
 * summary fields, and pushing the audited WMS bill to K3Cloud. Initialization selects
 * SummaryOperationFields by Key. ScanBarcode rejects barcodes whose status is not allowed for the
 * Key and then calls the base scan. HandleAudit runs the base audit and then stops if the ERP
 * period is closed, if GetEsKey finds no sync setting, or if CheckBillPush refuses. Otherwise it
 * pushes, records each successful ERP bill and, when any output fails, unaudits and then deletes
 * the WMS bill through reflection.
 */
using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Proj;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Proj.ProjStkInvBal;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Lanvirex.Application.Pda.LocalBill
{
    /// <summary>
    /// PDA本地单据模型
    /// </summary>
    public abstract class ProjPdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModel<TS, TT, TSE, TTE>, IPdaLocalBillModel
        where TS : BillEntityBase, new()
        where TT : BillEntityBase, new()
        where TSE : EntryEntityBase, new()
        where TTE : EntryEntityBase, new()
    {
        /// <summary>
        /// Barcode statuses allowed per Key. Keys missing here skip this whitelist in ScanBarcode
        /// but still face the later status rules. Each access builds a new dictionary.
        /// </summary>
        private static Dictionary<string, List<BdBarcodeStatus>> CanScans
        {
            get
            {
                return new Dictionary<string, List<BdBarcodeStatus>>
                {
                    ["StkInNotice_StkReceive"] = new List<BdBarcodeStatus> { BdBarcodeStatus.Init },
                    ["StkInNotice_StkInStock_SCDD"] = new List<BdBarcodeStatus> { BdBarcodeStatus.Init },
                    ["StkReceive_StkOutStock"] = new List<BdBarcodeStatus> { BdBarcodeStatus.Clean, BdBarcodeStatus.Qc, BdBarcodeStatus.Stock },
                    ["StkInNotice_StkInStock_THTZD"] = new List<BdBarcodeStatus> { BdBarcodeStatus.Init }
                };
            }
        }


        /// <summary>
        /// Keys whose summary takes warehouse area and location from the scan's source-side fields.
        /// </summary>
        private static readonly string[] SummaryOperationFieldsLotSrcWhLocs = new string[]
        {
            "StkTask_StkOutStock_QTCKSQ",
        };

        /// <summary>
        /// Keys summarised by material, batch, source bill and source entry.
        /// </summary>
        private static List<string> SummaryOperationFieldsLots
        {
            get
            {
                return new List<string>
                {
                    "StkReceive_StkInStock",
                };
            }
        }

        /// <summary>
        /// Keys summarised by material, batch, warehouse area and location. Initialization checks
        /// this list first.
        /// </summary>
        private static List<string> SummaryOperationFieldsLotWhLocs
        {
            get
            {
                return new List<string>
                {
                    "StkTask_StkTransfer_SCYLQD",
                    "StkTask_StkTransfer_WWYLQD",
                    "StkTask_StkTransfer_CJLLSQ",
                    "StkTask_StkTransfer_FHTZD",
                    "StkTask_StkTransfer_JSFHTZD",
                    "StkTask_StkTransfer_WYCPCK",
                    "StkTask_StkTransfer_WYTLSQD",
                };
            }
        }

        /// <summary>
        /// 外部同步服务
        /// </summary>
        protected INamedServiceProvider<IEsSyncPushService> EsSyncPushServices { get; }

        public ProjPdaLocalBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            EsSyncPushServices = serviceProvider.GetService<INamedServiceProvider<IEsSyncPushService>>();
        }

        /// <summary>
        /// The push outcome reaches the caller through saveResult (ErrCode -1 and appended
        /// messages). The returned value is the base audit message, which is altered only in the
        /// closed-period case.
        /// </summary>
        protected override async Task<PdaSubmitMessage> HandleAudit(long tranId, ILocalBillLinkParam linkParam, PdaSubmitMessage saveResult)
        {
            var submitMessage = await base.HandleAudit(tranId, linkParam, saveResult);

            // A failed base audit also marks the save as failed, and nothing is pushed.
            if (submitMessage.ErrCode != 0)
            {
                saveResult.ErrCode = -1;
                return submitMessage;
            }

            // When the period is closed, the WMS bill stays audited and the message only gains a
            // notice in front.
            if (IsPdaBalClose(tranId))
            {
                submitMessage.Message = "ERP已关账未能生成ERP单据" + "\r\n" + "生成WMS单据:" + "\r\n" + submitMessage.Message;
                return submitMessage;
            }

            string esKey = GetEsKey(tranId);

            // GetEsKey returns empty when there are no scan lines and null when no setting
            // matches; both mean no push.
            if (string.IsNullOrEmpty(esKey))
            {
                return submitMessage;
            }

            try
            {
                // A refused push keeps the audited WMS bill and reports nothing extra.
                if (!CheckBillPush(tranId, linkParam, saveResult))
                {
                    return submitMessage;
                }



                var esService = App.GetService<ExternalSyncService>(ServiceProvider);
                // Pushes the WMS bill by its number, using the sync setting named by esKey. Each
                // returned output carries its own status and message.
                var outputs = await esService.Push(new EsSyncPushInput2
                {
                    BillNo = submitMessage.BillNo,
                    SettingNumber = esKey,
                    EsType = "K3Cloud"
                });


                // Successful outputs are appended to the ErpBill list already stored in
                // saveResult, even when other outputs failed. Any exception here, including from
                // the cast, ends in the catch below.
                List<ProjPdaErpBillInfo> bills = (List<ProjPdaErpBillInfo>)saveResult["ErpBill"];

                foreach (var output in outputs)
                {
                    if (output.Status == EsSyncHandleStatus.Success)
                    {
                        bills.Add(new ProjPdaErpBillInfo
                        {
                            BillNo = output.BillNo,
                            TargetBillNo = output.TargetBillNo,
                            FormId = output.EsBizKey,
                            SettingNumber = output.SettingNumber,
                        });
                    }
                }


                //推送数据
                if (outputs.All(r => r.Status == EsSyncHandleStatus.Success))
                {
                    // Success requires every output to succeed, and All is also true for an empty
                    // result. The ERP messages are appended and the WMS bill is kept.
                    saveResult.Message += "\r\n" + "推送成功，ERP返回信息：" + string.Join("\r\n", outputs.Select(r => r.Message).ToList());
                    return submitMessage;
                }

                // At least one output failed: the save is marked failed, and the WMS bill is
                // rolled back through the service type named in linkParam.SubmitBillType.
                saveResult.ErrCode = -1;
                saveResult.Message += "\r\n" + "推送失败，ERP返回信息：" + string.Join("\r\n", outputs.Select(r => r.Message).ToList());
                //推送错误则自己单据反审，删除
                //首先通过参数获取提交的服务
                if (linkParam.SubmitBillType == null) throw Oops.Bah(L.Text["未指定[SubmitBillType]提交单据类型"]);
                var submitService = App.GetService(linkParam.SubmitBillType, ServiceProvider);
                // InterId is the WMS bill's internal id. The same id is passed to both unaudit and
                // delete.
                long interId = Convert.ToInt64(submitMessage.InterId);
                //先反审
                MethodInfo unAuditService = submitService.GetType().GetMethod("UnAuditAsync");
                if (unAuditService == null) throw Oops.Bah(L.Text["没有UnAuditAsync方法"]);
                // The method must take an IdsInput and return Task<List<ExecResult>>; a different
                // signature fails at the invoke or the cast. Only the first result is checked.
                var unAuditResult = await (Task<List<ExecResult>>)unAuditService.Invoke(submitService, new object[] { new IdsInput { Ids = new List<long> { interId } } });
                if (!unAuditResult.First().IsSuccess)
                {
                    // Throwing here leaves the bill audited. The catch appends this message so the
                    // user can finish by hand.
                    throw Oops.Bah("WMS反审失败[" + submitMessage.BillNo + "],请手工反审并删除: " + unAuditResult.First().Message);
                }


                //反审成功再删除
                MethodInfo deleteService = submitService.GetType().GetMethod("DeleteAsync");

                if (deleteService == null) throw Oops.Bah(L.Text["没有DeleteAsync方法"]);

                // Delete runs only after a successful unaudit.
                var deleteResult = await (Task<List<ExecResult>>)deleteService.Invoke(submitService, new object[] { new IdsInput { Ids = new List<long> { interId } } });
                if (!deleteResult.First().IsSuccess)
                {
                    throw Oops.Bah("WMS删除失败[" + submitMessage.BillNo + "],请手工删除: " + deleteResult.First().Message);
                }

            }
            catch (Exception ex)
            {
                // Any exception, from the push or the rollback, becomes a failed save with its
                // message appended, and the audit message is still returned.
                saveResult.ErrCode = -1;
                saveResult.Message += ex.Message;
            }

            return submitMessage;

        }


        /// <summary>
        /// 查找当前PDA service继承的BlBill泛型的service
        /// </summary>
        /// <returns></returns>
        protected Type GetBaseBdServiceType(Type type)
        {
            // Walks up the base types recursively and returns the constructed
            // ProjPdaLocalBillModel base, so that its TS and TT arguments can be read. If the walk
            // passes object and reaches a null base, it raises this error.
            if (type == null)
            {
                throw Oops.Bah(L.Text["没有找到ProjPdaLocalBillModel类型"]);
            }

            Type? pType = type.BaseType;
            // `4 is the CLR arity suffix for a generic type with four parameters. For class X :
            // ProjPdaLocalBillModel<StkTask, StkTransfer, ...>, the call on X returns that closed
            // base type.
            if (pType?.Name == "ProjPdaLocalBillModel`4")
            {
                return type.BaseType;
            }
            else
            {
                return GetBaseBdServiceType(type.BaseType);
            }
        }



        private string? GetEsKey(long tranId)
        {
            // Builds the key sourceType_destType_nextBillTypeNumber and returns its non-empty
            // value in ProjArgs.EsSyncs, or null. Only the first scan line is consulted.
            var pdaData = GetPdaData(tranId);
            if (pdaData.ScanDetails.Count <= 0)
            {
                return "";
            }
            // Argument 0 is the source entity type (TS) and argument 1 the target entity type
            // (TT).
            var genericArguments = GetBaseBdServiceType(GetType()).GetGenericArguments();

            string? sourceKey = "";

            // When TS is StkTask, the first line's DestBillType is the bill-type number and its
            // SrcBillKey names the source entity. Otherwise SrcBillKey is the bill-type number and
            // TS's name is the source entity.
            if (genericArguments[0].Name == "StkTask")
            {
                sourceKey = string.IsNullOrEmpty(pdaData.ScanDetails[0].DestBillType) ? "" : pdaData.ScanDetails[0].DestBillType;
            }
            else
            {
                sourceKey = string.IsNullOrEmpty(pdaData.ScanDetails[0].SrcBillKey) ? "" : pdaData.ScanDetails[0].SrcBillKey;
            }

            string? destType = genericArguments[1].Name;
            string sourceType = "";
            // If no bill-type number was found, sourceType stays empty.
            if (!string.IsNullOrEmpty(sourceKey))
            {
                if (genericArguments[0].Name == "StkTask")
                {
                    sourceType = string.IsNullOrEmpty(pdaData.ScanDetails[0].SrcBillKey) ? "" : pdaData.ScanDetails[0].SrcBillKey;
                }
                else
                {
                    sourceType = genericArguments[0].Name;
                }
            }
            string nextBillTypeNumber = "";
            if (string.IsNullOrEmpty(sourceKey))
            {
                // Without a bill-type number, the first configured source bill type becomes the
                // third key part, or empty if none is configured.
                ILocalBillLinkParam linkParam = GetLinkParam(tranId);
                nextBillTypeNumber = linkParam.SourceBillTypes.Count > 0 ? linkParam.SourceBillTypes[0] : "";
            }
            else
            {
                // Looks up the next bill-type number configured for this bill-type number, source
                // entity and target entity.
                nextBillTypeNumber = Rep.Change<StkBillType>().AsQueryable()
                .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
                .Where((t1, t2) => t1.Number == sourceKey
                    && t1.EntityName == sourceType
                    && t2.NextEntityName == destType).Select((t1, t2) => t2.NextBillTypeNumber).First();
            }

            // Example: TS StkReceive, TT StkInStock, and a next number N found for the first
            // line's SrcBillKey give StkReceive_StkInStock_N.
            string currentKey = $"{sourceType}_{destType}_{nextBillTypeNumber}";

            // The key must exist and have a non-empty value; otherwise the result is null.
            return ProjArgs.EsSyncs.ContainsKey(currentKey) && !string.IsNullOrEmpty(ProjArgs.EsSyncs[currentKey]) ? ProjArgs.EsSyncs[currentKey] : null;
        }



        /// <summary>
        /// 推送校验
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="linkParam"></param>
        /// <param name="saveResult"></param>
        /// <returns></returns>
        private bool CheckBillPush(long tranId, ILocalBillLinkParam linkParam, PdaSubmitMessage saveResult)
        {
            // No push for a scan head whose DestBillType is QTRKSH, or for the Key
            // StkInNotice_StkInStock_SCDD. linkParam and saveResult are not read.
            var pdaData = GetPdaData(tranId);

            if (pdaData.ScanHead.DestBillType == "QTRKSH")
            {
                return false;
            }
            //生产入库单不推
            if (Key == "StkInNotice_StkInStock_SCDD")
            {
                return false;
            }


            return true;
        }


        public override void Initialization()
        {
            // After the base setup, this replaces SummaryOperationFields for Keys in the three
            // lists. The first matching list wins, and any other Key keeps the base configuration.
            base.Initialization();

            if (SummaryOperationFieldsLotWhLocs.Contains(Key))
            {
                Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>
                {
                    new PdaLocalBillSummaryOperationField
                    {
                        // Each entry pairs a bill field path (FieldName) with a scan-detail field
                        // (ScanFieldName).
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "BatchNo",
                        ScanFieldName = "BatchNo"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "WhAreaNumber",
                        ScanFieldName = "WhAreaNumber"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "WhLocId",
                        ScanFieldName = "WhLocId"
                    },
                };
            }
            else if (SummaryOperationFieldsLots.Contains(Key))
            {
                Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>
                {
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "BatchNo",
                        ScanFieldName = "BatchNo"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "SrcBillId",
                        ScanFieldName = "SrcBillId"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "SrcBillEntryId",
                        ScanFieldName = "SrcBillEntryId"
                    }
                };
            }
            else if (SummaryOperationFieldsLotSrcWhLocs.Contains(Key))
            {
                // Same fields as the location list, but the area and location are paired with the
                // scan's source-side fields.
                Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>
                {
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "BatchNo",
                        ScanFieldName = "BatchNo"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "WhAreaNumber",
                        ScanFieldName = "SrcWhAreaNumber"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "WhLocId",
                        ScanFieldName = "SrcWhLocId"
                    },
                };
            }
        }
        #region 条码校验
        /// <summary>
        /// All rejections raise the same status error. Only a barcode that passes every check
        /// reaches the base scan.
        /// </summary>
        public override void ScanBarcode(long tranId, BdBarcode barcode, decimal? modifyQty = null, Dictionary<string, object> properties = null, List<PdaLocalBillScanDetail> scanDetails = null)
        {
            List<BdBarcodeStatus> canScans = null;
            // A Key listed in CanScans must match one of its statuses.
            if (CanScans.ContainsKey(Key))
            {
                canScans = CanScans[Key];
            }

            //校验条码状态是否正确
            if (canScans != null)
            {
                bool b = false;
                foreach (var item in canScans)
                {
                    if (barcode.Status == item)
                    {
                        b = true;
                        break;
                    }
                }

                if (!b)
                {
                    throw Oops.Bah($"[{barcode.Barcode}]条码状态不正确");
                }

            }

            // Init barcodes pass only for PdaConfirmDeliveryModel and the three notice Keys. For
            // example, an Init barcode under StkTask_StkTransfer_SCYLQD, which has no whitelist,
            // is rejected here.
            if (barcode.Status == BdBarcodeStatus.Init && Key != "PdaConfirmDeliveryModel" && !new string[] { "StkInNotice_StkReceive", "StkInNotice_StkInStock_SCDD", "StkInNotice_StkInStock_THTZD" }.Contains(Key))
            {
                throw Oops.Bah($"[{barcode.Barcode}]条码状态不正确");

            }

            // Outside StkReceive_StkInStock, Qc and Clean barcodes pass only for
            // PdaConfirmDeliveryModel and StkReceive_StkOutStock.
            if (Key != "StkReceive_StkInStock")
            {
                if (barcode.Status == BdBarcodeStatus.Qc || barcode.Status == BdBarcodeStatus.Clean)
                {
                    if (Key != "PdaConfirmDeliveryModel" && !new string[] { "StkReceive_StkOutStock" }.Contains(Key))
                    {
                        throw Oops.Bah($"[{barcode.Barcode}]条码状态不正确");

                    }
                }
            }


            // Stock barcodes follow the same exceptions. As a result, a Key with no whitelist
            // other than the exempt ones accepts only statuses not named in these checks.
            if (Key != "StkReceive_StkInStock" && barcode.Status == BdBarcodeStatus.Stock && Key != "PdaConfirmDeliveryModel" && !new string[] { "StkReceive_StkOutStock" }.Contains(Key))
            {
                throw Oops.Bah($"[{barcode.Barcode}]条码状态不正确");

            }

            base.ScanBarcode(tranId, barcode, modifyQty, properties, scanDetails);
        }
        #endregion 条码校验

        /// <summary>
        /// 是否关账下推ERP时的错误返回不提示，单据还会保存
        /// </summary>
        /// <returns></returns>
        private bool IsPdaBalClose(long tranId)
        {
            // StkInNotice_StkReceive never counts as closed. Every other Key asks the inventory
            // balance service, and tranId is not read.
            if (Key == "StkInNotice_StkReceive")
            {
                return false;
            }
            return App.GetService<ProjCloudStkInvBalService>(ServiceProvider).IsBalClose();

        }

    }
}
