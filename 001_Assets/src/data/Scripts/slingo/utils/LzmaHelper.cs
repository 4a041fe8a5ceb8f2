using System;
using System.IO;

namespace com.pellano.utils
{
    /// <summary>
    /// LzmaHelper. Encoder and Decorer for compressing files with LZMA
    /// </summary>
    public class LzmaHelper
    {
        private static Action<ulong, ulong> rz;

        /// <summary>
        /// Does the work of decoding an Lzma compressed file.
        /// </summary>
        /// <param name="srcFile">Compressed source file.</param>
        /// <param name="destFile">Destination file for decompressed output.</param>
        /// <returns></returns>
        public static bool DecodeLzma(string srcFile, string destFile)
        {
            try
            {
                SevenZip.Compression.LZMA.Decoder coder = new SevenZip.Compression.LZMA.Decoder();

                using (FileStream input = new FileStream(srcFile, FileMode.Open))
                {
                    using (FileStream output = new FileStream(destFile, FileMode.Create))
                    {
                        // Read the decoder properties
                        byte[] properties = new byte[5];
                        input.Read(properties, 0, 5);
                        coder.SetDecoderProperties(properties);

                        // Read in the decompress file size.
                        long fileLength = 0;
                        for (int i = 0; i < 8; i++)
                        {
                            int v = input.ReadByte();
                            // A stream that ends inside the length header is rejected.
                            if (v < 0)
                                throw (new Exception("Can't Read 1"));
                            // Little-endian: byte i is shifted by 8*i, so bytes 00 10 then six
                            // zeros give 4096.
                            fileLength |= ((long)(byte)v) << (8 * i);
                        }
                        // Decompress the file.
                        coder.Code(input, output, input.Length - input.Position, fileLength, delegate(ulong a, ulong b) { return; } );
                    }
                }
            }
            catch(Exception e)
            {
                // Any failure is logged remotely and reported as false, never thrown.
                var msg = "LZMA decode exception: " + e.Message;
                com.pellano.network.NetworkWrapper.Instance.LogRemote("ERROR", "net", msg, null);
                return false;
            }
            return true;
        }
    }
}
