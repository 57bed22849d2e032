/*
 * Builds the in/out stock report as a paged list. It pages stock-type maintenance records,
 * left-joined to their OPC data setting, equipment and warehouse location, filtered to in/out
 * stock data points and by the optional input fields. For the distinct point numbers on that page
 * it fetches the minimum and maximum readings inside the time range. It then turns them into
 * output rows with start and end readings, total flow and hourly flow. The page, page size and
 * totals are copied from the database query, not counted from the output rows.
 */
using Admin.NET.Core;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    /// <summary>
    /// 出入库统计表服务
    /// </summary>
    [ApiDescriptionSettings("OPCUA报表", Name = "OpcInOutStockReport", Order = 100)]
    public partial class OpcInOutStockReportService : OpcReportBase<OpcInOutStockReportInput, OpcInOutStockReportOutput>
    {
        public OpcInOutStockReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
            : base(serviceProvider, rep)
        {
        }

        public override async Task<SqlSugarPagedList<OpcInOutStockReportOutput>> PageAsync(OpcInOutStockReportInput input)
        {
            // 处理时间范围
            DateTime startTime = input.CreateTimeBegin ?? DateTime.Now.AddDays(-7).Date;
            // With no dates given, the range runs from midnight seven days ago to the last
            // millisecond of today, so eight calendar days are covered.
            DateTime endTime = input.CreateTimeEnd ?? DateTime.Now.Date.AddDays(1).AddMilliseconds(-1);

            // The Where on ods.DataType drops rows with no matching data setting, so that join
            // acts like an inner join. BusinessType and InOutBiz are compared as ints against the
            // input values.
            var query = Rep.Change<BdStockTypeMaintenance>().AsQueryable()
                .LeftJoin<OpcDataSetting>((bstm, ods) => 
                    bstm.Number == ods.Number)
                .LeftJoin<EngEquipment>((bstm, ods, ee) =>
                    ods.EquipmentId == ee.Id)
                .LeftJoin<BdWhLoc>((bstm, ods, ee, bwl) =>
                    bstm.WhLocId == bwl.Id)
                .Where((bstm, ods) => ods.DataType == OpcDataType.InOutStock)
                .WhereIF(!string.IsNullOrEmpty(input.EquipmentNumber), (bstm, ods, ee, bwl) =>
                    ee.Number.Contains(input.EquipmentNumber))
                .WhereIF(!string.IsNullOrEmpty(input.EquipmentName), (bstm, ods, ee, bwl) =>
                    ee.Name.Contains(input.EquipmentName))
                .WhereIF(input.WhLocId != null, (bstm, ods, ee, bwl) =>
                    bstm.WhLocId == input.WhLocId)
                .WhereIF(!string.IsNullOrEmpty(input.WhLocName), (bstm, ods, ee, bwl) =>
                    bwl.Name.Contains(input.WhLocName))
                .WhereIF(!string.IsNullOrEmpty(input.Number), (bstm, ods, ee, bwl) =>
                    ods.Number.Contains(input.Number))
                .WhereIF(input.BusinessType != null, (bstm, ods, ee, bwl) =>
                    (int)bstm.BusinessType == input.BusinessType.Value)
                .WhereIF(input.InOutBiz != null, (bstm, ods, ee, bwl) =>
                    (int)bstm.InOutBiz == input.InOutBiz.Value)
                .Select((bstm, ods, ee, bwl) => new
                {
                    EquipmentId = ee.Id,
                    EquipmentNumber = ee.Number,
                    EquipmentName = ee.Name,
                    Number = ods.Number,
                    BusinessType = bstm.BusinessType,
                    InOutBiz = bstm.InOutBiz,
                    WhLocId = bwl.Id,
                    WhLocName = bwl.Name
                });

            // 分页查询
            var totalResult = await query.ToPagedListAsync(input.Page, input.PageSize);
            
            var tableResults = totalResult.Items.ToList();
            var outputList = new List<OpcInOutStockReportOutput>();
            
            // 获取所有编号
            var allNumbers = tableResults.Select(x => x.Number).Distinct().ToList();
            
            // An empty page skips the min/max lookup and returns no items, but the paging totals
            // are still filled in.
            if (allNumbers.Any())
            {
                var results = await GetMinMaxResultsAsync(allNumbers, startTime, endTime);
                
                foreach (var item in tableResults)
                {
                    // Only the first result per number is used, and two page rows that share a
                    // number get the same readings. Rows with no readings in the range are left
                    // out, so Items can hold fewer rows than the page size.
                    var result = results.FirstOrDefault(x => x.Number == item.Number);
                    if (result != null)
                    {
                        // 计算总流量
                        var totalFlow = result.MaxValue - result.MinValue;
                        
                        // InstantFlow is flow per hour. For example, readings of 100 and 160 taken
                        // three hours apart give 60 / 3 = 20. It is 0 when MaxTime is not later
                        // than MinTime, which avoids dividing by zero.
                        outputList.Add(new OpcInOutStockReportOutput
                        {
                            LastTime = result.MaxTime,
                            EquipmentNumber = item.EquipmentNumber,
                            EquipmentName = item.EquipmentName,
                            BusinessType = GetBusinessTypeName(item.BusinessType),
                            WhLocName = item.WhLocName,
                            InstantFlow = result.MaxTime > result.MinTime ? totalFlow / (decimal)(result.MaxTime - result.MinTime).TotalHours : 0,
                            TotalFlow = totalFlow,
                            StartReading = result.MinValue,
                            EndReading = result.MaxValue,
                            Number = item.Number
                        });
                    }
                }
            }
            
            // Total and TotalPages count matching database rows, including any dropped for lack of
            // readings.
            return new SqlSugarPagedList<OpcInOutStockReportOutput>()
            {
                Items = outputList,
                Page = totalResult.Page,
                PageSize = totalResult.PageSize,
                Total = totalResult.Total,
                TotalPages = totalResult.TotalPages
            };
        }
        
        /// <summary>
        /// 获取时间范围内的所有分表
        /// </summary>
        private List<string> GetSplitTables(DateTime startTime, DateTime endTime)
        {
            var tableNames = new List<string>();
            var current = startTime.Date;
            
            // Yields one opc_data_yyyyMMdd name per calendar day, ignoring time of day. A range
            // covering parts of three days gives three names, and a start after the end gives an
            // empty list.
            while (current <= endTime.Date)
            {
                tableNames.Add($"opc_data_{current:yyyyMMdd}");
                current = current.AddDays(1);
            }
            
            return tableNames;
        }
        
        /// <summary>
        /// 获取业务类型名称
        /// </summary>
        private string GetBusinessTypeName(OpcBusinessType businessType)
        {
            // Values with no Chinese label fall back to the enum member name.
            return businessType switch
            {
                OpcBusinessType.GouDiaoIn => "勾调车间入库",
                OpcBusinessType.GouDiaoOut => "勾调车间出库",
                OpcBusinessType.PackageIn => "包装车间入库",
                OpcBusinessType.PackageOut => "包装车间出库",
                _ => businessType.ToString()
            };
        }
    }
    
    /// <summary>
    /// OPC数据的最小值和最大值结果
    /// </summary>
    public class OpcDataMinMaxResult
    {
        public string Number { get; set; }
        /// <summary>
        /// The service reports MaxTime as the last time, and uses the gap between the two times for
        /// the hourly rate.
        /// </summary>
        public DateTime MinTime { get; set; }
        public decimal MinValue { get; set; }
        public DateTime MaxTime { get; set; }
        public decimal MaxValue { get; set; }
    }
}
