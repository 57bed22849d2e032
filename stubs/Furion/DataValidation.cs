// Stand-in for Furion's data validation: [DataValidation(ValidationTypes...)] checks a value's text against the type's pattern.
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace Furion.DataValidation;

/// <summary>
/// Only Numeric exists in this stub, while Furion's ValidationTypes has many more, such as email
/// and phone number formats.
/// </summary>
public enum ValidationTypes
{
    /// <summary>A number, optionally signed and with decimals.</summary>
    Numeric,
}

public enum ValidationPattern
{
    /// <summary>Every type must match.</summary>
    AllOfThem,
    /// <summary>One type must match.</summary>
    AtLeastOne,
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
public sealed class DataValidationAttribute : ValidationAttribute
{
    private static readonly Dictionary<Furion.DataValidation.ValidationTypes, Regex> Patterns = new()
    {
        [Furion.DataValidation.ValidationTypes.Numeric] = new Regex(@"^[-+]?\d+(\.\d+)?$"),
    };

    public DataValidationAttribute(params object[] validationTypes) : this(ValidationPattern.AllOfThem, validationTypes) { }

    public DataValidationAttribute(ValidationPattern validationPattern, params object[] validationTypes)
    {
        ValidationPattern = validationPattern;
        ValidationTypes = validationTypes;
    }

    public ValidationPattern ValidationPattern { get; set; }
    public object[] ValidationTypes { get; set; }
    /// <summary>
    /// Neither flag is read in this stub, so null and empty strings always pass, while in Furion
    /// these flags decide whether they pass.
    /// </summary>
    public bool AllowNullValue { get; set; }
    public bool AllowEmptyStrings { get; set; }

    public override bool IsValid(object value)
    {
        // An absent value is [Required]'s concern.
        if (value == null || value is string { Length: 0 }) return true;
        var text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        var checks = ValidationTypes.OfType<Furion.DataValidation.ValidationTypes>().Select(t => Patterns[t].IsMatch(text));
        return ValidationPattern == ValidationPattern.AtLeastOne ? checks.Any(c => c) : checks.All(c => c);
    }

    public override string FormatErrorMessage(string name) => ErrorMessage ?? $"The field {name} is not in the expected format.";
}
