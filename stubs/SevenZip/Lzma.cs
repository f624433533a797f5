// Stand-in for the 7-Zip SDK's LZMA coder (SevenZip.Compression.LZMA.Encoder/Decoder), handing on to SharpCompress.
// The stream is the SDK's: WriteCoderProperties writes the 5 property bytes, the caller writes the 8-byte size,
// Code writes the raw LZMA data (no end marker), so files packed by the game unpack here and the other way round.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        readonly LzmaEncoderProperties properties = new LzmaEncoderProperties(false);

        public void WriteCoderProperties(Stream outStream)
        {
            using (var probe = new LzmaStream(properties, false, new MemoryStream()))
                outStream.Write(probe.Properties, 0, probe.Properties.Length);
        }

        /// <summary>Encodes inSize bytes of inStream (all of it when inSize is negative) into outStream.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            var counter = new CountingStream(outStream);
            long read = 0;
            using (var lzma = new LzmaStream(properties, false, counter))
            {
                byte[] buffer = new byte[1 << 16];
                while (inSize < 0 || read < inSize)
                {
                    int n = inStream.Read(buffer, 0, inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - read));
                    if (n <= 0) break;
                    lzma.Write(buffer, 0, n);
                    read += n;
                }
            }
            if (progress != null) progress.SetProgress(read, counter.written);
        }

        /// <summary>Passes writes on to the caller's stream, counting them, and leaves that stream open.</summary>
        class CountingStream : Stream
        {
            readonly Stream inner;
            internal long written;
            public CountingStream(Stream inner) { this.inner = inner; }
            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { return written; } }
            public override long Position { get { return written; } set { throw new NotSupportedException(); } }
            public override void Flush() { inner.Flush(); }
            public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); written += count; }
        }
    }

    public class Decoder
    {
        readonly SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

        public void SetDecoderProperties(byte[] properties) { decoder.SetDecoderProperties(properties); }

        /// <summary>Decodes outSize bytes from inStream into outStream.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (outSize != 0) decoder.Code(inStream, outStream, inSize, outSize, null); // SharpCompress reads a symbol even for 0 bytes
            if (progress != null) progress.SetProgress(inSize, outSize);
        }
    }
}
