/*
 * Static helpers for a Windows setup program. They prepare install-folder values under a shared
 * HKLM root, compare the running Windows version and bitness against required settings, look for
 * running processes by name, run regedit.exe and msiexec.exe as child processes and wait for them,
 * read values from productInfo.xml in the current working directory, and start the installed
 * program. The methods keep no state of their own; they share values from SetupConstants and log
 * through WriteLogFile. GetOsArchitecture feeds the version checks and the USB driver choice, and
 * LaunchProductAfterInstall first calls SetInstallDirKey, so launching can also write the
 * registry. Where a failure calls Application.Exit, the method still returns, so its caller gets
 * an empty or null result.
 */
#region Libraries

using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;
using ZaldaTo.Resources;
using ZaldaTo.Properties;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;
using System.Xml;

#endregion

namespace ZaldaTo
    {
    /// <summary>
    /// All members are static; the class holds no fields and serves only to group them.
    /// </summary>
    internal class Utilities
        {
        /// <summary>
        /// Ensures HKLM install-folder values exist for the MapSource and BaseCamp entries.
        /// DorlerenRegKey must end with a backslash because sub-key names are appended directly. An
        /// existing non-empty InstallDir is never overwritten.
        /// </summary>
        public static void CleanUpRegistry()
            {
            object regValue = null;
            string mapSourceRegKey = SetupConstants.DorlerenRegKey + "MapSource\\Products";

            // The key is opened read-only only to read the value. The handle is closed at once,
            // but the local keeps its reference, so the null test below still tells whether the
            // key existed.
            RegistryKey mapSourceKey = Registry.LocalMachine.OpenSubKey(mapSourceRegKey);

            if (mapSourceKey != null)
                {
                regValue = mapSourceKey.GetValue("InstallDir");
                mapSourceKey.Close();
                }

            // check if registry value empty or missing
            try
                {
                // True when the key is absent, has no InstallDir value, or holds an empty string;
                // any one of these cases rewrites the value.
                if ((mapSourceKey == null) || (regValue == null) || (regValue.ToString() == String.Empty))
                    {
                    try
                        {
                        // Each level is created and its handle closed right away, and the writable
                        // handle is then opened separately. Registry key names ignore case, so
                        // "Mapsource" here is the same key as the "MapSource" read above.
                        Registry.LocalMachine.CreateSubKey(SetupConstants.DorlerenRegKey).Close();
                        Registry.LocalMachine.CreateSubKey(SetupConstants.DorlerenRegKey + @"Mapsource\").Close();
                        Registry.LocalMachine.CreateSubKey(SetupConstants.DorlerenRegKey + @"Mapsource\Products\").Close();

                        RegistryKey mapSourceWritableKey = Registry.LocalMachine.OpenSubKey(SetupConstants.DorlerenRegKey + @"Mapsource\Products\", true);
                        // The MapSource value is ProgramFilesPath itself, with no sub-folder,
                        // unlike the BaseCamp value further down.
                        mapSourceWritableKey.SetValue("InstallDir", SetupConstants.ProgramFilesPath, RegistryValueKind.String);
                        mapSourceWritableKey.Close();
                        }
                    catch (Exception x)
                        {
                        // A failure to create or write is logged and swallowed, so the BaseCamp
                        // step still runs.
                        WriteLogFile.Log(x);
                        }
                    }
                }
            catch (Exception x)
                {
                WriteLogFile.Log(x);
                }

            object dorlerenRegValue = null;
            string baseCampRegKey = SetupConstants.DorlerenRegKey + "BaseCamp";

            RegistryKey baseCampKey = Registry.LocalMachine.OpenSubKey(baseCampRegKey);
            if (baseCampKey != null)
                {
                dorlerenRegValue = baseCampKey.GetValue("InstallDir");
                baseCampKey.Close();
                }

            // Same test as for MapSource: missing key, missing value or empty string.
            if ((baseCampKey == null) || (dorlerenRegValue == null) || (dorlerenRegValue.ToString() == String.Empty))
                {
                try
                    {
                    Registry.LocalMachine.CreateSubKey(SetupConstants.DorlerenRegKey).Close();
                    Registry.LocalMachine.CreateSubKey(SetupConstants.DorlerenRegKey + @"BaseCamp\").Close();
                    RegistryKey baseCampWritableKey = Registry.LocalMachine.OpenSubKey(SetupConstants.DorlerenRegKey + @"BaseCamp\", true);
                    // The folder name is appended directly, so ProgramFilesPath needs its own
                    // trailing backslash for BaseCamp to become a separate folder.
                    baseCampWritableKey.SetValue("InstallDir", SetupConstants.ProgramFilesPath + "BaseCamp\\", RegistryValueKind.String);
                    baseCampWritableKey.Close();
                    }
                catch (Exception x)
                    {
                    WriteLogFile.Log(x);
                    }
                }
            }


        /// <summary>
        /// Deletes a directory tree depth first: the files in this folder, then each sub-folder by
        /// recursion, then the folder itself. No exception is caught here; a missing folder or a
        /// locked file stops the walk and propagates to the caller.
        /// </summary>
        public static void DeleteDirectory(string target_dir)
            {
            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
                {
                // Clearing the attributes first lets File.Delete remove read-only files, which it
                // otherwise refuses.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
                }

            foreach (string dir in dirs)
                {
                DeleteDirectory(dir);
                }

            // The non-recursive delete works only because every file and sub-folder was removed
            // above; it throws if anything remains.
            Directory.Delete(target_dir, false);
            }

        /// <summary>
        /// Returns true when the running Windows is at least the level named by
        /// SetupConstants.OSRequired and ServicePackRequired. Both sides are encoded as Major*100 +
        /// Minor*10 + service pack number, and both are logged.
        /// </summary>
        public static bool DoesOsMeetRequirements()
            {
            #region Variables

            OperatingSystem os = Environment.OSVersion;
            Version ver = os.Version;
            int xOS = 0;

            #endregion

            // Example: version 6.1 gives 600 + 10 = 610, and a ServicePack of "Service Pack 1"
            // then adds 1 for 611. An empty ServicePack adds nothing.
            xOS = ver.Major*100 + ver.Minor*10;
            // Each digit from 1 to 6 is tested separately, and every match adds its own value.
            if (os.ServicePack.Contains("1"))
                {
                xOS += 1;
                }
            if (os.ServicePack.Contains("2"))
                {
                xOS += 2;
                }
            if (os.ServicePack.Contains("3"))
                {
                xOS += 3;
                }
            if (os.ServicePack.Contains("4"))
                {
                xOS += 4;
                }
            if (os.ServicePack.Contains("5"))
                {
                xOS += 5;
                }
            if (os.ServicePack.Contains("6"))
                {
                xOS += 6;
                }

            int reqOs = 0;
            // XP maps to 510 when GetOsArchitecture reports 32 and to 520 when it reports 64, with
            // the required service pack added.
            if ((SetupConstants.OSRequired.ToUpper().Contains("XP")) && (GetOsArchitecture().ToString().Contains("32")))
                {
                reqOs = 510 + Convert.ToInt32(SetupConstants.ServicePackRequired);
                }
            if ((SetupConstants.OSRequired.ToUpper().Contains("XP")) && (GetOsArchitecture().ToString().Contains("64")))
                {
                reqOs = 520 + Convert.ToInt32(SetupConstants.ServicePackRequired);
                }
            // These tests are not exclusive and run in order, so the last match wins. "8.1" also
            // contains "8", so it first sets 620 and then 630. If no name matches, reqOs stays 0
            // and every system passes.
            if (SetupConstants.OSRequired.ToUpper().Contains("VISTA"))
                {
                reqOs = 600 + Convert.ToInt32(SetupConstants.ServicePackRequired);
                }
            // Example: OSRequired "7" with a ServicePackRequired of 1 gives 611. Windows 7 SP1,
            // detected as 611, passes; plain Windows 7 at 610 fails.
            if (SetupConstants.OSRequired.ToUpper().Contains("7"))
                {
                reqOs = 610 + Convert.ToInt32(SetupConstants.ServicePackRequired);
                }
            if (SetupConstants.OSRequired.ToUpper().Contains("8"))
                {
                reqOs = 620 + Convert.ToInt32(SetupConstants.ServicePackRequired);
                }
            if (SetupConstants.OSRequired.ToUpper().Contains("8.1"))
                {
                reqOs = 630 + Convert.ToInt32(SetupConstants.ServicePackRequired);
                }
            WriteLogFile.Log("OS Required: " + SetupConstants.OSRequired.ToUpper() + " SP" + SetupConstants.ServicePackRequired + "(" + reqOs + ")");
            WriteLogFile.Log("OS Detected: " + xOS);
            // Only a strictly lower detected value fails.
            if (xOS < reqOs)
                {
                return false;
                }
            return true;
            }

        /// <summary>
        /// Application.Exit asks the message loops to close and then returns, so code after a call
        /// to this method keeps running.
        /// </summary>
        public static void ExitApplication()
            {
            WriteLogFile.Log("**Application issue - exiting app...");
            
            Application.Exit();
            }

        /// <summary>
        /// Runs "regedit.exe /e" to write the key RegKey to the file SavePath, and blocks until
        /// regedit exits so the file is complete when this returns. A failure to start propagates
        /// to the caller; finally only releases the handle.
        /// </summary>
        public static void ExportKey(string RegKey, string SavePath)
            {
            string regCommand = '\u0022' + SavePath + '\u0022';
            string regKey = '\u0022' + RegKey + '\u0022';
            Process reg = new Process();
            try
                {
                reg.StartInfo.FileName = "regedit.exe";
                reg.StartInfo.UseShellExecute = false;
                reg = Process.Start("regedit.exe", "/e " + regCommand + " " + regKey);
                if (reg != null)
                    {
                    reg.WaitForExit();
                    }
                }
            finally
                {
                if (reg != null)
                    {
                    reg.Dispose();
                    }
                }
            }

        /// <summary>
        /// Reads PROCESSOR_ARCHITECTURE and returns 64 for any non-empty value whose first three
        /// characters are not "x86", ignoring case; otherwise it returns 32. Example: "AMD64" gives
        /// 64, while "x86" or a missing variable gives 32. A 32-bit process running under WOW64
        /// sees "x86" here and gets 32.
        /// </summary>
        public static int GetOsArchitecture()
            {
            // 64-bit OS check
            string pa = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            if (!String.IsNullOrEmpty(pa) &&
                (String.Compare(pa, 0, "x86", 0, 3, StringComparison.OrdinalIgnoreCase) != 0))
                {
                return 64;
                }

            return 32;
            }

        /// <summary>
        /// Builds a display name such as "Windows 7 Service Pack 1 64-bit" from
        /// Environment.OSVersion. A major version not in the switch leaves the name empty, and the
        /// empty string is returned without service pack or bitness.
        /// </summary>
        public static string GetOsVersion()
            {
            string osName = String.Empty;
            OperatingSystem os = Environment.OSVersion;
            Version ver = os.Version;

            switch (ver.Major)
                {
                case (3):
                    osName = "NT 3.51";
                    break;
                case (4):
                    osName = "NT 4.0";
                    break;
                case (5):
                    if (ver.Minor == 0)
                        {
                        osName = "2000";
                        }
                    else
                        {
                        osName = "XP";
                        }
                    break;
                case (6):
                    if (ver.Minor == 0)
                        {
                        osName = "Vista";
                        }
                    else if (ver.Minor == 1)
                        {
                        osName = "7";
                        }
                    else if (ver.Minor == 2)
                        {
                        osName = "8";
                        }
                    else if (ver.Minor == 3)
                        {
                        osName = "8.1";
                        }
                    else
                        {
                        osName = "greater than 8.1";
                        }

                    break;
                case (10):
                    if (ver.Minor == 0)
                        {
                        osName = "10";
                        }
                    else
                        {
                        osName = "greater than 10";
                        }
                    break;
                }

            // The prefix, service pack and bitness are added only when the switch produced a name.
            if (osName != String.Empty)
                {
                osName = "Windows " + osName;

                if (os.ServicePack != String.Empty)
                    {
                    osName = osName + " " + os.ServicePack;
                    }
                osName = osName + " " + GetOsArchitecture() + "-bit";
                }

            return osName;
            }

        /// <summary>
        /// Returns true only when productInfo.xml exists in the current working directory and
        /// contains at least one BannerLink element. Load is called outside the try, so malformed
        /// XML throws to the caller.
        /// </summary>
        public static bool IsBannerLinkPresent()
            {
            bool isPresent = false;
            XmlDocument xmldoc = new XmlDocument();
            if (File.Exists("productInfo.xml"))
                {
                xmldoc.Load("productInfo.xml");
                XmlNodeList xnlist = xmldoc.GetElementsByTagName("BannerLink");
                try
                    {
                    // With no BannerLink element the list has no item 0, so the indexer gives null
                    // and reading InnerText throws; the catch turns that into false. An empty
                    // element still counts as present.
                    String xfound = xnlist[0].InnerText;
                    isPresent = true;
                    }
                catch (Exception)
                    {
                    isPresent = false;
                    }
                }
            else
                {
                isPresent = false;
                }
            return isPresent;
            }

        /// <summary>
        /// Returns the inner text of the first element named xmlElement in productInfo.xml. A
        /// missing file shows a message box; a missing file or element is logged and
        /// Application.Exit is requested, yet null is still returned because Exit does not stop
        /// this method.
        /// </summary>
        public static string GetProductInfo(string xmlElement)
            {
            bool error = false;
            string xmlElementReturned = null;
            XmlDocument xmldoc = new XmlDocument();
            if (File.Exists("productInfo.xml"))
                {
                xmldoc.Load("productInfo.xml");
                XmlNodeList xnlist = xmldoc.GetElementsByTagName(xmlElement);
                try
                    {
                    // As in IsBannerLinkPresent, a missing element makes the indexer give null, so
                    // this line throws and lands in the catch.
                    xmlElementReturned = xnlist[0].InnerText;
                    }
                catch (Exception e)
                    {
                    WriteLogFile.Log(e);
                    error = true;
                    }
                }
            else
                {
                MessageBox.Show("XML Missing", "Dorleren", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                WriteLogFile.Log("XML Missing");
                error = true;
                }
            if (error)
                {
                Application.Exit();
                }
            return xmlElementReturned;
            }

        /// <summary>
        /// Reports whether the PlayerVersion value under the MediaPlayer upgrade key starts with a
        /// number of 10 or more. Every failure path returns false; a missing key makes GetValue
        /// throw on null, which the outer catch logs as not found.
        /// </summary>
        public static bool HasMediaPlayer10()
            {
            try
                {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MediaPlayer\PlayerUpgrade");
                object xVersion = key.GetValue("PlayerVersion");
                key.Close();
                if (key != null && xVersion != null)
                    {
                    string version = xVersion.ToString();
                    WriteLogFile.Log("Media Player Version found:" + version);
                    // Only the first two characters are parsed. Example: "12,0,..." gives "12" and
                    // true; "9,00,..." gives "9,", which Convert.ToInt16 rejects with a
                    // FormatException that is logged before false is returned. A value shorter
                    // than two characters makes Substring throw into the outer catch.
                    version = version.Substring(0, 2);
                    
                    try
                        {
                        if (Convert.ToInt16(version) >= 10)
                            {
                            WriteLogFile.Log("MediaPlayer 10+ Installed");
                            return true;
                            }
                        return false;
                        }
                    catch (FormatException x)
                        {
                        WriteLogFile.Log(x);
                        }
                    }
                }
            catch (Exception x)
                {
                WriteLogFile.Log("MediaPlayer Reg Key not found");
                WriteLogFile.Log(x);
                }
            return false;
            }

        /// <summary>
        /// Runs "regedit.exe /s" on the quoted file path, which merges the .reg file without
        /// prompting, and waits for regedit to finish.
        /// </summary>
        public static void ImportKey(string Path)
            {
            string regCommand = "\"" + Path + "\"";

            Process reg = new Process();
            try
                {
                reg.StartInfo.FileName = "regedit.exe";
                reg.StartInfo.UseShellExecute = false;

                reg = Process.Start("regedit.exe", "/s " + regCommand);

                if (reg != null)
                    {
                    reg.WaitForExit();
                    }
                }
            finally
                {
                if (reg != null)
                    {
                    reg.Dispose();
                    }
                }
            }

        /// <summary>
        /// Looks for a running process whose name contains "ANT AGENT", ignoring case, and skips
        /// any whose name also contains "TM". The first match returns true.
        /// </summary>
        public static bool IsANTProcessOpen()
            {
            foreach (Process process in Process.GetProcesses())
                {
                if (process.ProcessName.ToUpper().Contains("ANT AGENT"))
                    {
                    if (!process.ProcessName.ToUpper().Contains("TM"))
                        {
                        return true;
                        }
                    }
                }
            return false;
            }

        /// <summary>
        /// Matches names containing "EXPRESSFIT" but skips those containing "EXPRESSFIT_", so only
        /// names without an underscore right after that text count.
        /// </summary>
        public static bool IsFITProcessOpen()
            {
            foreach (Process process in Process.GetProcesses())
                {
                if (process.ProcessName.ToUpper().Contains("EXPRESSFIT"))
                    {
                    if (!process.ProcessName.ToUpper().Contains("EXPRESSFIT_"))
                        {
                        return true;
                        }
                    }
                }
            return false;
            }

        /// <summary>
        /// Uses the same Major*100 + Minor*10 + service pack encoding as DoesOsMeetRequirements,
        /// with a fixed threshold of 610, which is version 6.1. Example: 5.1 with Service Pack 3
        /// gives 513 and returns false; 6.2 gives 620 and returns true.
        /// </summary>
        public static bool IsOsCurrent()
            {
            OperatingSystem os = Environment.OSVersion;
            Version ver = os.Version;
            int xOS = 0;
            xOS = ver.Major*100 + ver.Minor*10;
            if (os.ServicePack.Contains("1"))
                {
                xOS += 1;
                }
            if (os.ServicePack.Contains("2"))
                {
                xOS += 2;
                }
            if (os.ServicePack.Contains("3"))
                {
                xOS += 3;
                }
            if (os.ServicePack.Contains("4"))
                {
                xOS += 4;
                }
            if (os.ServicePack.Contains("5"))
                {
                xOS += 5;
                }
            if (os.ServicePack.Contains("6"))
                {
                xOS += 6;
                }
            if (xOS >= 610)
                {
                return true;
                }
            return false;
            }

        /// <summary>
        /// Matches process names by substring, ignoring case, and skips any name containing "TM",
        /// as IsANTProcessOpen does. A null name throws when ToUpper is called on it.
        /// </summary>
        public static bool IsProcessOpen(string name)
            {
            foreach (Process process in Process.GetProcesses())
                {
                if (process.ProcessName.ToUpper().Contains(name.ToUpper()))
                    {
                    if (!process.ProcessName.ToUpper().Contains("TM"))
                        {
                        return true;
                        }
                    }
                }
            return false;
            }

        /// <summary>
        /// Checks whether the current Windows identity belongs to the built-in Administrators role;
        /// any exception is logged and yields false. Under UAC, a process running without elevation
        /// gets false here even when the user is in the group.
        /// </summary>
        public static bool IsUserAdministrator()
            {
            bool isAdmin;
            try
                {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                if (user != null)
                    {
                    WindowsPrincipal principal = new WindowsPrincipal(user);
                    isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    }
                else
                    {
                    isAdmin = false;
                    }
                }
            catch (UnauthorizedAccessException ex)
                {
                WriteLogFile.Log(ex);
                isAdmin = false;
                }
            catch (Exception ex)
                {
                WriteLogFile.Log(ex);
                isAdmin = false;
                }
            return isAdmin;
            }

        /// <summary>
        /// Uninstalls a product quietly with msiexec.exe /x and the quoted product code, then
        /// blocks until msiexec exits.
        /// </summary>
        public static void RemoveMSIByGUID(string strProdGUID)
            {
            Process myProcess = null;
            try
                {
                myProcess = new Process();
                myProcess.StartInfo.FileName = "msiexec.exe";
                // Quotes are stripped from the code so it cannot end the quoted argument early; a
                // null code becomes an empty string.
                myProcess.StartInfo.Arguments = " /x \"" + (strProdGUID ?? String.Empty).Replace("\"", String.Empty) + "\" /quiet";
                myProcess.Start();
                myProcess.WaitForInputIdle(); // make sure installer catches up
                myProcess.WaitForExit();
                }
            catch (Exception ex)
                {
                // Every exception from starting or waiting is logged with this same message,
                // whatever its cause.
                WriteLogFile.Log(strProdGUID + " does not exist and cannot be removed");
                WriteLogFile.Log(ex);
                }
            finally
                {
                if (myProcess != null)
                    {
                    myProcess.Close();
                    }
                }
            }

        /// <summary>
        /// Removes the older program folder before a VIRB install. A product name without "beta"
        /// deletes "VIRB Edit\" and one with "beta" deletes "VIRB Edit Beta\". The two tests
        /// exclude each other, so at most one folder is removed, and errors from DeleteDirectory
        /// are logged, not thrown.
        /// </summary>
        public static void RemovePreviousVirbEditDirectory()
            {
            try
                {
                if (
                    SetupConstants.ProductName.ToLower().Contains("virb")
                    &&
                    !SetupConstants.ProductName.ToLower().Contains("beta")
                    &&
                    Directory.Exists(SetupConstants.ProgramFilesPath + "VIRB Edit\\")
                    )
                    {
                    Utilities.DeleteDirectory(SetupConstants.ProgramFilesPath + "VIRB Edit\\");
                    }

                if (
                    SetupConstants.ProductName.ToLower().Contains("virb")
                    &&
                    SetupConstants.ProductName.ToLower().Contains("beta")
                    &&
                    Directory.Exists(SetupConstants.ProgramFilesPath + "VIRB Edit Beta\\")
                    )
                    {
                    Utilities.DeleteDirectory(SetupConstants.ProgramFilesPath + "VIRB Edit Beta\\");
                    }
                
                }
            catch (Exception ex)
                {
                WriteLogFile.Log("Error deleting VIRB Edit directory.");
                WriteLogFile.Log(ex.ToString());
                }            
            }
        /// <summary>
        /// Picks USB_64.msi or USB_32.msi from the USB_Drivers folder under the current working
        /// directory, according to GetOsArchitecture. It only builds the path and does not check
        /// that the file exists.
        /// </summary>
        public static string SetUSBDriverName()
            {
            int OsArchitecture = Utilities.GetOsArchitecture();
            string driverName;
            string currentDir = Directory.GetCurrentDirectory();

            if (OsArchitecture == 64)
                {
                driverName = currentDir + @"\USB_Drivers\USB_64.msi";
                }
            else
                {
                driverName = currentDir + @"\USB_Drivers\USB_32.msi";
                }

            return driverName;
            }

        #region helper functions

        /// <summary>
        /// Returns the InstallDir value under DorlerenRegKey plus ProductName in HKLM. When the
        /// value is missing or empty, it creates the key if needed, writes ProgramFilesPath +
        /// ProductName + "\" and returns that. Errors show a message box and request exit, after
        /// which String.Empty is returned; the result is never null.
        /// </summary>
        internal static string SetInstallDirKey()
            {
            string regKey = SetupConstants.DorlerenRegKey + SetupConstants.ProductName;

            RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey);
            if (key == null)
                {
                try
                    {
                    key = Registry.LocalMachine.CreateSubKey(regKey);
                    }
                catch (Exception x)
                    {
                    WriteLogFile.Log(x);
                    MessageBox.Show(x.Message, SetupConstants.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ExitApplication();
                    }
                }
            string installDir = String.Empty;

            if (key != null)
                {
                object regValue = key.GetValue("InstallDir");
                string defaultDir = SetupConstants.ProgramFilesPath + SetupConstants.ProductName + "\\";

                if ((regValue == null) || String.IsNullOrEmpty(regValue.ToString()))
                    {
                    try
                        {
                        // OpenSubKey without the writable flag gives a read-only handle. It is
                        // therefore closed, and the key is reopened through CreateSubKey, which
                        // opens an existing key for writing, before SetValue.
                        key.Close();
                        key = Registry.LocalMachine.CreateSubKey(regKey);
                        

                        if (key != null)
                            {
                            key.SetValue("InstallDir", defaultDir);
                            key.Close();
                            }
                        installDir = defaultDir;
                        }
                    catch (Exception x)
                        {
                        WriteLogFile.Log(x);
                        MessageBox.Show(x.Message, SetupConstants.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ExitApplication();
                        }
                    }
                else
                    {
                    installDir = regValue.ToString();
                    key.Close();
                    WriteLogFile.Log("Install Directory: " + installDir);
                    }
                }
            return installDir;
            }

        /// <summary>
        /// Starts the installed program after setup, using the folder from SetInstallDirKey, which
        /// may write that registry value first. The four tests below are independent, so more than
        /// one may start a process, and each start failure is only logged.
        /// </summary>
        internal static void LaunchProductAfterInstall()
            {
            string strInstallDir = SetInstallDirKey();

            // With no ExeName, the program is taken to be ProductName.exe in the install folder,
            // and that folder is also used as the working directory.
            if (SetupConstants.ExeName == String.Empty && strInstallDir != null)
                {
                string launchPath = strInstallDir + SetupConstants.ProductName + ".exe";
                WriteLogFile.Log("Path to launch: " + launchPath);

                try
                    {
                    ProcessStartInfo psi = new ProcessStartInfo()
                        {
                        FileName = launchPath,
                        WorkingDirectory = strInstallDir
                        };
                    WriteLogFile.Log("Working Directory: " + strInstallDir);

                    psi.WindowStyle = ProcessWindowStyle.Normal;
                    Process.Start(psi);
                    }
                catch (Exception ex)
                    {
                    WriteLogFile.Log("Could not launch product");
                    WriteLogFile.Log(ex);
                    }
                }
            if (SetupConstants.ExeName != String.Empty && strInstallDir != null)
                {
                // Removes "\MapSource" from the path. Example: "D:\Apps\MapSource\" becomes
                // "D:\Apps\", so ExeName is looked up one level higher. The two blocks below also
                // see this changed strInstallDir.
                if (strInstallDir.Contains("MapSource"))
                    {
                    strInstallDir = strInstallDir.Replace(@"\MapSource", "");
                    }
                string launchPath = strInstallDir + SetupConstants.ExeName + ".exe";
                WriteLogFile.Log("Path to launch: " + launchPath);
                try
                    {
                    Process.Start(launchPath);
                    }
                catch (Exception ex)
                    {
                    WriteLogFile.Log("Could not launch product");
                    WriteLogFile.Log(ex);
                    }
                }

            // The "ANT" test is case-sensitive and matches anywhere in ProductName.
            if (SetupConstants.ProductName.Contains("ANT") && strInstallDir != null)
                {
                string launchPath = strInstallDir + "ANT Agent.exe";
                WriteLogFile.Log("Path to launch: " + launchPath);
                try
                    {
                    Process.Start(launchPath);
                    }
                catch (Exception ex)
                    {
                    WriteLogFile.Log("Could not launch product");
                    WriteLogFile.Log(ex);
                    }
                }
            if (SetupConstants.ProductName.Contains("GDL") && SetupConstants.ProductName.Contains("88") &&
                strInstallDir != null)
                {
                // Points at the "GDL 88 Install Tool" folder instead of the combined "GDL 84 & 88
                // Install Tool" one. If ExeName is also set, the block above has already tried the
                // same file name in the unchanged folder.
                string tempStrInstallDir = strInstallDir.Replace(@"GDL 84 & 88 Install Tool", @"GDL 88 Install Tool");
                
                string launchPath = tempStrInstallDir + SetupConstants.ExeName + ".exe";
                WriteLogFile.Log("Path to launch: " + launchPath);
                try
                    {
                    Process.Start(launchPath);
                    }
                catch (Exception ex)
                    {
                    WriteLogFile.Log("Could not launch product");
                    WriteLogFile.Log(ex);
                    }
                }
            }
        #endregion

        }
    }
