/*
 * Drives PDA issuing of material from production BOMs (PRD_PPBOM) into production pick-material
 * bills (PRD_PickMtrl) in the cloud ERP through rule PRD_PPBOM2PICKMTRL_NORMAL. After a source BOM
 * is loaded, AfterSetSourceInfo looks up its production order and copies workshop, MoNo, operator,
 * shift and machine into the scan header. Submit first checks that the user-entered CheckMoNo
 * matches that header MoNo. It then either saves the bill as temp data or clears it, depending on
 * whether every detail is fully scanned. BillDataInitialization reads that temp data back to
 * reload the source, CheckMoNo and stock info.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Furion;
using Furion.FriendlyException;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// 生产领料单(单据业务-生产用料清单转生产领料单(本地库存和条码管理))
    /// </summary>
    public class ProjPdaCloudPrdPpbom_PrdPickMtrlBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Key and RuleId identify this model and the cloud conversion rule from BOM to
        /// pick-material bill.
        /// </summary>
        public override string Key => "Proj_PRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)";
        public override string RuleId => "PRD_PPBOM2PICKMTRL_NORMAL";
        /// <summary>
        /// 单据类型
        /// </summary>
        public override BarOpType OpType => BarOpType.出库;

        /// <summary>
        /// Schema is private and built once per model instance. Its list properties still create
        /// new column objects on every read.
        /// </summary>
        public override IPdaBillSchema BillSchema { get; } = new Schema();
        private class Schema : IPdaBillSchema
        {
            /// <summary>
            /// Besides the editable date and checkMoNo fields, the header shows read-only
            /// production-order details that AfterSetSourceInfo fills. It also has a picker lookup
            /// on BD_NEWSTAFF whose mappings pair PickerId, PickerNumber and PickerName with FID,
            /// FNumber and FName.
            /// </summary>
            public List<PdaColumn> DestHead => new List<PdaColumn>
                {
                    new PdaColumn{ Fieldname="orgName",Caption="组织",Type="string",Readonly=true,IsShow=true,Lookup=null,FieldDataKey="ScanHead.OrgName"},
                    new PdaColumn{ Fieldname="date",Caption="日期",Type="date",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="ScanHead.Date"},
                    new PdaColumn{ Fieldname="moBillNo",Caption="生产订单编号",Type="string",Readonly=true,IsShow=true,Lookup=null,FieldDataKey="ScanHead.MoBillNo"},
                    new PdaColumn{ Fieldname="fWorkShopIDName",Caption="生产车间",Type="string",Readonly=true,IsShow=true,Lookup=null,FieldDataKey="ScanHead.fWorkShopIDName"},
                    new PdaColumn{ Fieldname="moNo",Caption="生产订单模号",Type="string",Readonly=true,IsShow=true,Lookup=null, FieldDataKey="ScanHead.moNo"},
                    new PdaColumn{ Fieldname="checkMoNo",Caption="模号",Type="string",Readonly=false,IsShow=true,Lookup=null, FieldDataKey="ScanHead.CheckMoNo"},
                    new PdaColumn{ Fieldname="f_SBRV_Base1Name",Caption="操作工/线长",Type="string",Readonly=true,IsShow=true,Lookup=null, FieldDataKey="ScanHead.f_SBRV_Base1Name"},
                    new PdaColumn{ Fieldname="f_asdf_Combo",Caption="班组",Type="string",Readonly=true,IsShow=true,Lookup=null, FieldDataKey="ScanHead.f_asdf_Combo"},
                    new PdaColumn{ Fieldname="f_SBRV_BaseName",Caption="机台",Type="string",Readonly=true,IsShow=true,Lookup=null, FieldDataKey="ScanHead.f_SBRV_BaseName"},
                    new PdaColumn{ Fieldname="pickerName",Caption="领料人",Type="lookup",Readonly=false,IsShow=true, Lookup=new PdaLookup
                    {
                            LookupKey="BD_NEWSTAFF",
                            LookupDataKey="ScanHead.PickerName",
                            LookupMappings=new List<PdaLookupMapping>{
                                {new PdaLookupMapping("PickerId","FID")},
                                {new PdaLookupMapping("PickerNumber","FNumber")},
                                {new PdaLookupMapping("PickerName","FName")},
                            }
                        }
                    },
                };
            /// <summary>
            /// scanQty is the only editable barcode column, with a hidden id and a read-only qty
            /// beside it.
            /// </summary>
            public List<PdaColumn> Barcode => new List<PdaColumn>
                {
                    new PdaColumn{Fieldname="id",Caption="条形码内码",Type="string",Readonly=true,IsShow=false,Lookup=null},
                    new PdaColumn{Fieldname="barcode",Caption="条形码",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="materialNumber",Caption="物料代码",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="materialName",Caption="物料名称",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="stockName",Caption="仓库名称",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="scanQty",Caption="数量",Type="number",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="BarcodeList.ScanQty"},
                    new PdaColumn{Fieldname="qty",Caption="条码数量",Type="number",Readonly=true,IsShow=true,Lookup=null},
                };

            public PdaBillLink BillLink => new PdaBillLink
            {
                SourceKey = "PRD_PPBOM",
                SourceTitle = "生产用料清单",
                DestKey = "PRD_PickMtrl",
                DestTitle = "生产领料单",
                Rob = 1
            };

            /// <summary>
            /// Has no initializer or setter, so BillDetail stays null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
        /// <summary>
        /// 构造函数传参不能修改
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public ProjPdaCloudPrdPpbom_PrdPickMtrlBillModel(System.IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }
        /// <summary>
        /// 设置云星空提交的某行的数据
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="newRow"></param>
        /// <param name="scanHead"></param>
        /// <param name="summaryInfo"></param>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // A missing date becomes DBNull because FDate is a DateTime column.
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;
            // The picker is written by number. With no PickerNumber chosen, the column gets an
            // empty string instead of null.
            newRow["FPickerId.FNumber"] = scanHead["PickerNumber"]?.ToString() ?? "";
            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // Requested and actual quantity both take the scanned total, so barcodes of 4 and 6 on
            // one summary give 10 in each.
            newRow["[FENTITY].FAppQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FActualQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Missing produce or expiry dates go out as DBNull for the same reason as FDate.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // Source bill, entry and related barcode ids link each row back to the BOM line and to
            // the scanned barcodes.
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }
        /// <summary>
        /// 创建提交用的表结构，具体列名以云星空编辑表为准
        /// </summary>
        /// <returns></returns>
        public override DataTable CreateSubmitTable()
        {
            // Must list every column SetSubmitRowValue assigns, including FPickerId.FNumber, or
            // the DataRow indexer throws ArgumentException.
            var submitTable = new DataTable();
            submitTable.Columns.AddRange(new DataColumn[] {
                new System.Data.DataColumn("FDate", typeof(DateTime)),
                new System.Data.DataColumn("FPickerId.FNumber"),
                new System.Data.DataColumn("[FENTITY].FMaterialId.FNumber"),
                new System.Data.DataColumn("[FENTITY].FStockId.FNumber"),
                new System.Data.DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
                new System.Data.DataColumn("[FENTITY].FAppQty", typeof(decimal)),
                new System.Data.DataColumn("[FENTITY].FActualQty", typeof(decimal)),
                new System.Data.DataColumn("[FENTITY].FLot.FNumber"),
                new System.Data.DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
                new System.Data.DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
                new System.Data.DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                new System.Data.DataColumn("[FENTITY]._SourceBillId_"),
                new System.Data.DataColumn("[FENTITY]._SourceBillEntryId_"),
                new System.Data.DataColumn("[FENTITY]._RelateData_")
            });
            return submitTable;
        }
        
        /// <summary>
        /// 数据初始化
        /// (但凡可能前置影响到界面的数据都需要手动进行初始化)
        /// </summary>
        /// <param name="billData"></param>
        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base runs first, then the header date defaults to today at midnight.
            base.BillDataInitialization(billData);
            //设置单据头默认值
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            
            // Temp data holds a bill that Submit saved while some detail was still short, and its
            // state is restored here.
            var tempData = billData.GetTempData();
            if (tempData == null)
            {
                // With no temp data, only the date default applies.
                return;
            }
            // Reloads the saved bill's source by its SourceBillId through an Id lookup that writes
            // into SourceInfo.
            SelectLookupData(billData.TranId, "PRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)", tempData!.ScanHead.SourceBillId, "SourceInfo", QueryType.Id);
            //防止提交前数据没有保存
            SetScanHeadValue(billData.TranId, "CheckMoNo", tempData.ScanHead["CheckMoNo"]!);
            // Stock info is taken over from the saved bill as is.
            billData.StockInfo = tempData.StockInfo;
        }

        /// <summary>
        /// 在获取完来源单据后，可以在这里进行单据检查，或修改单据数据，修改源单数据
        /// </summary>
        public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
        {
            // Base handling runs before the production order is looked up.
            base.AfterSetSourceInfo(billData, headTable, detailTable);
            // Only the first head row is read. With no rows, the header keeps its current values.
            if (headTable.Rows.Count > 0)
            {
                
                //生产订单编号
                if (!string.IsNullOrEmpty(headTable.Rows[0]["MoBillNo"]?.ToString() ?? ""))
                {
                    var moBillNo = headTable.Rows[0]["MoBillNo"]?.ToString() ?? "";
                    //查询生产订单
                    var baseData = App.GetService<K3CloudInterface>(_serviceProvider).GetK3CloudClient().QueryBillData(new QueryBillParam
                        {
                            FormId = "PRD_MO",
                            FieldKeys = new List<string>
                            {
                                "FBillNo",
                                "FWorkShopID",
                                "FWorkShopID.FNumber AS FWorkShopIDNumber",
                                "FWorkShopID.FName AS FWorkShopIDName",
                                "F_SBRV_Base1",
                                "F_SBRV_Base1.FStaffNumber AS F_SBRV_Base1StaffNumber",
                                "F_SBRV_Base1.FName AS F_SBRV_Base1Name",
                                "F_asdf_Base",
                                "F_asdf_Base.FNumber AS MoNo",
                                "F_asdf_Base.FName AS F_asdf_BaseName",
                                "F_asdf_Combo",
                                "F_SBRV_Base",
                                "F_SBRV_Base.FNumber AS F_SBRV_BaseNumber",
                                "F_SBRV_Base.FName AS F_SBRV_BaseName"
                            },
                            Filters=new List<QueryFilter>
                            {
                                new QueryFilter
                                {
                                    // Exact match on the order's bill number. Any number of rows
                                    // may come back, but only the first is used.
                                    FieldKey="FBillNo",
                                    Op= QueryType.Equals,
                                    Value=moBillNo,
                                    OrGroup=null,
                                }
                            },
                            CustomFilter=null,
                            Orders=new List<QueryOrder>(),
                            PageNo=0,
                            PageSize=0
                        }).GetAwaiter().GetResult();
                    // If no order is found, the call aborts with a message naming the bill number.
                    if (baseData.Count <= 0)
                    {
                        throw Oops.Bah("找不到生产订单[" + moBillNo + "]");
                    }
                    //生产车间
                    SetScanHeadValue(billData.TranId, "FWorkShopIDName", baseData[0]["FWorkShopIDName"]);
                    //模号
                    SetScanHeadValue(billData.TranId, "MoNo", baseData[0]["MoNo"]);
                    //操作工/线长
                    SetScanHeadValue(billData.TranId, "F_SBRV_Base1Name", baseData[0]["F_SBRV_Base1Name"]);
                    //班组
                    var f_asdf_Combo = baseData[0]["F_asdf_Combo"]?.ToString() ?? "";
                    // Combo code 1 maps to the day-shift caption and 2 to the night-shift caption.
                    // Any other code, including empty, leaves the F_asdf_Combo header value
                    // untouched.
                    switch (f_asdf_Combo)
                    {
                        case "1":
                            SetScanHeadValue(billData.TranId, "F_asdf_Combo", "白班");
                            break;
                        case "2":
                            SetScanHeadValue(billData.TranId, "F_asdf_Combo", "晚班");
                            break;
                    }
                    //机台
                    SetScanHeadValue(billData.TranId, "F_SBRV_BaseName", baseData[0]["F_SBRV_BaseName"]);
                }
            }
        }

        /// <summary>
        /// 提交前检查
        /// billManager调用submit执行提交
        /// </summary>
        /// <param name="tranId">事务性ID，跳转时刷新的新的Id</param>
        /// <param name="billData">PdaBillData数据</param>
        /// <param name="isRepeat">是否检测到重复需要合并时候的再次提交</param>
        /// <param name="properties">透传的属性</param>
        /// <returns></returns>
        public override string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties)
        {
            //扫描模号和单据头模号不一致，后台直接提示错误。
            var checkMoNo = billData.ScanHead["MoNo"]?.ToString() ?? "";
            // The MoNo set from the production order is held in checkMoNo, and the user's
            // CheckMoNo in moNo. The check runs only when the order has a MoNo and uses ordinal,
            // case-sensitive Equals, so an order MoNo of M12 with an entered m12 is rejected.
            if (!string.IsNullOrEmpty(checkMoNo))
            {
                var moNo = billData.ScanHead["CheckMoNo"]?.ToString() ?? "";
                if (!checkMoNo.Equals(moNo))
                {
                    throw Oops.Bah($"单据模号为[{checkMoNo}],扫描模号为[{moNo}],不一致");
                }
            }
            //如果明细非全部满足数量则保存该生产领料单到临时缓存字段，当全部满足数量则清空该字段
            if (billData.ScanDetails.All(r=>r.ScanQty>=r.Qty))
            {
                // All returns true for an empty detail list, so a bill with no details also clears
                // its temp data.
                billData.ResetTempData();
            }
            else
            {
                // One short detail, such as ScanQty 3 against Qty 5, keeps the whole bill in temp
                // data for BillDataInitialization to restore.
                billData.SaveTempData();
            }
            
            
            // Temp data is saved or cleared before the base submit runs, so it has already changed
            // even if that submit fails.
            return base.Submit(tranId, billData, isRepeat,properties);
        }
    }
}
