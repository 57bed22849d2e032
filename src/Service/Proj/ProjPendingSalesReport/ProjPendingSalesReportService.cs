/*
 * Serves the pending-sales report by calling a database stored procedure with a date range and
 * returning every row it yields as one page of column-name-to-value dictionaries. PageAsync reads
 * rows through the in-notice repository's connection, converts them to dictionaries, and rejects
 * an empty result with an error instead of returning an empty page.
 */
using Furion.DynamicApiController;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Lanvirex.Core.Entity;

using Lanvirex.Application.Service.Proj.ProjPendingSalesReport.Dto;

namespace Lanvirex.Application.Service.Proj.ProjPendingSalesReport;

/// <summary>
/// 项目每日销售预估数据
/// </summary>
[ApiDescriptionSettings(new[] { "默认业务分组" }, Name = "ProjPendingSalesReport", Order = 200)]
public class ProjPendingSalesReportService : IDynamicApiController
{
    private readonly SqlSugarRepository<StkInNotice> _stkInNoticeReq;
    private readonly SqlSugarRepository<StkReceive> _stkReceiveReq;
    private readonly SqlSugarRepository<StkOutNotice> _stkOutNoticeReq;

    public ProjPendingSalesReportService(IServiceProvider serviceProvider, IOptions<EmailOptions> emailOptions)
    {
        _stkInNoticeReq = serviceProvider.GetService<SqlSugarRepository<StkInNotice>>();
        _stkReceiveReq = serviceProvider.GetService<SqlSugarRepository<StkReceive>>();
        _stkOutNoticeReq = serviceProvider.GetService<SqlSugarRepository<StkOutNotice>>();
    }
    /// <summary>
    /// 分页查询项目每日销售预估数据
    /// </summary>
    /// <returns></returns>
    public async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjPendingSalesReportServiceInput input)
    {
        // Both dates go to the procedure as bound parameters, not as text in the SQL string.
        var preSql = $"CALL GetProjNotSaleJson(@DateBegin,@DateEnd)";

      var paramArr = new[]
      {
          new SugarParameter("@DateBegin",input.DateBegin),
          new SugarParameter("@DateEnd",input.DateEnd)
      };
      // The procedure runs synchronously through GetDataTable; only the conversion from DataTable
      // to dictionaries is awaited.
      var sqlret = await _stkInNoticeReq.AsSugarClient().Utilities.DataTableToDictionaryListAsync(_stkInNoticeReq.Ado.GetDataTable(preSql, paramArr));

      if (sqlret.Count <= 0)
      {
          throw Oops.Bah("没有任何数据");
      }

      // No paging happens: with 37 rows, Total, PageSize and TotalPages all become 37 and Page is
      // 1.
      return new SqlSugarPagedList<Dictionary<string, object>>()
      {
          TotalPages = sqlret.Count,
          Total = sqlret.Count,
          PageSize = sqlret.Count,
          Page = 1,
          Items = sqlret
      };
  }
}
