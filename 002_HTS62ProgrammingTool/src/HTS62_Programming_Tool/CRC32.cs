/*
 * Validates a file whose last four bytes hold a CRC over the bytes before them. IsCrcValid splits
 * the file, and GetCrc32 reads the data as 32-bit words in machine byte order from an all-ones
 * start. ComputeCrc32 folds in each word MSB-first with polynomial 0x04C11DB7, with no bit
 * reflection and no final XOR.
 */
using System;
using System.IO;
using System.Linq;

namespace HTS62_Programming_Tool
{
    public static class CRC32
    {
        #region variable
        private const uint CRC_INITIALVALUE = 4294967295;
        #endregion

        #region methods
        public static bool IsCrcValid(string filePath)
        {
            try
            {
                var fileBytes = File.ReadAllBytes(filePath);
                // The stored CRC is read with the same BitConverter byte order as the computed
                // words, so both sides compare consistently.
                var fileCrc =
                    BitConverter.ToUInt32(fileBytes.Skip(fileBytes.Length - 4).ToArray(), 0);

                var fileWithoutCrcBytes = new byte[fileBytes.Length - 4];
                Array.Copy(fileBytes, 0, fileWithoutCrcBytes, 0, fileWithoutCrcBytes.Length);

                var calculatedCrc = GetCrc32(fileWithoutCrcBytes);

                return fileCrc == calculatedCrc;
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex);
            }

            // Any exception is logged and gives false, for example a missing file or a file
            // shorter than four bytes.
            return false;
        }

        public static uint GetCrc32(byte[] bytes)
        {
            var result = CRC_INITIALVALUE;

            // The length must be a multiple of four. A trailing partial word throws
            // IndexOutOfRangeException, while an empty array returns 0xFFFFFFFF unchanged.
            for (var i = 0; i < bytes.Length; i += 4)
            {
                var data = BitConverter.ToUInt32(new byte[] { bytes[i], bytes[i + 1], bytes[i + 2], bytes[i + 3] }, 0);
                result = ComputeCrc32(result, data);
            }

            return result;
        }

        private static uint ComputeCrc32(uint crc, uint data)
        {
            crc ^= data;

            // Each of the 32 steps shifts out one bit, and the polynomial is applied when the top
            // bit was set.
            for (int i = 0; i < 32; i++)
            {
                if ((crc & 0x80000000) != 0)
                    crc = (crc << 1) ^ 0x04C11DB7;
                else
                    crc = crc << 1;
            }

            return crc;
        }
        #endregion
    }
}
