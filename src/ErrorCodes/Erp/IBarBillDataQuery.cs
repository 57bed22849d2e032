namespace Lanvirex.Application.ErrorCodes.Erp;

public interface IBarBillDataQuery
{
}
