namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public interface IPdaLocalBillSchema
{
    string BdAdjustmentBillTypeModel { get; set; }
}
