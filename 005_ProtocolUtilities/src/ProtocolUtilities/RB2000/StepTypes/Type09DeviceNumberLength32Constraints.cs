/*
 * Keeps device numbers of step type 09 within 32 digits. Parse only truncates the text through the
 * shared helper. Format truncates the same way and then rewrites the text as an integer.
 */
namespace ProtocolUtilities.RB2000.StepTypes
{
    using System.Numerics;
    using ProtocolUtilities.common;

    public static class Type09DeviceNumberLength32Constraints
    {
        private const int MaxNumberOfDigits = 32;

        public static bool IsValid(string value)
        {
            return RB2000DataHelpers.IsValueComposedOfDigits(value, MaxNumberOfDigits);
        }

        public static string Format(string value)
        {
            value = TruncateDeviceNumber(value);

            BigInteger converted;
            // When parsing fails, converted keeps its default of zero, so non-numeric text formats
            // as "0". Leading zeros are lost, so "0042" becomes "42".
            BigInteger.TryParse(value, out converted);
            return converted.ToString();
        }

        public static string Parse(string value)
        {
            return TruncateDeviceNumber(value);
        }

        private static string TruncateDeviceNumber(string value)
        {
            return Tools.StringMaxSize(value, MaxNumberOfDigits);
        }
    }
}
