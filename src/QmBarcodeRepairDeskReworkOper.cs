namespace Lanvirex.Application
{
    /// <summary>
    /// One operation step as id, sequence number, code and name, used for rework at the repair
    /// desk.
    /// </summary>
    public class QmBarcodeRepairDeskReworkOper
    {
        /// <summary>
        /// 工序ID
        /// </summary>
        public long OperId { get; set; }

        /// <summary>
        /// 工序号
        /// </summary>
        public int OperNo { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public string OperNumber { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string OperName { get; set; }
    }
}
