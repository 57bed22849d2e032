namespace Lanvirex.Application;

/// <summary>
/// Pairs a source field name with a target field name as two plain strings.
/// </summary>
public class SchemaLookupMapping
{
    public string SourceFieldName { get; set; }
    public string TargetFieldName { get; set; }
}
