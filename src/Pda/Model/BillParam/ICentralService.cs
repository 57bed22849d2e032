namespace Lanvirex.Application.Pda.Model.BillParam;

public interface ICentralService
{
    Task StartAsync(object submitUrl, object arg2);
}
