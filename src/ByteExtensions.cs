/*
 * Extension methods that GZip-compress a byte array, whole or a leading slice, at the fastest
 * level, and decompress GZip data back to bytes, logging the packed and unpacked sizes through
 * Unity's Debug.Log.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;
public static class ByteExtensions
{
    public static byte[] Compress(this byte[] bytes)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionLevel.Fastest))
            {
                gzipStream.Write(bytes, 0, bytes.Length);
            }
            // The GZip stream is disposed before ToArray, which flushes its final block and footer
            // into the memory stream; reading any earlier would give truncated output.
            return ms.ToArray();
        }
    }

	public static byte[] Compress(this byte[] bytes,int length )
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionLevel.Fastest))
			{
				// Only bytes 0 to length - 1 are compressed, and a length past the end of the
				// array makes Write throw.
				gzipStream.Write(bytes, 0, length);
			}
			return ms.ToArray();
		}
	}
    public static byte[] Decompress(this byte[] bytes)
    {
        using (var source = new MemoryStream(bytes))
        using (var destination = new MemoryStream())
        {
            using (var stream = new GZipStream(source, CompressionMode.Decompress))
                stream.CopyTo(destination);
            var result = destination.ToArray();
            Debug.Log(string.Format("Unpack Bytes:{0} to {1}", bytes.Length, result.Length));
            return result;
        }
    }
}
