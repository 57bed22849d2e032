/*
 * Configures a local-bill link for stock-task scans whose source bill type is WYCPCK by overriding
 * the key, the source bill type list and two field-mapping lists declared on
 * LocalBillLinkStkTask_StkTransfer. Each LocalBillLinkMapping pairs a local bill field path,
 * dotted for nested members such as Entries.Material.Id, with a scan field name and a ScanType of
 * Head or Detail. The class defines no methods of its own, so it changes only data. Every list is
 * built fresh per instance by its property initializer, and every property has a public setter, so
 * callers can replace the lists.
 */
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTask_StkTransfer_WYCPCK
{
    /// <summary>
    /// 本地单据关联——迁移任务单据扫描-调拨单据转换
    /// </summary>
    public class LocalBillLinkStkTask_StkTransfer_WYCPCK : Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive.LocalBillLinkStkTask_StkTransfer
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public override string Key { get; set; } = "StkTask_StkTransfer_WYCPCK";

        /// <summary>
        /// 源单类型
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new List<string> { "WYCPCK" };

        /// <summary>
        /// 本地单据与扫描集合关联映射关系
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>
        {
            //扫描单据
            new LocalBillLinkMapping() {
                // Some local fields feed more than one scan field. Id goes to the head SrcBillId
                // and to the detail SrcTaskId. SrcBillType goes to DestBillType at both Detail and
                // Head level. Each SrcWhLoc Id, Number and Name goes to both a Show-prefixed field
                // and a plain WhLoc field. The head SrcBillNo comes from the local BillNo, while
                // the local SrcBillNo fills EsSrcBillNo. The warehouse area entries give no local
                // field path and carry a fixed DefaultValue; the Show-prefixed and plain area
                // fields get identical values. Changing one of those values without its twin would
                // make the shown area differ from the area used for the split-panel quantity.
                LocalBillFiledName="BillNo",
                ScanFiledName="SrcBillNo",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="SrcBillNo",
                ScanFiledName="EsSrcBillNo",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Id",
                ScanFiledName="SrcBillId",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="SrcBillType",
                ScanFiledName="DestBillType",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="SrcBillType",
                ScanFiledName="DestBillType",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            //扫描物料
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Material.Id",
                ScanFiledName="MaterialId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Material.Number",
                ScanFiledName="MaterialNumber",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Material.Name",
                ScanFiledName="MaterialName",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //扫描批次
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.BatchNo",
                ScanFiledName="BatchNo",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.ProduceDate",
                ScanFiledName="ProduceDate",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //扫描单位
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Unit.Id",
                ScanFiledName="UnitId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Unit.Number",
                ScanFiledName="UnitNumber",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Unit.Name",
                ScanFiledName="UnitName",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //扫描货主
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.OwnerId",
                ScanFiledName="OwnerId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Owner.Number",
                ScanFiledName="OwnerNumber",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Owner.Name",
                ScanFiledName="OwnerName",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //源单
            new LocalBillLinkMapping() {
                LocalBillFiledName="SrcBillKey",
                ScanFiledName="SrcBillKey",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="SrcBillNo",
                ScanFiledName="SrcBillNo",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="SrcBillId",
                ScanFiledName="SrcBillId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcBillEntryId",
                ScanFiledName="SrcBillEntryId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcBillEntrySeq",
                ScanFiledName="SrcBillEntrySeq",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //源头任务单
            new LocalBillLinkMapping() {
                LocalBillFiledName="Id",
                ScanFiledName="SrcTaskId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.EntryId",
                ScanFiledName="SrcTaskEntryId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //物料批次策略
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.IsAllowBatchNoReplace",
                ScanFiledName="IsAllowBatchNoReplace",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //显示内容
            new LocalBillLinkMapping() {
                LocalBillFiledName="",
                ScanFiledName="ShowWhAreaId",
                ScanType= LocalBillLinkMappingScanType.Detail,
                DefaultValue="628617621168197"
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="",
                ScanFiledName="ShowWhAreaNumber",
                ScanType= LocalBillLinkMappingScanType.Detail,
                DefaultValue="1D1-100"
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="",
                ScanFiledName="ShowWhAreaName",
                ScanType= LocalBillLinkMappingScanType.Detail,
                DefaultValue="1D1"
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhLoc.Id",
                ScanFiledName="ShowWhLocId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhLoc.Number",
                ScanFiledName="ShowWhLocNumber",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhLoc.Name",
                ScanFiledName="ShowWhLocName",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //拆分面板可拆分数量
            new LocalBillLinkMapping() {
                LocalBillFiledName="",
                ScanFiledName="WhAreaId",
                ScanType= LocalBillLinkMappingScanType.Detail,
                DefaultValue="628617621168197"
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="",
                ScanFiledName="WhAreaNumber",
                ScanType= LocalBillLinkMappingScanType.Detail,
                DefaultValue="1D1-100"
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="",
                ScanFiledName="WhAreaName",
                ScanType= LocalBillLinkMappingScanType.Detail,
                DefaultValue="1D1"
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhLoc.Id",
                ScanFiledName="WhLocId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhLoc.Number",
                ScanFiledName="WhLocNumber",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhLoc.Name",
                ScanFiledName="WhLocName",
                ScanType= LocalBillLinkMappingScanType.Detail
            }
        };

        /// <summary>
        /// 本地单据与扫描集合关联映射自定义规则Json序列化值
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>
        {
            //关联单据类型
            new LocalBillLinkMapping() {
                // SubmitMappings is kept separate from Mappings and reads the scan side under some
                // different names, for example ScanQty onto Entries.Qty and DestBillType onto
                // BillType. It also uses flat id paths such as Entries.MaterialId and
                // Entries.UnitId instead of the nested Material.Id and Unit.Id used above. The
                // head WarehouseId local field and the WareHouseId scan field differ in letter
                // case, so keep each name as written. The source-bill and source-task ids mapped
                // in Mappings reappear here at detail level under matching names. Bin2D1 is a head
                // field listed under the custom-fields comment and maps to the same name on both
                // sides.
                LocalBillFiledName="Date",
                ScanFiledName="Date",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping() {
            LocalBillFiledName="BillType",
                ScanFiledName="DestBillType",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="WarehouseId",
                ScanFiledName="WareHouseId",
                ScanType= LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.MaterialId",
                ScanFiledName="MaterialId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhAreaId",
                ScanFiledName="SrcWhAreaId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcWhLocId",
                ScanFiledName="SrcWhLocId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.DestWhAreaId",
                ScanFiledName="DestWhAreaId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.DestWhLocId",
                ScanFiledName="DestWhLocId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //通用字段
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.BatchNo",
                ScanFiledName="BatchNo",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.ProduceDate",
                ScanFiledName="ProduceDate",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.ExpiryDate",
                ScanFiledName="ExpiryDate",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.Qty",
                ScanFiledName="ScanQty",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
            LocalBillFiledName="Entries.UnitId",
                ScanFiledName="UnitId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcBillKey",
                ScanFiledName="SrcBillKey",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcBillNo",
                ScanFiledName="SrcBillNo",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcBillEntrySeq",
                ScanFiledName="SrcBillEntrySeq",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcBillId",
                ScanFiledName="SrcBillId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcBillEntryId",
                ScanFiledName="SrcBillEntryId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcTaskId",
                ScanFiledName="SrcTaskId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.SrcTaskEntryId",
                ScanFiledName="SrcTaskEntryId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping() {
                LocalBillFiledName="Entries.OwnerId",
                ScanFiledName="OwnerId",
                ScanType= LocalBillLinkMappingScanType.Detail
            },
            //自定义字段
            new LocalBillLinkMapping() {
                LocalBillFiledName="Bin2D1",
                ScanFiledName="Bin2D1",
                ScanType= LocalBillLinkMappingScanType.Head
            },
        };
    }
}
