using System;
using System.Text;

namespace Core
{
    /// <summary>
    /// Looks inside PNG data for the nine-patch chunk ("npTc") that a compiled nine-patch image
    /// carries, i.e. whether the image is meant to stretch as a nine-patch background.
    /// </summary>
    public class NinePatchEditor
    {
        static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        readonly byte[] data;

        public NinePatchEditor(byte[] data)
        {
            this.data = data ?? new byte[0];
            IsNinePatch = CheckSignature() && FindChunk("npTc") != null;
        }

        /// <summary>True when the data is a PNG with a nine-patch chunk.</summary>
        public bool IsNinePatch { get; private set; }

        bool CheckSignature()
        {
            if (data.Length < PngSignature.Length) return false;
            for (int i = 0; i < PngSignature.Length; i++)
            {
                if (data[i] != PngSignature[i]) return false;
            }
            return true;
        }

        byte[] FindChunk(string type)
        {
            int pos = PngSignature.Length;
            // Each chunk: 4-byte big-endian length, 4-byte type, data, 4-byte CRC.
            while (pos + 8 <= data.Length)
            {
                long length = ((long)data[pos] << 24) | ((long)data[pos + 1] << 16) | ((long)data[pos + 2] << 8) | data[pos + 3];
                string chunkType = Encoding.ASCII.GetString(data, pos + 4, 4);
                long start = pos + 8;
                if (length < 0 || start + length > data.Length) return null;

                if (chunkType == type)
                {
                    var chunk = new byte[length];
                    Array.Copy(data, start, chunk, 0, length);
                    return chunk;
                }
                if (chunkType == "IEND") return null;
                pos = (int)(start + length + 4);
            }
            return null;
        }
    }
}
