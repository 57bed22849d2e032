namespace Lanvirex.Application
{
    /// <summary>
    /// 实物库存盘点单明细输出参数
    /// </summary>
    public class ProjStaticInventoryReportOutput
    {
        /// <summary>
        /// 库存盘点Id
        /// </summary>
        [ExporterHeader(DisplayName = "库存盘点Id", IsIgnore = true)]
        public long Id { get; set; }

        /// <summary>
        /// 库存盘点明细Id
        /// </summary>
        [ExporterHeader(DisplayName = "库存盘点明细Id")]
        public long EntryId { get; set; }

        /// <summary>
        /// 盘点单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "盘点单据编号")]
        public string BillNo { get; set; }

        /// <summary>
        /// 盘点名称
        /// </summary>
        [ExporterHeader(DisplayName = "盘点名称")]
        public string Name { get; set; }

        /// <summary>
        /// 外部单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "外部单据编号")]
        public string StkEsBillNo { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
        public long WarehouseId { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [ExporterHeader(DisplayName = "仓库编码")]
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [ExporterHeader(DisplayName = "仓库名称", IsIgnore = true)]
        public string WarehouseName { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "单据类型", IsIgnore = true)]
        public string BillType { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [ExporterHeader(DisplayName = "物料名称", IsIgnore = true)]
        public string MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批号")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [ExporterHeader(DisplayName = "生产日期")]
        public DateTime? ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        [ExporterHeader(DisplayName = "有效期至")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// 库区Id
        /// </summary>
        [ExporterHeader(DisplayName = "库区Id", IsIgnore = true)]
        public long? WhAreaId { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "库区编码")]
        public string WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "库区名称", IsIgnore = true)]
        public string WhAreaName { get; set; }

        /// <summary>
        /// 库区外部编码
        /// </summary>
        [ExporterHeader(DisplayName = "库区外部编码")]
        public string WhAreaEsNumber { get; set; }

        /// <summary>
        /// 库位Id
        /// </summary>
        [ExporterHeader(DisplayName = "库位Id", IsIgnore = true)]
        public long? WhLocId { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "库位编码")]
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "库位名称", IsIgnore = true)]
        public string WhLocName { get; set; }

        /// <summary>
        /// 容器Id
        /// </summary>
        [ExporterHeader(DisplayName = "容器Id", IsIgnore = true)]
        public long ContainerId { get; set; }

        /// <summary>
        /// 容器编码
        /// </summary>
        [ExporterHeader(DisplayName = "容器编码")]
        public string ContainerNumber { get; set; }

        /// <summary>
        /// 账存数量
        /// </summary>
        [ExporterHeader(DisplayName = "账存数量")]
        public decimal AcctQty { get; set; }

        /// <summary>
        /// 盘点数量
        /// </summary>
        [ExporterHeader(DisplayName = "盘点数量")]
        public decimal CountQty { get; set; }

        /// <summary>
        /// 盘盈数量
        /// </summary>
        [ExporterHeader(DisplayName = "盘盈数量")]
        public decimal GainQty { get; set; }

        /// <summary>
        /// 盘亏数量
        /// </summary>
        [ExporterHeader(DisplayName = "盘亏数量")]
        public decimal LossQty { get; set; }
      
        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(DisplayName = "单位Id", IsIgnore = true)]
        public long UnitId { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(DisplayName = "单位名称", IsIgnore = true)]
        public string UnitName { get; set; }

        /// <summary>
        /// 单货主Id
        /// </summary>
        [ExporterHeader(DisplayName = "单货主Id", IsIgnore = true)]
        public long OwnerId { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        [ExporterHeader(DisplayName = "货主编码")]
        public string OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        [ExporterHeader(DisplayName = "货主名称", IsIgnore = true)]
        public string OwnerName { get; set; }

        /// <summary>
        /// 是否通过系统生成
        /// </summary>
        [ExporterHeader(DisplayName = "是否通过系统生成")]
        public bool IsSystem { get; set; }

        /// <summary>
        /// 明细备注
        /// </summary>
        [ExporterHeader(DisplayName = "明细备注")]
        public string EntryMemo { get; set; }


        /// <summary>
        /// 标准单价
        /// </summary>
        [ExporterHeader(DisplayName = "标准单价")]
        public decimal? StdPrice { get; set; }

        /// <summary>
        /// 账存金额
        /// </summary>
        [ExporterHeader(DisplayName = "账存金额")]
        public decimal? AcctTotalPrice { get; set; }

        /// <summary>
        /// 实盘金额
        /// </summary>
        [ExporterHeader(DisplayName = "实盘金额")]
        public decimal? CountTotalPrice { get; set; }

        /// <summary>
        /// 差异金额
        /// </summary>
        [ExporterHeader(DisplayName = "差异金额")]
        public decimal? DiffTotalPrice { get; set; }
        /// <summary>
        /// 班组
        /// </summary>
        [ExporterHeader(DisplayName = "班组")]
        public string WorkGroup { get; set; }

        /// <summary>
        /// 盘点时间
        /// </summary>
        [ExporterHeader(DisplayName = "盘点时间")]
        public DateTime? CountTime { get; set; }

        /// <summary>
        /// 盘点人Id
        /// </summary>
        [ExporterHeader(DisplayName = "盘点人Id")]
        public long? CountUserId { get; set; }

        /// <summary>
        /// 盘点人姓名
        /// </summary>
        [ExporterHeader(DisplayName = "盘点人姓名")]
        public string CountUserName { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [ExporterHeader(DisplayName = "序号")]
        public int Seq { get; set; }
        /// <summary>
        /// 差异数量
        /// </summary>
        [ExporterHeader(DisplayName = "差异数量")]
        public decimal? DiffQty { get; set; }
    }

    public class ProjStaticInventoryReportInput: BasePageInput
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string WhLocNumber { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        public List<string> WorkGroup { get; set; }
        /// <summary>
        /// 批次
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 日期开始
        /// </summary>
        public DateTime? DateBegin { get; set; }

        /// <summary>
        /// 日期结束
        /// </summary>
        public DateTime? DateEnd { get; set; }

        /// <summary>
        /// 盘点人姓名
        /// </summary>
        public string CountUserName { get; set; }
        /// <summary>
        /// 判定类别
        /// </summary>
        public string JudgmentType { get; set; }

    }
}
