using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_CJLLSQ
{
    /// <summary>
    /// 虚拟物资转储模板
    /// </summary>
    public class LocalBillLinkStkTask_StkTransfer_CJLLSQ : LocalBillLinkStkTask_StkTransfer
    {
        //模板编码
        public override string Key { get; set; } = "StkTask_StkTransfer_CJLLSQ";

        //源单类型列表
        public override List<string> SourceBillTypes { get; set; } = new List<string>() { "CJLLSQ" };

        //映射关系字段
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            //单据编号                                   <--->      单据编号               表头
            new LocalBillLinkMapping { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },

            //客户订单号                                 <--->      源单编号               表头
            new LocalBillLinkMapping { LocalBillFiledName = "SrcBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },

            //客户订单Id                                 <--->      源单主键               表头
            new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },

            //单据类型                                   <--->      源单类型(扫描不带)    表体
            new LocalBillLinkMapping { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Detail },

            //单据类型                                   <--->      源单类型(扫描带上)    表头
            new LocalBillLinkMapping { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType",ScanType = LocalBillLinkMappingScanType.Head },

            //物料Id                                    <--->      物料Id                表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId" ,ScanType = LocalBillLinkMappingScanType.Detail },

            //物料编码                                   <--->      物料编码              表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber",ScanType = LocalBillLinkMappingScanType.Detail },

            //物料名称                                   <--->      物料名称              表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName" ,ScanType = LocalBillLinkMappingScanType.Detail },

            //目标仓位Id                                 <--->      目标仓位Id             表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhArea.Id", ScanFiledName = "DestWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },

            //目标仓位编码                               <--->      目标仓位编码          表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhArea.Number", ScanFiledName = "DestWhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },

            //目标仓位名称                               <--->      目标仓位名称          表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhArea.Name", ScanFiledName = "DestWhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },


            //目标库位Id                                 <--->      目标库位Id             表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhLoc.Id", ScanFiledName = "DestWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },

            //目标库位编码                               <--->      目标库位编码          表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhLoc.Number", ScanFiledName = "DestWhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },

            //目标库位名称                               <--->      目标库位名称          表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhLoc.Name", ScanFiledName = "DestWhLocName", ScanType = LocalBillLinkMappingScanType.Detail },


            //批号                                      <--->      批号                  表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },

            //生产日期                                   <--->      生产日期               表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },

            //产品单位Id                                 <--->      产品单位Id            表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },

            //产品单位编码                              <--->       产品单位编码         表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
            //产品单位名称                              <--->       产品单位名称         表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },

            //货主Id                                    <--->      货主Id             表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },

            //货主                                      <--->      货主编码           表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber", ScanType = LocalBillLinkMappingScanType.Detail },

            //货主                                      <--->      货主名称           表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单KEY                                      <--->      源单KEY          表体
            new LocalBillLinkMapping { LocalBillFiledName = "SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单编码                                      <--->      源单编码          表体
            new LocalBillLinkMapping { LocalBillFiledName = "SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单id                                       <--->      源单id            表体
            new LocalBillLinkMapping { LocalBillFiledName = "SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单分录Id                                    <--->     源单分录Id         表体
            new LocalBillLinkMapping { LocalBillFiledName ="Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单分录行号                                  <--->     源单分录行号        表体
            new LocalBillLinkMapping { LocalBillFiledName="Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },

            //来源任务单Id                                 <--->      来源任务单Id         表体
            new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },

            //来源任务单行Id                               <--->      来源任务单行Id       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },

            //是否允许特批退货                             <--->      是否允许特批退货       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.IsAllowBatchNoReplace", ScanFiledName = "IsAllowBatchNoReplace", ScanType = LocalBillLinkMappingScanType.Detail },


            //展示仓位Id                               <--->      展示仓位Id       表体
            new LocalBillLinkMapping { LocalBillFiledName = "", ScanFiledName = "ShowWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail, DefaultValue = "628617621168197"},

            //展示仓位编码                              <--->      展示仓位编码       表体
            new LocalBillLinkMapping { LocalBillFiledName = "", ScanFiledName = "ShowWhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail, DefaultValue = "1D1-100"},

            //展示仓位名称                              <--->      展示仓位名称       表体
            new LocalBillLinkMapping { LocalBillFiledName = "", ScanFiledName = "ShowWhAreaName", ScanType = LocalBillLinkMappingScanType.Detail, DefaultValue = "1D1"},

            //展示库位Id                               <--->      展示库位Id       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Id", ScanFiledName = "ShowWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },

            //展示库位编码                              <--->      展示库位编码       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Number", ScanFiledName = "ShowWhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },

            //展示库位名称                              <--->      展示库位名称       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Name", ScanFiledName = "ShowWhLocName", ScanType = LocalBillLinkMappingScanType.Detail },

            //源仓位Id                               <--->      源仓位Id       表体
            new LocalBillLinkMapping { LocalBillFiledName = "", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail, DefaultValue = "628617621168197"},

            //源仓位编码                              <--->      源仓位编码       表体
            new LocalBillLinkMapping { LocalBillFiledName = "", ScanFiledName = "WhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail, DefaultValue = "1D1-100"},

            //源仓位名称                              <--->      源仓位名称       表体
            new LocalBillLinkMapping { LocalBillFiledName = "", ScanFiledName = "WhAreaName", ScanType = LocalBillLinkMappingScanType.Detail, DefaultValue = "1D1"},

            //源库位Id                               <--->      源库位Id       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Id", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },

            //源库位编码                              <--->      源库位编码       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Number", ScanFiledName = "WhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },

            //源库位名称                              <--->      源库位名称       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Name", ScanFiledName = "WhLocName", ScanType = LocalBillLinkMappingScanType.Detail },
        };

        //提交映射关系字段
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            //单据日期                                   <--->      单据日期               表头
            new LocalBillLinkMapping { LocalBillFiledName = "Date", ScanFiledName = "Date", ScanType = LocalBillLinkMappingScanType.Head },

            //单据类型                                   <--->      单据类型                表头
            new LocalBillLinkMapping { LocalBillFiledName = "BillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },

            //仓库Id                                     <--->      仓库Id               表头
            new LocalBillLinkMapping { LocalBillFiledName = "WarehouseId", ScanFiledName = "WareHouseId", ScanType = LocalBillLinkMappingScanType.Head },


            //物料Id                                     <--->      物料Id               表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.MaterialId", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },

            //源仓位Id                                     <--->      源仓位Id               表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhAreaId", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },

            //源库位Id                                     <--->      源库位Id               表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLocId", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },

            //目标仓位Id                                     <--->      目标仓位Id               表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhAreaId", ScanFiledName = "DestWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },

            //目标库位Id                                     <--->      目标库位Id               表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhLocId", ScanFiledName = "DestWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },

            //批号                                         <--->      批号                     表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },

            //生产日期                                      <--->     生产日期                   表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },

            //到期日期                                      <--->      到期日期                   表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.ExpiryDate", ScanFiledName = "ExpiryDate", ScanType = LocalBillLinkMappingScanType.Detail },

            //基本单位数量（操作单位数量）                   <--->      基本单位数量（操作单位数量） 表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.Qty", ScanFiledName = "ScanQty", ScanType = LocalBillLinkMappingScanType.Detail },


            //操作单位                                     <--->       操作单位                    表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.UnitId", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单KEY                                     <--->          源单KEY                     表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单号号                                    <--->           源单号号                   表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单分录行号                                  <--->            源单分录行号                  表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单ID                                     <--->            源单Id                       表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },

            //源单分录ID                                    <--->          源单分录Id                    表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },

            //来源任务单Id                                <--->            来源任务单Id                  表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcTaskId", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },

            //来源任务单行Id                               <--->           来源任务单行Id                 表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcTaskEntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },


            //货主Id                                     <--->             货主Id                         表体
            new LocalBillLinkMapping { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },


            //2D码                                       <--->            2D码                            表头
            new LocalBillLinkMapping { LocalBillFiledName = "Bin2D1", ScanFiledName = "Bin2D1", ScanType = LocalBillLinkMappingScanType.Head },
        };
    }
}
