/*
 * Holds the Host and Port settings for email.
 */
namespace Lanvirex.Application;

public class EmailOptions
{
    public string Host { get; set; }
    public int Port { get; set; }
}
