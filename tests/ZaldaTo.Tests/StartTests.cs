/*
 * Runs the built setup as a separate Mono process in a new product folder, with its registry, home
 * folder and path mapping set through the environment. It then checks that the process exits with
 * 0, that the log holds the product, version, OS and launch path, and that the three InstallDir
 * defaults are on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ZaldaTo.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheSetupRunsToTheEndAndWritesTheRegistryDefaults()
        {
            // TRUE in capitals checks that OpenAppAtEnd ignores case, and the empty ExeName makes
            // the launch path Nav\Nav.exe.
            string folder = TestEnvironment.Product(
                "<ProductName>Nav</ProductName><VersionNumber>2.5</VersionNumber>" +
                "<OSRequired>XP</OSRequired><ServicePackRequired>0</ServicePackRequired>" +
                "<WindowsMediaPlayerRequired>false</WindowsMediaPlayerRequired>" +
                "<OpenAppAtEnd>TRUE</OpenAppAtEnd><ExeName></ExeName>");
            string registry = Path.Combine(folder, "registry");
            // The assembly that holds Utilities is the setup executable, so Mono runs its Main.
            var start = new ProcessStartInfo("mono", "\"" + typeof(Utilities).Assembly.Location + "\"")
            {
                WorkingDirectory = folder,
                UseShellExecute = false
            };
            // MONO_IOMAP=all lets Mono resolve the setup's backslash paths. Setting HOME and
            // removing XDG_CONFIG_HOME puts the log under folder/.config.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            start.EnvironmentVariables["HOME"] = folder;
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");

            using (Process setup = Process.Start(start))
            {
                Assert.True(setup.WaitForExit(60000));
                Assert.Equal(0, setup.ExitCode);
            }

            string log = File.ReadAllText(Path.Combine(folder, ".config", "Dorleren", "WebUpdate", "SetupLog.txt"));
            Assert.Contains("| Product Title: Dorleren Nav", log);
            Assert.Contains("| Version Number: 2.5", log);
            Assert.Contains("| OS: " + Utilities.GetOsVersion(), log);
            Assert.Contains("| Path to launch: " + SetupConstants.ProgramFilesPath + @"Nav\Nav.exe", log);
            string dorleren = SetupConstants.DorlerenRegKey;
            // The child process wrote its own registry folder, so values are read from Mono's
            // files on disk.
            Assert.Equal(SetupConstants.ProgramFilesPath, TestEnvironment.RegistryValue(registry, dorleren + @"MapSource\Products", "InstallDir"));
            Assert.Equal(SetupConstants.ProgramFilesPath + @"BaseCamp\", TestEnvironment.RegistryValue(registry, dorleren + "BaseCamp", "InstallDir"));
            Assert.Equal(SetupConstants.ProgramFilesPath + @"Nav\", TestEnvironment.RegistryValue(registry, dorleren + "Nav", "InstallDir"));
        }
    }
}
