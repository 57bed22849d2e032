namespace Lanvirex.Core.Entity.Prd;

public class PrdPartsVerificationRuleEntry
{
}
