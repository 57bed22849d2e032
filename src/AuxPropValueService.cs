namespace Lanvirex.Application;

public static class AuxPropValueService
{
    public static void FillAndSaveValue(object entries, string arg2, string arg3, string arg4, bool arg5) => throw new NotImplementedException();
}
