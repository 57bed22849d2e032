/*
 * Three small field-setting types for local bill summaries: a summary field with a null flag, a
 * detail display field, and a summary field paired with a scan field.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaLocalBillSummaryBillField
{
    [Required(ErrorMessage = "请设置汇总字段名称")]
    public string FieldName { get; set; }

    public bool IsSummaryNull { get; set; }
}

public class PdaLocalBillSummaryDetailShowField
{
    public string FieldName { get; set; }
}

public class PdaLocalBillSummaryOperationField
{
    [Required(ErrorMessage = "汇总字段不能为空")]
    public string FieldName { get; set; }
    [Required(ErrorMessage = "条码字段不能为空")]
    public string ScanFieldName { get; set; }
    public bool IsEmptyNoMatch { get; set; } = false;
}
