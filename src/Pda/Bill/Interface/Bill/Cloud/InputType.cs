namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 列的输入类型(ToString 为 PdaColumn.Type)
/// </summary>
public enum InputType
{
    @string,
    number,
    date,
    lookup,
}
