namespace Lanvirex.Application;

public class StkTransferService
{
}
