/*
 * Declares, as data only, how a source bill of type "SCYLQD" is turned into scan rows and then
 * into an outbound-stock bill submitted through StkOutStockService. Mappings copy source header
 * and entry fields into scan fields, and CalcMappings derives the scan Qty from two source entry
 * quantities. DetailContents picks the scan fields shown for each row, and BarcodeMappings says
 * which scanned barcode values are saved and under which names. SubmitMappings then maps scan
 * fields onto the target bill's header and entries. The class holds no logic: every member is an
 * overridden, publicly settable property, and its initializer builds the value once for each
 * instance.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock
{
    /// <summary>
    /// Each list below is a fresh instance created when this object is constructed, so changing one
    /// object's lists does not touch another's.
    /// </summary>
    public class LocalBillLinkStkOutNotice_StkOutStock_SCLLBLD : LocalBillLinkParamBase
    {
        /// <summary>
        /// Identifies this link configuration. It differs from the source bill type listed below,
        /// so the two strings cannot be used in place of each other.
        /// </summary>
        public override string Key { get; set; } = "StkOutNotice_StkOutStock_SCLLBLD";
        /// <summary>
        /// Only one source bill type is listed, so this configuration is tied to that single bill
        /// type.
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new List<string>() { "SCYLQD" };
        /// <summary>
        /// Each entry reads the dotted path in LocalBillFiledName from the source bill and writes
        /// it to ScanFiledName. ScanType decides whether the value lands once on the scan header or
        /// on every detail row. Paths such as "StkOutNotice.Customer.Id" walk nested objects, and
        /// the "Entries." prefix matches SourceEntryName.
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            // 单头
            new()
            {
                // BillNo and Id are mapped here as Head and again further down as Detail, so each
                // detail row keeps its own copy of the source bill number and id. That copy lets
                // rows from the same source be told apart after they are merged.
                LocalBillFiledName = "BillNo",
                ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Id",
                ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
           new()
            {
                LocalBillFiledName = "EsBillNo",
                ScanFiledName = "EsSrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "OrderBillNo",
                ScanFiledName = "OrderBillNo",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "StkOutNotice.Customer.Id",
                ScanFiledName = "CustomerId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "StkOutNotice.Customer.Number",
                ScanFiledName = "CustomerNumber",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "StkOutNotice.Customer.Name",
                ScanFiledName = "CustomerName",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Department.Id",
                ScanFiledName = "DepartmentId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Department.Number",
                ScanFiledName = "DepartmentNumber",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Department.Name",
                ScanFiledName = "DepartmentName",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            // 单身
            new()
            {
                LocalBillFiledName = "Entries.Material.Id",
                ScanFiledName = "MaterialId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Number",
                ScanFiledName = "MaterialNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Name",
                ScanFiledName = "MaterialName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WhArea.Id",
                ScanFiledName = "WhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WhArea.Number",
                ScanFiledName = "WhAreaNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WhArea.Name",
                ScanFiledName = "WhAreaName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.BatchNo",
                ScanFiledName = "BatchNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ProduceDate",
                ScanFiledName = "ProduceDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Id",
                ScanFiledName = "UnitId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Number",
                ScanFiledName = "UnitNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Name",
                ScanFiledName = "UnitName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "BillType",
                ScanFiledName = "SrcBillKey",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "BillNo",
                ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Seq",
                ScanFiledName = "SrcBillEntrySeq",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Id",
                ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.EntryId",
                ScanFiledName = "SrcBillEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.OwnerId",
                ScanFiledName = "OwnerId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Owner.Number",
                ScanFiledName = "OwnerNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Owner.Name",
                ScanFiledName = "OwnerName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            // ===========================================
            // ====== 这里是为了兼容旧版 ======
            // ===========================================
            new()
            {
                LocalBillFiledName = "CustomerId",
                ScanFiledName = "CustomerId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Customer.Number",
                ScanFiledName = "CustomerNumber",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Customer.Name",
                ScanFiledName = "CustomerName",
                ScanType = LocalBillLinkMappingScanType.Head
            },

        };
        /// <summary>
        /// Only the scan field Qty is derived. Its value comes from two source entry fields,
        /// Entries.Qty and Entries.ReceiveQty, instead of being copied like the plain Mappings
        /// above.
        /// </summary>
        public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new List<LocalBillQtyCalcMapping>()
        {
            new()
            {

                // Both contributing fields carry CalcType Sub. ScanType Detail means the value is
                // worked out separately for each source entry, not once for the bill.
                ScanFiledName="Qty",
                ScanType=LocalBillLinkMappingScanType.Detail,
                CalcFieldNames= new()
                {
                    new(){ LocalBillFiledName="Entries.Qty",CalcType=LocalBillCalcType.Sub},
                    new(){ LocalBillFiledName="Entries.ReceiveQty",CalcType=LocalBillCalcType.Sub},

                }
            }
        };
        /// <summary>
        /// Lists the scan fields shown for each detail row, each with its title and a Col value.
        /// The first three are set to Col 1 and the two quantities to Col 2.
        /// </summary>
        public override List<LocalBillContentInfo> DetailContents { get; set; } = new List<LocalBillContentInfo>()
        {
            new()
            {
                // Titles are looked up through L.Text when this object is constructed. The keys
                // are batch number, warehouse area, location, notice quantity and outbound
                // quantity, in that order.
                ScanFiledName="BatchNo",Title=L.Text["批号"],Col=1
            },
            new()
            {
                ScanFiledName="WhAreaName",Title=L.Text["库区"],Col=1
            },
            new()
            {
                ScanFiledName="WhLocName",Title=L.Text["库位"],Col=1
            },
            new()
            {
                ScanFiledName="Qty",Title=L.Text["通知数量"],Col=2
            },
            new()
            {
                ScanFiledName="ScanQty",Title=L.Text["出库数量"],Col=2
            },
        };
        /// <summary>
        /// Each entry copies one value from a scanned barcode (ScanBarcodeName) into the saved
        /// barcode record (SaveBarcodeName). Only these five values are kept.
        /// </summary>
        public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new List<LocalBillLinkBarcodeMapping>()
        {
            new()
            {
                // The barcode's own Id is saved as BarcodeId, and further down ScanQty is saved as
                // Qty. The other three names pass through unchanged.
                ScanBarcodeName="Id",SaveBarcodeName="BarcodeId"
            },
            new()
            {
                ScanBarcodeName="MaterialId",SaveBarcodeName="MaterialId"
            },
            new()
            {
                ScanBarcodeName="BatchNo",SaveBarcodeName="BatchNo"
            },
            new()
            {
                ScanBarcodeName="ScanQty",SaveBarcodeName="Qty"
            },
            new()
            {
                ScanBarcodeName="AuxQty",SaveBarcodeName="AuxQty"
            },
        };
        /// <summary>
        /// Stores the service type, not an instance, so a service object has to be resolved from
        /// this Type before the submit can run.
        /// </summary>
        public override Type SubmitBillType { get; set; } = typeof(StkOutStockService);
        /// <summary>
        /// These map in the opposite direction from Mappings: ScanFiledName is read from the scan
        /// data, and LocalBillFiledName names the field set on the bill being submitted. Header
        /// entries come first, then the "Entries." fields that fill each target entry.
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            // 单头
            new()
            {
                // The header also takes the scan-side DestBillType as the target BillType, and
                // reads WareHouseId into WarehouseId. The two differ only in case, so both
                // spellings must be kept exactly as written.
                LocalBillFiledName="Date",
                ScanFiledName="Date",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName="CustomerId",
                ScanFiledName="CustomerId",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName="DepartmentId",
                ScanFiledName="DepartmentId",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName="BillType",
                ScanFiledName="DestBillType",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName="WarehouseId",
                ScanFiledName="WareHouseId",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            // 单身
            new()
            {
                LocalBillFiledName="Entries.MaterialId",
                ScanFiledName="MaterialId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.DestWhAreaId",
                ScanFiledName="WhAreaId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.DestWhLocId",
                ScanFiledName="WhLocId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.BatchNo",
                ScanFiledName="BatchNo",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.ProduceDate",
                ScanFiledName="ProduceDate",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.ExpiryDate",
                ScanFiledName="ExpiryDate",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.Qty",
                ScanFiledName="ScanQty",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.UnitId",
                ScanFiledName="UnitId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.SrcBillKey",
                ScanFiledName="",
                DefaultValue="StkOutNotice",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.SrcBillNo",
                ScanFiledName="SrcBillNo",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.SrcBillEntrySeq",
                ScanFiledName="SrcBillEntrySeq",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.SrcBillId",
                ScanFiledName="SrcBillId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.SrcBillEntryId",
                ScanFiledName="SrcBillEntryId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.OwnerId",
                ScanFiledName="OwnerId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.AuxQty",
                ScanFiledName="AuxQty",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.AuxUnitId",
                ScanFiledName="AuxUnitId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName="Entries.AuxPropValueId",
                ScanFiledName="AuxPropValueId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            // 其他
            new()
            {
                LocalBillFiledName="EmployeeId",
                ScanFiledName="EmployeeId",
                ScanType= LocalBillLinkMappingScanType.Head
            },
        };
        /// <summary>
        /// Must match the "Entries." prefix used in Mappings and CalcMappings, since those detail
        /// paths are written against this collection name.
        /// </summary>
        public override string SourceEntryName { get; set; } = "Entries";
        /// <summary>
        /// Must match the "Entries." prefix used in the detail SubmitMappings. Renaming it means
        /// rewriting every one of those paths.
        /// </summary>
        public override string TargetEntryName { get; set; } = "Entries";
        /// <summary>
        /// Names the collection that receives the records built by BarcodeMappings, kept apart from
        /// the quantity entries named above.
        /// </summary>
        public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
    }
}
