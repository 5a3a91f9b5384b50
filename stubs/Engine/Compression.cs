// Stand-in for the Unity.IO.Compression package (DeflateStream for Unity), which is not served:
// hands on to .NET's own System.IO.Compression.DeflateStream, raw deflate.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode { Decompress, Compress }

    public class DeflateStream : System.IO.Compression.DeflateStream
    {
        public DeflateStream(Stream stream, CompressionMode mode, bool leaveOpen)
            : base(stream, (System.IO.Compression.CompressionMode)mode, leaveOpen) { }
    }
}
