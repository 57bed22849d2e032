/*
 * Holds the state of one PDA package scanning session: the package, its scanned barcodes, the
 * material weight, a status, a submit flag, bill cells and a material-check record. IsEmptyData
 * counts the session as empty until at least one barcode has been added to Barcodes.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.PackageEx.Dto;

namespace Lanvirex.Application.Pda.PackageAlnedor
{
    public class PdaPackageAlnedorData : IPdaData
    {
        /// <summary>
        ///     单据类型
        /// </summary>
        public string ModelKey { get; set; }

        /// <summary>
        ///     事务Id
        /// </summary>
        public long TranId { get; set; }

        /// <summary>
        ///     用户Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        ///     返回数据是否为空
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyData()
        {
            // Barcodes starts as an empty list, so a new instance reports empty.
            return Barcodes.Count <= 0;
        }

        /// <summary>
        /// Typed as the base PdaShow but defaults to PdaPackageAlnedorShow, so code needing its
        /// extra members must cast.
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaPackageAlnedorShow(); //显示对象

        /// <summary>
        ///     装箱单
        /// </summary>
        public BarPackage Package { get; set; }

        /// <summary>
        ///     包材重量
        /// </summary>
        public decimal MaterialWeight { get; set; }

        public List<BarBarcode> Barcodes { get; set; } = new();

        /// <summary>
        /// A new instance starts in status In with IsNew true.
        /// </summary>
        public PdaPackageExStatus Status { get; set; } = PdaPackageExStatus.In;
        /// <summary>
        /// 状态：
        /// 下箱
        /// </summary>
        public bool IsNew { get; set; } = true;

        public bool IsSubmit { get; set; }

        /// <summary>
        ///     绑定清单
        /// </summary>
        public Dictionary<string, string> BillCells { get; } = new();

        public PdaPackageAlnedorMaterialCheck Check { get; set; } = new PdaPackageAlnedorMaterialCheck();

        /// <summary>
        /// A public field, unlike the other members, which are properties: a two-level string map
        /// that starts empty.
        /// </summary>
        public Dictionary<string,Dictionary<string,string>>  SchemaOptions= new();
    }

    /// <summary>
    /// Box quantity and check flags, created fresh for each PdaPackageAlnedorData instance.
    /// </summary>
    public class PdaPackageAlnedorMaterialCheck
    {
        /// <summary>
        ///  本箱条码数量
        /// </summary>
        public decimal BoxQty { get; set; }

        /// <summary>
        ///     是否扫描生产数据 码头
        /// </summary>
        public bool IsCheckProductData { get; set; }
        
        /// <summary>
        /// 是否需要盘点
        /// </summary>
        public bool IsCheckDevice { get; set; }

        /// <summary>
        ///  是否为第一箱标识
        /// </summary>
        public bool IsFirstBox { get; set; }
    }
}
