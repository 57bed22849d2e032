namespace Lanvirex.Core.Enum.Proj;

public enum BoxCodeType
{
    OuterBox,
    InnerBox,
    外箱,
    OutBox,
    内箱,
}
