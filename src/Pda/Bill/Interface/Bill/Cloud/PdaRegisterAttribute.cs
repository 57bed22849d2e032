/*
 * Class attribute recording a built-in bill model's key, module and code, all read-only.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 框架自带单据模型的登记信息
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PdaRegisterAttribute(string key, PdaModule module, string code) : Attribute
{
    public string Key { get; } = key;
    public PdaModule Module { get; } = module;
    public string Code { get; } = code;
}
