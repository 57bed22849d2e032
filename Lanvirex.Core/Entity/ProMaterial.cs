/*
 * Plain id, name and number with no SqlSugar mapping attributes.
 */
namespace Lanvirex.Core.Entity;

public class ProMaterial
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Number { get; set; }
}
