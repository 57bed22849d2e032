/*
 * Holds the settings that link one stock adjustment bill to a new stock adjustment on the
 * handheld. Mappings copy source header and line fields into the BillBaseDataScan scan model.
 * CalcMappings derive the scan quantity, and DetailContents picks the line fields shown with their
 * titles. BarcodeMappings copy scanned barcode values onto saved barcode rows. SubmitMappings then
 * copy scan values back onto StkAdjustment fields for submission through the type in
 * SubmitBillType. Every value is a settable property that is built fresh for each instance, so
 * changing one object's lists leaves other instances as they are.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.LocalBill.Link;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustment
{
    /// <summary>
    /// 库存调整单-库存调整单的下推参数
    /// </summary>
    public class LocalBillLinkStkAdjustment_StkAdjustment : LocalBillLinkParamBase
    {
        /// <summary>
        /// 关联参数key
        /// </summary>
        public override string Key { get; set; } = $"{nameof(StkAdjustment)}_{nameof(StkAdjustment)}";

        /// <summary>
        /// Starts as an empty list, and this class adds nothing to it. Because the setter is
        /// public, any source bill type entries must be set by whoever holds the instance.
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new();


        /// <summary>
        /// 表头字段映射
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new()
        {
            new LocalBillLinkMapping()
            {
                // Header and line fields are read from the source stock adjustment into the scan
                // model. Head entries fill the scan header. Detail entries are read once per line
                // of the collection named by SourceEntryName. Names that start with "Entries."
                // point at fields on each line; the others are header fields. The field names are
                // built with nameof, except the paths through a line's related object (such as
                // Entries.Material.Id), which are written out in full since nameof gives only the
                // last name. Entries are read in list order.
                LocalBillFiledName=nameof(LocalBillStkAdjustment.BillNo),
                ScanFiledName=nameof(BillBaseDataScan.SrcBillNo),
                ScanType=LocalBillLinkMappingScanType.Head,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=nameof(StkAdjustment.Id),
                ScanFiledName=nameof(BillBaseDataScan.SrcBillId),
                ScanType=LocalBillLinkMappingScanType.Head,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=nameof(StkAdjustment.BillType),
                ScanFiledName=nameof(BillBaseDataScan.DestBillType),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(StkAdjustment.BillType)}",
                ScanFiledName=nameof(BillBaseDataScan.DestBillType),
                ScanType=LocalBillLinkMappingScanType.Head,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Material.Id",
                ScanFiledName=nameof(BillBaseDataScan.MaterialId),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Material.Number",
                ScanFiledName=nameof(BillBaseDataScan.MaterialNumber),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Material.Name",
                ScanFiledName=nameof(BillBaseDataScan.MaterialName),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.WhArea.Id",
                ScanFiledName=nameof(BillBaseDataScan.WhAreaId),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.WhArea.Number",
                ScanFiledName=nameof(BillBaseDataScan.WhAreaNumber),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.WhArea.Name",
                ScanFiledName=nameof(BillBaseDataScan.WhAreaName),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.WhLoc.Id",
                ScanFiledName=nameof(BillBaseDataScan.WhLocId),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.WhLoc.Number",
                ScanFiledName=nameof(BillBaseDataScan.WhLocNumber),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.WhLoc.Name",
                ScanFiledName=nameof(BillBaseDataScan.WhLocName),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.BatchNo)}",
                ScanFiledName=nameof(BillBaseDataScan.BatchNo),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.ProduceDate)}",
                ScanFiledName=nameof(BillBaseDataScan.ProduceDate),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Unit.Id",
                ScanFiledName=nameof(BillBaseDataScan.UnitId),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Unit.Number",
                ScanFiledName=nameof(BillBaseDataScan.UnitNumber),
                ScanType=LocalBillLinkMappingScanType.Detail,
            }
            ,
            new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Unit.Name",
                ScanFiledName=nameof(BillBaseDataScan.UnitName),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.OwnerId)}",
                ScanFiledName=nameof(BillBaseDataScan.OwnerId),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Owner.Number",
                ScanFiledName=nameof(BillBaseDataScan.OwnerNumber),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName="Entries.Owner.Name",
                ScanFiledName=nameof(BillBaseDataScan.OwnerName),
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=nameof(LocalBillStkAdjustment.BillType),
                ScanFiledName=$"{nameof(BillBaseDataScan.SrcBillKey)}",
                ScanType=LocalBillLinkMappingScanType.Detail,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.EntryId)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.SrcBillEntryId)}",
                ScanType=LocalBillLinkMappingScanType.Detail,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.Seq)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.SrcBillEntrySeq)}",
                ScanType=LocalBillLinkMappingScanType.Detail,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.IsAllowBatchNoReplace)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.IsAllowBatchNoReplace)}",
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new  LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.AuxQty)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.AuxQty)}",
                ScanType=LocalBillLinkMappingScanType.Detail,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Entries)}.{nameof(LocalBillStkAdjustment.Entries.AuxUnitId)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.AuxUnitId)}",
                ScanType=LocalBillLinkMappingScanType.Detail,
            }

            ,

             new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.DepartmentId)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.DepartmentId)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Department)}.{nameof(LocalBillStkAdjustment.Department.Number)}",
                ScanFiledName=nameof(BillBaseDataScan.DepartmentNumber),
                ScanType=LocalBillLinkMappingScanType.Head,
            },
             new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Department)}.{nameof(LocalBillStkAdjustment.Department.Name)}",
                ScanFiledName=nameof(BillBaseDataScan.DepartmentName),
                ScanType=LocalBillLinkMappingScanType.Head,
            },
              new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.CustomerId)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.CustomerId)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Customer)}.{nameof(LocalBillStkAdjustment.Customer.Number)}",
                ScanFiledName=nameof(BillBaseDataScan.CustomerNumber),
                ScanType=LocalBillLinkMappingScanType.Head,
            },
             new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Customer)}.{nameof(LocalBillStkAdjustment.Customer.Name)}",
                ScanFiledName=nameof(BillBaseDataScan.CustomerName),
                ScanType=LocalBillLinkMappingScanType.Head,
            }
            ,
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.OutType)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.OutTypeNumber)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.Expense)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.ExpenseName)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.ContractProject)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.ContractProjectName)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.ProjectName)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.ProjectName)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
           new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.CustomerId)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.CustomerId)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(LocalBillStkAdjustment.AssetCategory)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.AssetCategoryName)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            }
        };


        /// <summary>
        /// 数量计算规则
        /// </summary>
        public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new()
        {
            new LocalBillQtyCalcMapping()
            {
                // The scan quantity comes from two line fields, and both are tagged Sub. The
                // nameof pieces give the strings "Entries.Qty" and "Entries.ExecQty", because
                // nameof(StkAdjustment.Entries) is "Entries". How the Sub entries are combined is
                // decided by whatever reads LocalBillCalcType, so changing either tag or the order
                // of the list changes the formula used for the quantity. Renaming either entry
                // property changes the built string at compile time, so the path stays in step
                // with the class.
                ScanFiledName = nameof(BillBaseDataScan.Qty),
                ScanType = LocalBillLinkMappingScanType.Detail,
                CalcFieldNames = new List<LocalBillCalcFieldMapping>()
                {
                    new LocalBillCalcFieldMapping(){LocalBillFiledName=$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.Qty)}",CalcType=LocalBillCalcType.Sub},
                    new LocalBillCalcFieldMapping(){LocalBillFiledName=$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.ExecQty)}",CalcType=LocalBillCalcType.Sub}
                }
            }
        };


        /// <summary>
        /// 明细内容信息
        /// </summary>
        public override List<LocalBillContentInfo> DetailContents { get; set; } = new()
        {
           new LocalBillContentInfo()
           {
               // Only the resulting string counts, so nameof(StkAdjustmentEntry.BatchNo) gives
               // "BatchNo", the same scan field that the BatchNo mapping above fills. Batch, area
               // and location sit in column 1, and the task and executed quantities sit in column
               // 2. Each Title is looked up through L.Text when the property initializer runs,
               // which happens when the instance is constructed, so the culture current at that
               // moment decides the text. Changing a key string stops it matching its localized
               // resource.
               ScanFiledName = nameof(StkAdjustmentEntry.BatchNo),
               Title=L.Text["批号"],
               Col=1
           },
           new LocalBillContentInfo()
           {
               ScanFiledName = nameof(BillBaseDataScan.WhAreaName),
               Title=L.Text["库区"],
               Col=1
           },
           new LocalBillContentInfo()
           {
               ScanFiledName = nameof(BillBaseDataScan.WhLocName),
               Title=L.Text["库位"],
               Col=1
           },
           new LocalBillContentInfo()
           {
               ScanFiledName = nameof(StkAdjustmentEntry.Qty),
               Title=L.Text["任务数量"],
               Col=2
           },new LocalBillContentInfo()
           {
               ScanFiledName = nameof(StkAdjustmentEntry.ScanQty),
               Title=L.Text["执行数量"],
               Col=2
           },
        };


        /// <summary>
        /// 转换条码
        /// </summary>
        public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new()
        {
            new LocalBillLinkBarcodeMapping(){ ScanBarcodeName=nameof(InventoryBarcode.Id),SaveBarcodeName=nameof(StkAdjustmentEntryBarcode.BarcodeId) },
              new LocalBillLinkBarcodeMapping(){ ScanBarcodeName=nameof(BarcodeScan.MaterialId),SaveBarcodeName=nameof(StkAdjustmentEntryBarcode.MaterialId) },
            new LocalBillLinkBarcodeMapping(){ ScanBarcodeName=nameof(InventoryBarcode.BatchNo),SaveBarcodeName=nameof(StkAdjustmentEntryBarcode.BatchNo) },
            new LocalBillLinkBarcodeMapping(){ ScanBarcodeName=nameof(BarcodeScan.ScanQty),SaveBarcodeName=nameof(StkAdjustmentEntryBarcode.Qty) },
            new LocalBillLinkBarcodeMapping(){ ScanBarcodeName=nameof(BarcodeScan.AuxQty),SaveBarcodeName=nameof(StkAdjustmentEntryBarcode.AuxQty) }
        };


        /// <summary>
        ///  提交的单据类型
        /// </summary>
        public override Type SubmitBillType { get; set; } = typeof(StkAdjustmentService);

        /// <summary>
        /// 提交单据时的映射
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new()
        {
            new LocalBillLinkMapping()
            {
                // Each entry here has the target StkAdjustment field on the left and the scan
                // field on the right, the reverse direction of Mappings. Head entries are read
                // from PdaLocalBillScanHead names, and Detail entries fill fields on each line
                // under TargetEntryName. For example, Entries.Qty takes ScanQty, so the saved line
                // quantity is the scanned amount, not the task quantity. Some scan names come from
                // BarcodeScan or InventoryBarcode through nameof, which yields only the bare
                // property name. The SrcBillKey entry has an empty scan name, so its DefaultValue
                // "StkAdjustment" is the only value it carries.
                LocalBillFiledName = nameof(StkAdjustment.Date),
                ScanFiledName = nameof(PdaLocalBillScanHead.Date),
                ScanType = LocalBillLinkMappingScanType.Head
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.CustomerId)}",
                ScanFiledName = nameof(PdaLocalBillScanHead.CustomerId),
                ScanType = LocalBillLinkMappingScanType.Head
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.DepartmentId)}",
                ScanFiledName = nameof(PdaLocalBillScanHead.DepartmentId),
                ScanType = LocalBillLinkMappingScanType.Head
            }


            ,new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.BillType)}",
                ScanFiledName = nameof(PdaLocalBillScanHead.DestBillType),
                ScanType = LocalBillLinkMappingScanType.Head
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.WarehouseId)}",
                ScanFiledName = nameof(PdaLocalBillScanHead.WareHouseId),
                ScanType = LocalBillLinkMappingScanType.Head
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.MaterialId)}",
                ScanFiledName = nameof(StkAdjustmentEntry.MaterialId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.WhAreaId)}",
                ScanFiledName = nameof(StkAdjustmentEntry.WhAreaId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.WhLocId)}",
                ScanFiledName = nameof(StkAdjustmentEntry.WhLocId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.BatchNo)}",
                ScanFiledName = nameof(StkAdjustmentEntry.BatchNo),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.ProduceDate)}",
                ScanFiledName = nameof(StkAdjustmentEntry.ProduceDate),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.ExpiryDate)}",
                ScanFiledName = nameof(StkAdjustmentEntry.ExpiryDate),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.Qty)}",
                ScanFiledName = nameof(StkAdjustmentEntry.ScanQty),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.UnitId)}",
                ScanFiledName = nameof(StkAdjustmentEntry.UnitId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.SrcBillKey)}",
                ScanFiledName = "",
                ScanType = LocalBillLinkMappingScanType.Detail,
                DefaultValue=$"StkAdjustment"
            }
            ,
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.SrcBillNo)}",
                ScanFiledName =nameof(StkAdjustmentEntry.SrcBillNo),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.SrcBillEntrySeq)}",
                ScanFiledName =nameof(StkAdjustmentEntry.SrcBillEntrySeq),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.SrcBillId)}",
                ScanFiledName =nameof(StkAdjustmentEntry.SrcBillId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.SrcBillEntryId)}",
                ScanFiledName =nameof(StkAdjustmentEntry.SrcBillEntryId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.SrcTaskId)}",
                ScanFiledName =nameof(BarcodeScan.SrcTaskId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.SrcTaskEntryId)}",
                ScanFiledName =nameof(StkAdjustmentEntry.SrcTaskEntryId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.OwnerId)}",
                ScanFiledName = nameof(StkAdjustmentEntry.OwnerId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.AuxUnitId)}",
                ScanFiledName = nameof(InventoryBarcode.AuxUnitId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{nameof(StkAdjustment.Entries)}.{nameof(StkAdjustmentEntry.AuxPropValueId)}",//辅助属性
                ScanFiledName = nameof(InventoryBarcode.AuxPropValueId),
                ScanType = LocalBillLinkMappingScanType.Detail
            }
            ,
             new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(StkAdjustment.OutType)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.OutTypeNumber)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(StkAdjustment.Expense)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.ExpenseName)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(StkAdjustment.ContractProject)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.ContractProjectName)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(StkAdjustment.ProjectName)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.ProjectName)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
           new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(StkAdjustment.CustomerId)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.CustomerId)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
          new LocalBillLinkMapping()
            {
                LocalBillFiledName=$"{nameof(StkAdjustment.EmployeeId)}",
                ScanFiledName=$"{nameof(BillBaseDataScan.EmployeeId)}",
                ScanType=LocalBillLinkMappingScanType.Head,
            },
        };


        /// <summary>
        /// 源单实体名称
        /// </summary>
        public override string SourceEntryName { get; set; } = nameof(LocalBillStkAdjustment.Entries);

        /// <summary>
        /// 目标单据实体名称
        /// </summary>
        public override string TargetEntryName { get; set; } = nameof(StkAdjustment.Entries);


        /// <summary>
        /// 源单条码实体名称 BarcodeEntries
        /// </summary>
        public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
    }

}
