// Stand-in for Furion's encryption helpers: MD5 hashing via System.Security.Cryptography.
using System.Security.Cryptography;
using System.Text;

namespace Furion.DataEncryption;

public static class MD5Encryption
{
    /// <summary>The MD5 hash of the UTF-8 text as hex (lowercase unless uppercase; the middle 16 characters when is16).</summary>
    public static string Encrypt(string text, bool uppercase = false, bool is16 = false)
    {
        var hex = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text ?? "")));
        if (is16) hex = hex.Substring(8, 16);
        return uppercase ? hex : hex.ToLowerInvariant();
    }
}
