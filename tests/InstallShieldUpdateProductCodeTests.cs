/*
 * Runs the InstallShieldUpdateProductCode program's non-public Main in-process against .iss files
 * in a fresh temp directory. The constructor makes that directory current, so the program's
 * relative file names, including its InstallShieldUpdateProductCode.txt result file, resolve
 * there. Dispose restores the previous directory before deleting the temp one.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace CarePhone.Tests
{
    public class InstallShieldUpdateProductCodeTests : IDisposable
    {
        private readonly string m_oldDirectory = Environment.CurrentDirectory;
        private readonly string m_directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public InstallShieldUpdateProductCodeTests()
        {
            Directory.CreateDirectory(m_directory);
            Environment.CurrentDirectory = m_directory;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = m_oldDirectory;
            Directory.Delete(m_directory, true);
        }

        /// <summary>
        /// Main is found by reflection and invoked with the arguments as one string array. Its int
        /// return value is the exit code the tests compare.
        /// </summary>
        private static int RunMain(params string[] args)
        {
            MethodInfo main = Assembly.Load("InstallShieldUpdateProductCode").GetType("InstallShieldUpdateProductCode.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void NewUpperCaseGuidReplacesTheProductCode()
        {
            File.WriteAllLines("setup.iss", new[] { "[General]", "ProductCode={11111111-2222-3333-4444-555555555555}", "UpgradeCode={AAAAAAAA-2222-3333-4444-555555555555}" });

            Assert.Equal(0, RunMain("setup.iss"));

            string[] lines = File.ReadAllLines("setup.iss");
            // The new code must be an upper-case GUID in braces that differs from the old one.
            // UpgradeCode stays as it was, and the result file echoes the new GUID after ok:.
            Match match = Regex.Match(lines[1], "^ProductCode=\\{([0-9A-F-]{36})\\}$");
            Assert.True(match.Success, lines[1]);
            Assert.NotEqual("11111111-2222-3333-4444-555555555555", match.Groups[1].Value);
            Assert.Equal("UpgradeCode={AAAAAAAA-2222-3333-4444-555555555555}", lines[2]);
            Assert.Equal("ok:" + match.Groups[1].Value, File.ReadAllText("InstallShieldUpdateProductCode.txt"));
        }

        [Fact]
        public void MissingFileOrArgumentIsReported()
        {
            // A missing file and a call with no arguments both give exit code 1 and overwrite the
            // result file with their message.
            Assert.Equal(1, RunMain("missing.iss"));
            Assert.Equal("File doesn't exist:missing.iss", File.ReadAllText("InstallShieldUpdateProductCode.txt"));
            Assert.Equal(1, RunMain());
            Assert.Equal("no arguments", File.ReadAllText("InstallShieldUpdateProductCode.txt"));
        }
    }
}
