/*
 * Tells the display whether the cell named by DataKey is shown and whether it can be edited;
 * read-only defaults to false.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 显示单元格的属性(如 "stock" 仓库栏)
/// </summary>
public class PdaCellAttributes
{
    public PdaCellAttributes(string dataKey, bool isShow, bool isReadonly = false)
    {
        DataKey = dataKey;
        IsShow = isShow;
        IsReadonly = isReadonly;
    }

    public string DataKey { get; set; }
    public bool IsShow { get; set; }
    public bool IsReadonly { get; set; }
}
