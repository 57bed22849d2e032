/*
 * Three print routes as enum values: Ble 0, Server 1, PrintService 2.
 */
namespace Lanvirex.Application.Pda.Enum;

public enum PdaPrintType
{
    Ble,
    Server,
    PrintService,
}
