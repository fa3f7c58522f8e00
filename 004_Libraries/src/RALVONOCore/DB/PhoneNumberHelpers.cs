/*
 * Rewrites phone number prefixes so that numbers reach the database in one form.
 * GetUnifiedCliForDb chains two steps: when CTIConfiguration reports an IP SMS modem, a number
 * starting with the configured SMS country code becomes a national number with a single leading
 * zero, and then a leading '+' becomes '00'. Each helper changes at most one prefix and returns
 * its input unchanged when that prefix is absent. A null input throws NullReferenceException at
 * StartsWith.
 */
using System;
using CTIServerConfig;

namespace RALVONOCore.DB
{
    public static class PhoneNumberHelpers
    {
        public const string CliDoubleZero = "00";
        public const string CliSingleZero = "0";
        public const string CliInternationalPlus = "+";

        public static string GetUnifiedCliForDb(string CLI)
        {
            // The country-code step runs first because on no match it returns the original text,
            // which may still start with '+'. The outer call then turns that '+' into '00'.
            return RemoveCliStartingWithConfiguredCountryCodeInCtiServerSmsModemSetupWhenSmsModemUsed(CLI).ReplaceCliStartingPlusWith(CliDoubleZero);
        }

        public static string RemoveCliStartingWithConfiguredCountryCodeInCtiServerSmsModemSetupWhenSmsModemUsed(this string cli)
        {
            if (CTIConfiguration.Instance.SMSIsIPModem == true)
                return cli.RemoveCliStartingWithConfiguredCountryCodeInCtiServerSmsModemSetup();
            else
                return cli;
        }

        public static string RemoveCliStartingWithConfiguredCountryCodeInCtiServerSmsModemSetup(this string cli)
        {
            // Both the configured code and the number are brought to the '00' form so that '+41'
            // and '0041' compare equal. Example: code '+41' and cli '+4179123' give '0041' and
            // '004179123', so the result is '0' + '79123' = '079123'.
            string smsCountryConfigured = CTIConfiguration.Instance.SMSCountryCode.ReplaceCliStartingPlusWith(CliDoubleZero);

            string smsCli = cli.ReplaceCliStartingPlusWith(CliDoubleZero);

            if (smsCli.StartsWith(smsCountryConfigured))
                return CliSingleZero + smsCli.Substring(smsCountryConfigured.Length);
            else
                return cli;
        }

        public static string ReplaceCliStartingWithPlusByDoubleZeros(this string cli)
        {
            if (cli.StartsWith(CliInternationalPlus))
            {
                return CliDoubleZero + cli.Substring(CliInternationalPlus.Length);
            }
            else
            {
                return cli;
            }
        }

        static string ReplaceCliStartingPlusWith(this string cli, string replacedValue)
        {
            if (cli.StartsWith(CliInternationalPlus))
            {
                return replacedValue + cli.Substring(CliInternationalPlus.Length);
            }
            else
            {
                return cli;
            }
        }

        static string ReplaceCliStartingWithDoubleZerosWithPlus(this string cli)
        {
            if (cli.StartsWith(CliDoubleZero))
            {
                return CliInternationalPlus + cli.Substring(CliDoubleZero.Length);
            }
            else
            {
                return cli;
            }
        }

        static string RemoveCliStartingWithDoubleZeros(this string cli)
        {
            if (cli.StartsWith(CliDoubleZero))
            {
                return cli.Substring(CliDoubleZero.Length);
            }
            else
            {
                return cli;
            }
        }

        static string RemoveCliStartingWithSingleZero(this string cli)
        {
            // A double zero is left alone, so '0791' becomes '791' while '0041791' stays as it is.
            if (!cli.StartsWith(CliDoubleZero) && cli.StartsWith(CliSingleZero))
            {
                return cli.Substring(CliSingleZero.Length);
            }
            else
            {
                return cli;
            }
        }
    }
}
