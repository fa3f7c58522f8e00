/*
 * Swaps the braced GUID on the first .iss line naming ProductCode for a new uppercase GUID,
 * rewrites the file, and logs the result to InstallShieldUpdateProductCode.txt in the working
 * directory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace InstallShieldUpdateProductCode
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                File.WriteAllText("InstallShieldUpdateProductCode.txt", "no arguments");
                return 1;

            }
            String pathIssFile = args[0];
            if (!File.Exists(pathIssFile))
            {
                File.WriteAllText("InstallShieldUpdateProductCode.txt", "File doesn't exist:" + pathIssFile);
                return 1;

            }
            List<String> allLines = new List<string>(File.ReadAllLines(pathIssFile));
            // Only the first line containing both "ProductCode" and "{" is considered.
            int productCodeIndex = allLines.FindIndex(x => x.Contains("ProductCode") && x.Contains("{"));
            if (productCodeIndex >= 0)
            {
                String lineForProductCode = allLines[productCodeIndex];
                Match matchProductCode = Regex.Match(lineForProductCode, @"{(.*?)}");
                if (matchProductCode.Success)
                {
                    String newGuid = Guid.NewGuid().ToString().ToUpper();
                    // Every braced span on that line is replaced; the lazy .*? makes "{A} x {B}"
                    // two matches rather than one spanning both.
                    lineForProductCode = Regex.Replace(lineForProductCode, @"{(.*?)}", @"{" + newGuid + @"}");
                    allLines[productCodeIndex] = lineForProductCode;
                    File.Delete(pathIssFile);
                    File.WriteAllLines(pathIssFile, allLines.ToArray());
                    File.WriteAllText("InstallShieldUpdateProductCode.txt", "ok:" + newGuid);
                }
            }
            // Also returns 0 when no line or braced span matches, leaving the .iss file unchanged
            // and writing no status text.
            return 0;
        }
    }
}
