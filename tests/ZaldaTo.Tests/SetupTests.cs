/*
 * Runs setup steps on the test process's files, registry and log. It checks when the previous VIRB
 * Edit folder is removed, which programs are launched from the InstallDir in the registry, and the
 * time prefix on log lines. Launches are detected through small shell scripts that append their
 * own path to a marker file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace ZaldaTo.Tests
{
    public class SetupTests
    {
        /// <summary>
        /// The folder is removed when it is named exactly after the product; a Beta product keeps a
        /// plain VIRB Edit folder, and so does an unrelated product.
        /// </summary>
        [Theory]
        [InlineData("VIRB Edit", "VIRB Edit", true)]
        [InlineData("VIRB Edit Beta", "VIRB Edit Beta", true)]
        [InlineData("VIRB Edit Beta", "VIRB Edit", false)]
        [InlineData("Nav", "VIRB Edit", false)]
        public void ThePreviousVirbEditFolderIsRemoved(string product, string folder, bool removed)
        {
            TestEnvironment.Product("<ProductName>" + product + "</ProductName>");
            string previous = SetupConstants.ProgramFilesPath + folder + "\\";
            Directory.CreateDirectory(previous + "bin");
            File.WriteAllText(previous + "bin\\app.dll", String.Empty);
            // The read-only file checks that removal also gets past such files.
            File.SetAttributes(previous + "bin\\app.dll", FileAttributes.ReadOnly);

            Utilities.RemovePreviousVirbEditDirectory();

            Assert.Equal(removed, !Directory.Exists(previous));
        }

        /// <summary>
        /// An empty ExeName launches the product's own .exe and a set one launches that name. An
        /// InstallDir ending in MapSource launches from its parent folder. ANT Nav also starts ANT
        /// Agent.exe, and the GDL 84 &amp; 88 tool also starts GDL 88 Install Tool\Tool.exe.
        /// </summary>
        [Theory]
        [InlineData("Nav", "", "Nav/", new[] { "Nav/Nav.exe" })]
        [InlineData("Nav", "Tool", @"Nav\MapSource/", new[] { "Nav/Tool.exe" })]
        [InlineData("ANT Nav", "", "ANT Nav/", new[] { "ANT Nav/ANT Nav.exe", "ANT Nav/ANT Agent.exe" })]
        [InlineData("GDL 84 & 88 Install Tool", "Tool", "GDL 84 & 88 Install Tool/", new[] { "GDL 84 & 88 Install Tool/Tool.exe", "GDL 88 Install Tool/Tool.exe" })]
        public void TheInstalledProductIsLaunched(string product, string exeName, string installDir, string[] launched)
        {
            // Escape keeps the ampersand in the GDL name valid XML.
            string folder = TestEnvironment.Product("<ProductName>" + SecurityElement.Escape(product) + "</ProductName><ExeName>" + exeName + "</ExeName>");
            string marker = Path.Combine(folder, "launched");
            foreach (string program in launched)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, program)));
                File.WriteAllText(Path.Combine(folder, program), "#!/bin/sh\necho \"$0\" >> \"" + marker + "\"\n");
                Process.Start("chmod", "+x \"" + Path.Combine(folder, program) + "\"").WaitForExit();
            }
            // Stored with '/': a launch path with backslashes does not start under Mono.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SetupConstants.DorlerenRegKey + product))
            {
                key.SetValue("InstallDir", folder + "/" + installDir);
            }

            Utilities.LaunchProductAfterInstall();

            // Polls every 100 ms, for about 10 seconds at most, until there is one marker line for
            // each expected program.
            for (int wait = 0; wait < 100 && Lines(marker).Length < launched.Length; wait++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(launched.Select(program => folder + "/" + program).OrderBy(path => path), Lines(marker).OrderBy(path => path));
        }

        [Fact]
        public void LogLinesCarryTheirTime()
        {
            // Each line starts with the local time and its UTC offset in brackets, followed by " |
            // ".
            const string time = @"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \(UTC[+-]\d\d:\d\d\)\] \| ";

            string[] lines = TestEnvironment.LogOf(() =>
            {
                WriteLogFile.Log("Setup started");
                try
                {
                    throw new InvalidOperationException("Setup failed");
                }
                catch (Exception x)
                {
                    WriteLogFile.Log(x);
                }
                Utilities.ExitApplication();
            }).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Matches(time + "Setup started$", lines[0]);
            Assert.Matches(time + "Setup failed$", lines[1]);
            // A logged exception gives its message, then a line with its stack location that names
            // the throwing method.
            Assert.Matches(time + "At .*" + nameof(LogLinesCarryTheirTime), lines[2]);
            Assert.Matches(time + @"\*\*Application issue - exiting app\.\.\.$", lines.Last());
        }

        private static string[] Lines(string file)
        {
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }
    }
}
