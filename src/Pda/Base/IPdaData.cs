namespace Lanvirex.Application.Pda.Base;

public interface IPdaData
{
    long TranId { get; set; }
    string ModelKey { get; set; }
    long UserId { get; set; }
    string DataShow { get; set; }
    bool IsEmptyData();
}
