namespace Lanvirex.Application.Model;

/// <summary>
/// 模型模式
/// </summary>
public class BarModelSchema
{
    /// <summary>
    /// 单据搜索组件列
    /// </summary>
    public List<SearchColumn> BillSearchColumns { get; set; }

    /// <summary>
    /// 单据表格列
    /// </summary>
    public List<ListColumn> BillListColumns { get; set; }

    /// <summary>
    /// 条码搜索列
    /// </summary>
    public List<SearchColumn> BarcodeSearchColumns { get; set; }

    /// <summary>
    /// 条码表格列
    /// </summary>
    public List<ListColumn> BarcodeListColumns { get; set; }

    /// <summary>
    /// 条码编辑组件列
    /// </summary>
    public List<EditColumn> BarcodeEditColumns { get; set; }
}
