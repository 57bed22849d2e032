/*
 * Converts a wide Excel sheet into a long four-column sheet through an HTTP GET endpoint that uses
 * fixed file paths. Test checks that the input exists. It then calls ReadAndConvertExcel, which
 * turns each row of Sheet2 into one DataRecord per volume/mass column pair. GenerateOutputExcel
 * writes those records to a fresh workbook. Progress and errors go only to the console. Exceptions
 * are caught and logged, so the request itself still completes normally.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using OfficeOpenXml;
using Opc.Ua;
using Opc.Ua.Client;
using OpcDemo.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace OpcDemo.Report
{
    /// <summary>
    /// 服务管理
    /// </summary>
    [ApiDescriptionSettings("OpcUaTest", Name = "OpcTest", Order = 100)]
    public class OpcTestService : IDynamicApiController, ITransient
    {
        /// <summary>
        /// 测试
        /// </summary>
        /// <returns></returns>
        [HttpGet("test")]
        public async Task Test()
        {
            try
            {
                string inputFile = @"D:\\ZZZZ.xlsx"; // 输入文件路径
                string outputFile = @"D:\\ZZZZBak.xlsx"; // 输出文件路径

                Console.WriteLine("开始处理Excel文件...");
                Console.WriteLine($"输入文件: {inputFile}");
                Console.WriteLine($"输出文件: {outputFile}");

                // 检查输入文件是否存在
                if (!File.Exists(inputFile))
                {
                    Console.WriteLine($"错误：输入文件不存在 - {inputFile}");
                    Console.WriteLine("请检查文件路径是否正确。");
                    return;
                }

                // 读取Excel文件并转换数据
                List<DataRecord> dataRecords = ReadAndConvertExcel(inputFile);
                // A null result means the sheet or its dimensions were rejected. An empty list
                // means every row or pair was skipped.
                if (dataRecords == null || dataRecords.Count == 0)
                {
                    Console.WriteLine("错误：未从输入文件中读取到有效数据。");
                    return;
                }

                // 生成新的Excel文件
                GenerateOutputExcel(dataRecords, outputFile);

                Console.WriteLine($"\\n处理完成！");
                Console.WriteLine($"成功生成 {dataRecords.Count} 条数据记录。");
                Console.WriteLine($"输出文件已保存至: {outputFile}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"处理过程中发生错误: {ex.Message}");
                Console.WriteLine($"错误详情: {ex.StackTrace}");
            }
            finally
            {
                Console.WriteLine("\\n按任意键退出...");
                // Only reads a key that is already waiting on the console, so the request never
                // waits for input.
                if (!Console.IsInputRedirected && Console.KeyAvailable)
                {
                    Console.ReadKey(true);
                }
            }
        }

        /// <summary>
        /// 读取原始Excel数据并转换为新格式
        /// </summary>
        private static List<DataRecord> ReadAndConvertExcel(string filePath)
        {
            List<DataRecord> dataRecords = new List<DataRecord>();

            // Only reads the input workbook. It is disposed at the end of the block and never
            // saved.
            using (ExcelPackage package = new ExcelPackage(new FileInfo(filePath)))
            {
                // 获取名为"Sheet2"的工作表
                ExcelWorksheet worksheet = package.Workbook.Worksheets["Sheet2"];

                if (worksheet == null)
                {
                    Console.WriteLine("错误：未找到名为 'Sheet2' 的工作表。");
                    // Returns null rather than an empty list, so the caller can treat both the
                    // same way.
                    return null;
                }

                Console.WriteLine($"正在读取工作表: {worksheet.Name}");

                // 获取数据行和列的数量
                int rowCount = worksheet.Dimension?.Rows ?? 0;
                // A sheet with no used cells has a null Dimension, which gives 0 rows and 0
                // columns and is rejected just below.
                int colCount = worksheet.Dimension?.Columns ?? 0;

                Console.WriteLine($"检测到数据：{rowCount} 行，{colCount} 列");

                if (rowCount < 2 || colCount < 3)  // 至少需要2行数据和3列（温度+浓度1+数据）
                {
                    Console.WriteLine("错误：数据格式不正确，无法提取有效数据。");
                    return null;
                }

                // 从第2行开始读取数据（第1行是表头）
                for (int row = 2; row <= rowCount; row++)
                {
                    // 读取温度值（第1列）
                    object tempObj = worksheet.Cells[row, 1].Value;
                    if (tempObj == null)
                    {
                        // The row number in the message is row - 1, so it counts data rows without
                        // the header. Sheet row 2 is reported as row 1.
                        Console.WriteLine($"警告：第{row - 1}行温度值为空，跳过该行。");
                        continue;
                    }

                    // One temperature is parsed per row and shared by every record that row
                    // produces. An unparseable value drops the whole row.
                    if (!double.TryParse(tempObj.ToString(), out double temperature))
                    {
                        Console.WriteLine($"警告：第{row - 1}行温度值 '{tempObj}' 不是有效的数字，跳过该行。");
                        continue;
                    }

                    // 读取每个浓度的体积分数和质量分数（从第2列开始）
                    for (int col = 2; col <= colCount; col += 2)
                    {
                        // 计算当前浓度值 (100, 99, 98, ..., 编号0-100)
                        int concentration = 100 - (col - 2) / 2;

                        // 读取当前浓度的体积分数（奇数列）
                        object volObj = worksheet.Cells[row, col].Value;
                        // A missing volume value logs a warning and no record is added.
                        if (volObj == null)
                        {
                            Console.WriteLine($"警告：第{row - 1}行，浓度{concentration}的体积分数为空，跳过该数据。");
                            continue;
                        }

                        // 检查是否有对应的质量分数（偶数列）
                        if (col + 1 > colCount)
                        {
                            // With an even column count, the last pair has only a volume column.
                            // For example, with colCount 6, col 6 gives concentration 98, and col
                            // 7 is missing, so that pair is skipped.
                            Console.WriteLine($"警告：第{row - 1}行，浓度{concentration}的质量分数列不存在，跳过该数据。");
                            continue;
                        }

                        // 读取当前浓度的质量分数（偶数列）
                        object massObj = worksheet.Cells[row, col + 1].Value;
                        // As with volume, a null mass value logs a warning and no record is added.
                        if (massObj == null)
                        {
                            Console.WriteLine($"警告：第{row - 1}行，浓度{concentration}的质量分数为空，跳过该数据。");
                            continue;
                        }

                        // 解析分数值
                        double volumeFraction = 0;
                        // Both fractions start at 0. Because double.TryParse also sets 0 when
                        // parsing fails, an unparseable fraction is stored as 0 and the record is
                        // still added.
                        double massFraction = 0;

                        if (!string.IsNullOrEmpty(volObj?.ToString()))
                        {
                            double.TryParse(volObj.ToString(), out volumeFraction);
                        }

                        if (!string.IsNullOrEmpty(massObj?.ToString()))
                        {
                            double.TryParse(massObj.ToString(), out massFraction);
                        }

                        // 添加数据记录
                        dataRecords.Add(new DataRecord
                        {
                            Temperature = temperature,
                            Concentration = concentration,
                            VolumeFraction = volumeFraction,
                            MassFraction = massFraction
                        });
                    }
                }
            }

            return dataRecords;
        }

        /// <summary>
        /// 生成新的Excel文件
        /// </summary>
        private static void GenerateOutputExcel(List<DataRecord> dataRecords, string filePath)
        {
            // 如果文件已存在，先删除它
            if (File.Exists(filePath))
            {
                // The output file is replaced rather than appended to.
                File.Delete(filePath);
                Console.WriteLine("已删除已存在的输出文件，将创建新文件。");
            }

            using (ExcelPackage package = new ExcelPackage())
            {
                // Writes one header row and then one row per record, in list order.
                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("ConvertedData");

                // 设置表头
                worksheet.Cells[1, 1].Value = "温度";
                worksheet.Cells[1, 2].Value = "浓度";
                worksheet.Cells[1, 3].Value = "体积分数";
                worksheet.Cells[1, 4].Value = "质量分数";

                // 格式化表头
                using (ExcelRange row = worksheet.Cells[1, 1, 1, 4])
                {
                    row.Style.Font.Bold = true;
                    row.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    row.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    row.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                }

                // 写入数据
                for (int i = 0; i < dataRecords.Count; i++)
                {
                    // Record i goes to sheet row i + 2 because row 1 holds the header.
                    int row = i + 2;
                    DataRecord record = dataRecords[i];

                    worksheet.Cells[row, 1].Value = record.Temperature;
                    worksheet.Cells[row, 2].Value = record.Concentration;
                    worksheet.Cells[row, 3].Value = record.VolumeFraction;
                    worksheet.Cells[row, 4].Value = record.MassFraction;

                    // 设置数字格式
                    worksheet.Cells[row, 1].Style.Numberformat.Format = "0.0"; // 温度保留1位小数
                    worksheet.Cells[row, 2].Style.Numberformat.Format = "0"; // 浓度为整数
                    worksheet.Cells[row, 3].Style.Numberformat.Format = "0.0"; // 体积分数保留1位小数
                    worksheet.Cells[row, 4].Style.Numberformat.Format = "0.000000"; // 质量分数保留6位小数
                }

                // 自动调整列宽
                worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns();

                // 保存文件
                package.SaveAs(new FileInfo(filePath));
            }
        }
    }

    /// <summary>
    /// 数据记录类
    /// </summary>
    public class DataRecord
    {
        /// <summary>
        /// Each instance holds one (temperature, concentration) cell pair from the input sheet.
        /// </summary>
        public double Temperature { get; set; }      // 温度
        /// <summary>
        /// Derived from the column pair, not read from the sheet: 100 for columns 2–3, dropping by
        /// one for each following pair.
        /// </summary>
        public int Concentration { get; set; }       // 浓度编号
        public double VolumeFraction { get; set; }   // 体积分数
        public double MassFraction { get; set; }     // 质量分数
    }
}
