using System;
using Microsoft.Win32;

namespace ZaldaTo
{
    /// <summary>
    /// Setup constants.
    /// </summary>
    class SetupConstants
    {
        #region Ui

        /// <summary>
        /// Ui background.
        /// </summary>
        internal static string Background
        {
            get
            {
                // Relative path, resolved against the current working directory; the config entry
                // supplies the base name only, e.g. "Blue" gives "Images//Blue.bmp".
                return "Images//" + Utilities.GetProductInfo("Background") + ".bmp";
            }
        }

        #endregion

        /// <summary>
        /// Browser closed check.
        /// </summary>
        internal static string BrowserClosed
        {
            get
            {
                return Utilities.GetProductInfo("BrowserClosed");
            }
        }

        /// <summary>
        /// Executable file name.
        /// </summary>
        internal static string ExeName
        {
            get
            {
                return Utilities.GetProductInfo("ExeName");
            }
        }

        internal static string DorlerenRegKey
        {
            get
            {
                // True when this process is 64-bit, or is 32-bit under WOW64
                // (PROCESSOR_ARCHITEW6432 is only set there), so the result follows the OS, not
                // the process bitness.
                if (8 == IntPtr.Size || !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
                {
                    // On 64-bit Windows the 32-bit registry view lives under Wow6432Node; a 64-bit
                    // process opening the plain path would see the 64-bit view instead.
                    return @"SOFTWARE\Wow6432Node\Dorleren\";
                }
                else
                {
                    return @"SOFTWARE\Dorleren\";
                }
            }
        }

        /// <summary>
        /// Install USB Drivers.
        /// </summary>
        internal static string InstallUSBDrivers
        {
            get
            {
                return Utilities.GetProductInfo("InstallUSBDrivers");
            }
        }

        /// <summary>
        /// MSI file name.
        /// </summary>
        internal static string MsiName
        {
            get
            {
                return Utilities.GetProductInfo("MsiName");
            }
        }

        /// <summary>
        /// Second MSI file name.
        /// </summary>
        internal static string MsiName2
        {
            get
            {
                return Utilities.GetProductInfo("MsiName2");
            }
        }

        /// <summary>
        /// OS required for installation.
        /// </summary>
        internal static string OSRequired
        {
            get
            {
                return Utilities.GetProductInfo("OSRequired");
            }
        }

        /// <summary>
        /// Open Application after install.
        /// </summary>
        internal static string OpenAppAtEnd
        {
            get
            {
                return Utilities.GetProductInfo("OpenAppAtEnd");
            }
        }

        /// <summary>
        /// URL to open after installation.
        /// </summary>
        internal static string OpenURLAtEnd
        {
            get
            {
                return Utilities.GetProductInfo("OpenURLAtEnd");
            }
        }

        /// <summary>
        /// Product Name.
        /// </summary>
        internal static string ProductName
        {
            get
            {
                return Utilities.GetProductInfo("ProductName");
            }
        }

        /// <summary>
        /// Product Title.
        /// </summary>
        internal static string ProductTitle
        {
            get
            {
                // The config entry holds the bare name, e.g. "Nav" gives the title "Dorleren Nav".
                return "Dorleren " + Utilities.GetProductInfo("ProductName");
            }
        }

        /// <summary>
        /// Program files path.
        /// </summary>
        internal static string ProgramFilesPath
        {
            get
            {
                string programFilesPath;

                // Same 64-bit OS test as DorlerenRegKey, so the registry key and the install
                // folder always agree on 32-bit versus 64-bit placement.
                if (8 == IntPtr.Size || !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
                {
                    // On 64-bit Windows this variable names the 32-bit program folder; a 32-bit
                    // process reading "ProgramFiles" there would also be redirected to it, but a
                    // 64-bit process would not.
                    programFilesPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                else
                {
                    programFilesPath = Environment.GetEnvironmentVariable("ProgramFiles");
                }

                // No separator is added before this suffix, so the environment value must not end
                // in a backslash; if the variable is unset, the result is just the
                // relative-looking "\Garmin\".
                return programFilesPath + @"\Garmin\";
            }
        }

        /// <summary>
        /// Service pack required for installation.
        /// </summary>
        internal static string ServicePackRequired
        {
            get
            {
                return Utilities.GetProductInfo("ServicePackRequired");
            }
        }

        /// <summary>
        /// Downloads URL.
        /// </summary>
        internal static string URLToOpen
        {
            get
            {
                return Utilities.GetProductInfo("URLToOpen");
            }
        }

        /// <summary>
        /// Version number.
        /// </summary>
        internal static string VersionNumber
        {
            get
            {
                return Utilities.GetProductInfo("VersionNumber");
            }
        }

        /// <summary>
        /// Windows media player check.
        /// </summary>
        internal static string WindowsMediaPlayerRequired
        {
            get
            {
                return Utilities.GetProductInfo("WindowsMediaPlayerRequired");
            }
        }

        /// <summary>
        /// Main ui banner.
        /// </summary>
        internal static string ui_msiBanner
        {
            get
            {
                // Same naming rule as Background: the config value is a base name without folder
                // or ".bmp" extension.
                return @"Images//" + Utilities.GetProductInfo("MsiBanner") + ".bmp";
            }
        }
        /// <summary>
        /// x64 MSI file name.
        /// </summary>
        internal static string x64MsiName
        {
            get
            {
                return Utilities.GetProductInfo("x64MsiName");
            }
        }

        /// <summary>
        /// Banner link.
        /// </summary>
        internal static string bannerLink
        {
            get
            {
                
                // Only this property guards the lookup, so a missing or failing BannerLink entry
                // yields null; callers must treat null as no banner link.
                try
                {
                   return Utilities.GetProductInfo("BannerLink");
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
   }
}
