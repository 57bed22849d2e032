namespace Lanvirex.Application.Model;

/// <summary>
/// 条码模型的条码分页输入：查询条件、排序与分页
/// </summary>
public class BarModelBarcodePageInput : CustomPageInput
{
}
