/*
 * Property validation attribute that fails when another property of the same object, read by name
 * and turned into text, equals DesiredValue while this property's value is null, empty or
 * whitespace.
 */
using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Extension;

namespace Lanvirex.Core.Options;

/// <summary>The value is required when the property PropertyName holds DesiredValue.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class RequiredIfAttribute : ValidationAttribute
{
    public RequiredIfAttribute(string propertyName, string desiredValue)
    {
        PropertyName = propertyName;
        DesiredValue = desiredValue;
    }

    public string PropertyName { get; set; }
    public string DesiredValue { get; set; }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // A null other property gives null, so a null DesiredValue matches it.
        var other = validationContext.ObjectInstance.GetPropertyValue(PropertyName)?.ToString();
        // The comparison is exact and case-sensitive. For example, with DesiredValue "1", a value
        // of " " fails when the other property reads "1", and passes when it reads "2".
        if (other == DesiredValue && string.IsNullOrWhiteSpace(value?.ToString()))
            return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), [validationContext.MemberName]);
        return ValidationResult.Success;
    }
}
