namespace Lanvirex.Application.Pda.ErpPdaApi.Kingdeeic.Dto;

public interface IBillService
{
    Task AddAsync(object submitObj);
}
