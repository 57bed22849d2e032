// Stand-in for Aliyun.OSS (the Aliyun OSS SDK): the content MD5 helper the program calls.
using System.Security.Cryptography;

namespace Aliyun.OSS.Util
{
    public static class OssUtils
    {
        /// <summary>Base64 MD5 of the next partSize bytes of the stream; a seekable stream is set back where it was.</summary>
        public static string ComputeContentMd5(Stream input, long partSize)
        {
            var start = input.CanSeek ? input.Position : 0;
            using var md5 = MD5.Create();
            var buffer = new byte[81920];
            long left = partSize;
            int read;
            while (left > 0 && (read = input.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
            {
                md5.TransformBlock(buffer, 0, read, null, 0);
                left -= read;
            }
            md5.TransformFinalBlock([], 0, 0);
            if (input.CanSeek) input.Position = start;
            return Convert.ToBase64String(md5.Hash!);
        }
    }
}
