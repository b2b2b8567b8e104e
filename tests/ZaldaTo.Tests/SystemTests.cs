/*
 * Checks Utilities' system queries against what this machine reports: the OS name and whether it
 * counts as current, the bit count and USB driver package taken from PROCESSOR_ARCHITECTURE, the
 * OS requirement, the administrator check and finding processes by name. Tests that set
 * PROCESSOR_ARCHITECTURE clear it in finally, because the whole process shares the variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ZaldaTo.Tests
{
    public class SystemTests
    {
        private static readonly Version Os = Environment.OSVersion.Version;

        [Fact]
        public void OsVersionAndCurrencyFollowTheSystem()
        {
            string name = Utilities.GetOsVersion();

            // Only major versions 3, 4, 5, 6 and 10 get a Windows name, and it always ends in
            // 32-bit; any other system gives an empty string.
            if (new[] { 3, 4, 5, 6, 10 }.Contains(Os.Major))
            {
                Assert.StartsWith("Windows ", name);
                Assert.EndsWith(" 32-bit", name);
            }
            else
            {
                Assert.Equal(String.Empty, name);
            }
            // A system is current from 6.1 up: 6.1 gives 610 and 6.0 gives 600.
            Assert.Equal(Os.Major * 100 + Os.Minor * 10 >= 610, Utilities.IsOsCurrent());
        }

        /// <summary>
        /// No variable set and x86 both give 32 bits; AMD64 gives 64.
        /// </summary>
        [Theory]
        [InlineData(null, 32)]
        [InlineData("x86", 32)]
        [InlineData("AMD64", 64)]
        public void OsArchitectureFollowsTheProcessorArchitecture(string architecture, int bits)
        {
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", architecture);
            try
            {
                Assert.Equal(bits, Utilities.GetOsArchitecture());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", null);
            }
        }

        [Theory]
        [InlineData("8", true)]
        [InlineData("8.1", false)]
        public void OsRequirementIsMetOrNot(string required, bool met)
        {
            // The service pack puts "8" (620 + SP) just below this system's figure and "8.1"
            // (630 + SP) just above it.
            int detected = Os.Major * 100 + Os.Minor * 10;
            // For example, with a system figure of 1000 the service pack is 375, so "8" needs 620
            // + 375 = 995, which is met, and "8.1" needs 1005, which is not.
            TestEnvironment.Product("<OSRequired>" + required + "</OSRequired><ServicePackRequired>" + (detected - 625) + "</ServicePackRequired>");

            Assert.Equal(met, Utilities.DoesOsMeetRequirements());
        }

        [Fact]
        public void RootIsAnAdministrator()
        {
            Assert.True(Utilities.IsUserAdministrator());
        }

        [Fact]
        public void RunningProcessesAreFoundButNotTheirExcludedNames()
        {
            // A process whose name only starts with the searched name, such as zaldaprobe_tm, ANT
            // AgentTM or ExpressFit_ui, is no match; the exact name matches even in another case.
            Assert.False(WhileRunning("zaldaprobe_tm", () => Utilities.IsProcessOpen("ZaldaProbe")));
            Assert.True(WhileRunning("zaldaprobe", () => Utilities.IsProcessOpen("ZaldaProbe")));
            Assert.False(WhileRunning("ANT AgentTM", Utilities.IsANTProcessOpen));
            Assert.True(WhileRunning("ANT Agent", Utilities.IsANTProcessOpen));
            Assert.False(WhileRunning("ExpressFit_ui", Utilities.IsFITProcessOpen));
            Assert.True(WhileRunning("ExpressFit", Utilities.IsFITProcessOpen));
        }

        [Theory]
        [InlineData(null, @"\USB_Drivers\USB_32.msi")]
        [InlineData("AMD64", @"\USB_Drivers\USB_64.msi")]
        public void TheUSBDriverPackageFollowsTheArchitecture(string architecture, string package)
        {
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", architecture);
            try
            {
                Assert.Equal(Directory.GetCurrentDirectory() + package, Utilities.SetUSBDriverName());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", null);
            }
        }

        /// <summary>
        /// Runs a copy of sleep under that process name while the check runs.
        /// </summary>
        private static bool WhileRunning(string name, Func<bool> check)
        {
            // A copy of sleep under the wanted file name gives a process of that name for 30
            // seconds; it is killed and waited for as soon as the check returns.
            string program = Path.Combine(TestEnvironment.Folder(), name);
            File.Copy("/bin/sleep", program);
            using (Process process = Process.Start(program, "30"))
            {
                try
                {
                    return check();
                }
                finally
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
        }
    }
}
