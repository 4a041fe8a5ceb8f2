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
                            if (v < 0)
                                throw (new Exception("Can't Read 1"));
                            fileLength |= ((long)(byte)v) << (8 * i);
                        }
                        // Decompress the file.
                        coder.Code(input, output, input.Length - input.Position, fileLength, delegate(ulong a, ulong b) { return; } );
                    }
                }
            }
            catch(Exception e)
            {
                var msg = "LZMA decode exception: " + e.Message;
                com.pellano.network.NetworkWrapper.Instance.LogRemote("ERROR", "net", msg, null);
                return false;
            }
            return true;
        }
    }
}

public class StringUtils
{
    /// <summary>Hex text ("0a1f...") to its bytes.</summary>
    public static byte[] StringToByteArray(string hex)
    {
        byte[] bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
        return bytes;
    }

    /// <summary>Replaces the placeholders {0}, {1}, ... of a localized text with the arguments.</summary>
    public static string Substitute(string text, params string[] args)
    {
        for (int i = 0; i < args.Length; i++)
            text = text.Replace("{" + i + "}", args[i]);
        return text;
    }

    /// <summary>The number of a map node id: "L12" is 12, "G3" is 3.</summary>
    public static int NodeIdToInt(string nodeId)
    {
        return int.Parse(nodeId.Substring(1));
    }
}
