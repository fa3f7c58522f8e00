using System;
using System.Collections.Generic;

namespace HTS62_Programming_Tool
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Cuts data into pieces of sliceSize bytes; the last piece is shorter, or padded with zeros to sliceSize.
        /// </summary>
        public static IEnumerable<byte[]> Slices(this byte[] data, int sliceSize, bool padLastSlice)
        {
            for (int start = 0; start < data.Length; start += sliceSize)
            {
                int length = Math.Min(sliceSize, data.Length - start);
                byte[] slice = new byte[padLastSlice ? sliceSize : length];
                Array.Copy(data, start, slice, 0, length);
                yield return slice;
            }
        }
    }
}
