/*
 * Internal data holders for unit conversion: UnitConvertInfo describes converting a material
 * between a current and a destination unit through a numerator and a denominator, with a precision
 * and a RoundType for each unit, and UnitConvertRateInfo holds a single rate with its precision
 * and rounding.
 */
using System.Reflection;
using System.Text;

namespace Lanvirex.Application.Adapter.K3Cloud;

internal class UnitConvertInfo
{
    public long MaterialId { get; set; }

    public long CurrentUnitId { get; set; }

    public long DestUnitId { get; set; }

    public decimal ConvertNumerator { get; set; }

    public decimal ConvertDenominator { get; set; }

    public string ConvertType { get; set; }

    public int DestUnitPrecision { get; set; }

    public RoundType DestUnitRoundType { get; set; }

    public int CurrentUnitPrecision { get; set; }

    public RoundType CurrentUnitRoundType { get; set; }

    /// <summary>
    /// Lists each public property as 'Name:value' on its own line, found through reflection.
    /// </summary>
    public override string ToString()
    {
        PropertyInfo[] properties = typeof(UnitConvertInfo).GetProperties();
        StringBuilder sb = new StringBuilder();
        foreach (PropertyInfo property in properties)
        {
            sb.AppendLine($"{property.Name}:{property.GetValue(this)}");
        }

        return sb.ToString();
    }
}

internal class UnitConvertRateInfo
{
    public decimal ConvertRate { get; set; }

    public int Precision { get; set; }

    public RoundType RoundType { get; set; }
}
