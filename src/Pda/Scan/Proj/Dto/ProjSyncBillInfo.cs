using System;

namespace Lanvirex.Application.Pda.Scan.Proj.Dto;

/// <summary>
/// One barcode line of a synced bill. Property names keep their current casing (OrderNO, BOXID);
/// renaming them changes the serialized field names.
/// </summary>
public class ProjSyncBillInfo
    {
        /// <summary>
        /// 单据类型（1-新建单据，2-出入库单据，3-仓位调整，4-扫暂存）
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// ERP单号
        /// </summary>
        public string OrderNO{ get; set; }

        /// <summary>
        /// 物料代码
        /// </summary>
        public string MaterialID{ get; set; }

        public string BOXID{ get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal ReceiveQty{ get; set; }

        /// <summary>
        /// Null when the line carries no print date.
        /// </summary>
        public DateTime? PrintDate{ get; set; }

        public string Mark{ get; set; }

        public string Printer{ get; set; }

        /// <summary>
        /// Kept as text, unlike ReceiveQty, so it is not read as a number here.
        /// </summary>
        public string PrintQty{ get; set; }

        public string PrintType { get; set; }

        /// <summary>
        /// 分录ID
        /// </summary>
        public string RowNo { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        public string BarCode { get; set; }

        public bool Forbidden { get; set; }

        public string SourBarCode { get; set; }

        /// <summary>
        /// 实收系统ID
        /// </summary>
        public string MaclSLBillNo { get; set; }

        public string CloudSLBillNo { get; set; }

        /// <summary>
        /// 星空仓库编码
        /// </summary>
        public string WareInID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WareNumber { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string StockInID { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        public string StkNumber { get; set; }

        public string BatchNO { get; set; }
    }
