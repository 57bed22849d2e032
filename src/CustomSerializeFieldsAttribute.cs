namespace Lanvirex.Application;

/// <summary>
/// Marks a DTO property whose entities are serialized with their own (navigation) fields rather
/// than only the stored columns.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class CustomSerializeFieldsAttribute(bool isCustom) : Attribute
{
    public bool IsCustom { get; } = isCustom;
}
