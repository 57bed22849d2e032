using Newtonsoft.Json;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill;

public interface IPdaModel
{
    string Key { get; set; }
    JsonConverter[] DataType { get; set; }
    void Initialization();
    void RefreshShow(long tranId);
}
