namespace Lanvirex.Application.Pda.LocalBill
{
    /// <summary>
    /// 单据修改的字段信息 
    /// </summary>
    public class ModifyAuxQtyInfo
    {
        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public long UnitId { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public long AuxUnitId { get; set; }

        /// <summary>
        /// 单位基本字段名称
        /// <para>单据明细的值属性名</para>
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
    }
}
