namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill
{
    /// <summary>
    /// 金蝶物料信息
    /// </summary>
    public class ErpMaterialInfo
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 是否开启批次管理
        /// </summary>
        public bool FIsBatchManage { get; set; }
        /// <summary>
        /// 是否开启保质期管理
        /// </summary>
        public bool FIsKFPeriod { get; set; }
    }
}
