// Stand-in for the LZMA SDK's decoder (SevenZip.Compression.LZMA.Decoder) as the game's LzmaHelper calls it,
// handing on to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Decoder
	{
		byte[] properties;

		public void SetDecoderProperties(byte[] properties) { this.properties = properties; }

		/// <summary>Decodes inSize bytes of inStream (LZMA data, no header) into outSize bytes of outStream (-1: up to the end marker).</summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, Action<ulong, ulong> progress)
		{
			var lzma = new LzmaStream(properties, inStream, inSize, outSize);
			byte[] buffer = new byte[1 << 16];
			ulong written = 0;
			int n;
			while ((n = lzma.Read(buffer, 0, buffer.Length)) > 0)
			{
				outStream.Write(buffer, 0, n);
				written += (ulong)n;
			}
			if (progress != null) progress((ulong)inSize, written);
		}
	}
}
