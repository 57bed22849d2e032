// Stand-in for Furion's file helpers: FS gives the extension-to-content-type map of ASP.NET Core's static files.
using Microsoft.AspNetCore.StaticFiles;

namespace Furion.VirtualFileServer;

public static class FS
{
    public static FileExtensionContentTypeProvider GetFileExtensionContentTypeProvider() => new();
}
