namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 手持端显示的一列(单据头, 条码, 明细)
/// </summary>
public class PdaColumn
{
    /// <summary>字段名(驼峰)</summary>
    public string Fieldname { get; set; }

    /// <summary>标题</summary>
    public string Caption { get; set; }

    /// <summary>类型: string, number, date, lookup, select ...</summary>
    public string Type { get; set; }

    public bool Readonly { get; set; }
    public bool IsShow { get; set; }
    public bool IsRequired { get; set; }

    /// <summary>修改时写入的数据位置, 如 ScanHead.Date, BarcodeList.ScanQty</summary>
    public string FieldDataKey { get; set; }

    /// <summary>取值范围</summary>
    public string Range { get; set; }

    /// <summary>下拉选项(值和显示文本)</summary>
    public PdaColumnOptions Options { get; set; } = new();

    /// <summary>基础资料选择</summary>
    public PdaLookup Lookup { get; set; }
}
