/*
 * Checks the setup's registry work on the test process's own registry. The Media Player 10 check
 * reads PlayerVersion. CleanUpRegistry and SetInstallDirKey fill an empty InstallDir with a
 * default under the program files folder but keep a set value. A key exported to a .reg file and
 * imported back keeps its values, and RemoveMSIByGUID deletes a product's Uninstall entry. Every
 * test first writes a fresh productInfo.xml, so the settings and the program files folder come
 * from a new folder.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace ZaldaTo.Tests
{
    public class RegistryTests
    {
        private const string MediaPlayer = @"SOFTWARE\Microsoft\MediaPlayer\PlayerUpgrade";

        /// <summary>
        /// Version 12 is found and version 9 is not, so the check looks at the version number and
        /// not only at whether the key exists; null leaves the key absent.
        /// </summary>
        [Theory]
        [InlineData("12.0.7601.17514", true)]
        [InlineData("9.0.0.4503", false)]
        [InlineData(null, false)]
        public void MediaPlayer10IsFoundFromItsVersion(string version, bool found)
        {
            TestEnvironment.Product(String.Empty);
            // The false argument stops a missing key from throwing, so this also works on a new
            // registry.
            Registry.LocalMachine.DeleteSubKeyTree(MediaPlayer, false);
            if (version != null)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MediaPlayer))
                {
                    key.SetValue("PlayerVersion", version);
                }
            }

            Assert.Equal(found, Utilities.HasMediaPlayer10());
        }

        [Fact]
        public void CleanUpRegistryWritesTheDefaultsAndKeepsASetValue()
        {
            TestEnvironment.Product(String.Empty);
            string products = SetupConstants.DorlerenRegKey + @"MapSource\Products";
            string baseCamp = SetupConstants.DorlerenRegKey + "BaseCamp";
            // An empty InstallDir counts as unset, so CleanUpRegistry must replace it with
            // ProgramFilesPath, or with ProgramFilesPath plus BaseCamp\ for BaseCamp.
            SetInstallDir(products, String.Empty);
            SetInstallDir(baseCamp, String.Empty);

            Utilities.CleanUpRegistry();
            Assert.Equal(SetupConstants.ProgramFilesPath, InstallDir(products));
            Assert.Equal(SetupConstants.ProgramFilesPath + "BaseCamp\\", InstallDir(baseCamp));

            // A second run over values that are not empty must leave them as they are.
            SetInstallDir(products, "/kept/");
            SetInstallDir(baseCamp, "/kept/");
            Utilities.CleanUpRegistry();
            Assert.Equal("/kept/", InstallDir(products));
            Assert.Equal("/kept/", InstallDir(baseCamp));
        }

        [Fact]
        public void SetInstallDirKeyWritesTheDefaultAndKeepsASetValue()
        {
            // The GUID gives a key that no earlier run created, so the first call has to write the
            // default.
            string product = "Nav " + Guid.NewGuid().ToString("N");
            TestEnvironment.Product("<ProductName>" + product + "</ProductName>");
            string key = SetupConstants.DorlerenRegKey + product;
            string defaultDir = SetupConstants.ProgramFilesPath + product + "\\";

            // SetInstallDirKey both returns the directory and stores it as InstallDir; once a
            // value is set, it returns that value instead.
            Assert.Equal(defaultDir, Utilities.SetInstallDirKey());
            Assert.Equal(defaultDir, InstallDir(key));

            SetInstallDir(key, "/kept/");
            Assert.Equal("/kept/", Utilities.SetInstallDirKey());
        }

        [Fact]
        public void AnExportedKeyIsImportedBack()
        {
            TestEnvironment.Product(String.Empty);
            string name = @"SOFTWARE\ZaldaTo Tests\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(name + @"\Sub"))
            {
                // Text with backslashes and quotes, and a dword, must both come back unchanged
                // through the .reg file.
                key.SetValue("InstallDir", @"C:\Program Files\""Nav""\");
                key.SetValue("Count", 10, RegistryValueKind.DWord);
            }
            string file = Path.Combine(TestEnvironment.Folder(), "saved key.reg");

            Utilities.ExportKey(@"HKEY_LOCAL_MACHINE\" + name, file);
            // With the key deleted before the import, the values read back can only come from the
            // file.
            Registry.LocalMachine.DeleteSubKeyTree(name);
            Utilities.ImportKey(file);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(name + @"\Sub"))
            {
                Assert.Equal(@"C:\Program Files\""Nav""\", key.GetValue("InstallDir"));
                Assert.Equal(10, key.GetValue("Count"));
            }
        }

        [Fact]
        public void RemoveMSIByGUIDRemovesTheProduct()
        {
            TestEnvironment.Product(String.Empty);
            string guid = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            string product = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + guid;
            SetInstallDir(product, "/nav/");

            // The Uninstall entry exists beforehand, so its absence afterwards shows that the call
            // removed it.
            Utilities.RemoveMSIByGUID(guid);

            Assert.Null(Registry.LocalMachine.OpenSubKey(product));
        }

        private static void SetInstallDir(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(name))
            {
                key.SetValue("InstallDir", value);
            }
        }

        private static string InstallDir(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(name))
            {
                return (string)key.GetValue("InstallDir");
            }
        }
    }
}
