using System.Collections.Generic;
using System.Linq;
using Furion;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Application.Pda.UnAlnedorPackage;

/// <summary>
/// 取消装箱数据
/// </summary>
public class PdaUnAlnedorPackageData : IPdaData
{
    /// <inheritdoc />
    public string ModelKey { get; set; }


    /// <inheritdoc />
    public PdaShow DataShow { get; set; } = new PdaUnAlnedorPackageShow();

    /// <inheritdoc />
    public long TranId { get; set; }


    /// <inheritdoc />
    public long UserId { get; set; }

    /// <inheritdoc />
    public bool IsEmptyData()
    {
        // Only scanned barcodes count as data; bill cells, the package or the submit flag alone
        // still leave the step empty.
        return Barcodes.Count <= 0;
    }

    /// <summary>
    /// 单据单元格
    /// </summary>
    public Dictionary<string, string> BillCells { get; } = new();

    /// <summary>
    ///     配置
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> SchemaOptions = new();

    /// <summary>
    ///     条码信息
    /// </summary>
    public List<BarBarcode> Barcodes { get; set; } = new();

    /// <summary>
    /// 箱子
    /// </summary>
    public BarPackage Package { get; set; }

    /// <summary>
    /// 是否提交
    /// </summary>
    public bool IsSubmit { get; set; }
}
