using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Prd {
    /// <summary>
    /// Display fields for finishing an operation. Cutters hold names only, not entities, so the
    /// terminal shows plain text, unlike the start screen's cutter list.
    /// </summary>
    public class PdaOperProcessFinishShow : PdaShow {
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
        public List<string>? Cutters { get; set; }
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
        /// 合格品数
        /// </summary>
        public decimal? QualifiedQty { get; set; }
        /// <summary>
        /// 不合格品数
        /// </summary>
        public decimal? UnQualifiedQty { get; set; }
        /// <summary>
        /// 报工人
        /// </summary>
        public string? ReportEmpName { get; set; }
        /// <summary>
        /// 是否释放设备
        /// </summary>
        public bool IsReleaseEquipment { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string? Memo { get; set; }
        #endregion 显示字段
    }

    /// <summary>
    /// Extra input sent with a finish submission. FinishTime is nullable, so a submission may leave
    /// the time unset.
    /// </summary>
    public class ProcessFinishSubmitData {
        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime? FinishTime { get; set; }
    }
}
