/*
 * Holds what a handheld start-of-operation step collects: the operation record, equipment, cutters
 * and operator, plus a display object for the screen. The data object implements IPdaData and
 * pairs with the display class declared below it.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Prd {
    public class PdaOperProcessStartData : IPdaData {
        public string? ModelKey { get; set; }
        public long TranId { get; set; }
        public long UserId { get; set; }

        public PrdOperProcess? OperProcess { get; set; }
        public EngEquipment? Equipment { get; set; }
        /// <summary>
        /// Starts as an empty list, so cutters can be added without a null check.
        /// </summary>
        public List<EngCutter> Cutters { get; set; } = new List<EngCutter>();
        public BdEmployee? OperEmp { get; set; }
        /// <summary>
        /// Typed as the base PdaShow, so callers must cast to PdaOperProcessStartShow to reach its
        /// start-specific fields.
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaOperProcessStartShow();

        /// <summary>
        /// Only OperProcess decides emptiness, so data with equipment, cutters or an operator but
        /// no operation still counts as empty.
        /// </summary>
        public bool IsEmptyData() {
            return OperProcess == null;
        }
    }

    /// <summary>
    /// IsFirstInspect is false unless set.
    /// </summary>
    public class PdaOperProcessStartShow : PdaShow {
        #region 显示字段
        /// <summary>
        /// 派工单号
        /// </summary>
        public string? DispatchNo { get; set; }
        /// <summary>
        /// 项目编号
        /// </summary>
        public string? MiBillNo { get; set; }
        /// <summary>
        /// 工序名
        /// </summary>
        public string? OperName { get; set; }
        /// <summary>
        /// 设备名
        /// </summary>
        public string? EquipmentName { get; set; }
        /// <summary>
        /// 刀具名
        /// </summary>
        public List<EngCutter>? Cutters { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string? MaterialName { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string? Specification { get; set; }
        /// <summary>
        /// 待完工数
        /// </summary>
        public decimal? OperQty { get; set; }
        /// <summary>
        /// 可完工数
        /// </summary>
        public decimal? CanExecQty { get; set; }
        /// <summary>
        /// 操作工
        /// </summary>
        public string? OperEmpName { get; set; }
        /// <summary>
        /// 是否第一件
        /// </summary>
        public bool IsFirstInspect { get; set; }
        #endregion 显示字段
    }
}
