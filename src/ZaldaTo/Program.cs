/*
 * Runs the setup's start-up checks and follow-up steps. It logs the product title, version and OS,
 * then tests in order for an administrator, a supported OS and, when required, Windows Media
 * Player 10. The first failing check shows its message box and calls ExitApplication. Otherwise it
 * cleans up the registry, removes the previous VIRB Edit folder and, if OpenAppAtEnd says so,
 * launches the product.
 */
using System;
using System.Windows.Forms;
using ZaldaTo.Resources;

namespace ZaldaTo
{
    /// <summary>
    /// The setup's start.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // GetProductInfo has already shown or logged a missing productInfo.xml or ProductName,
            // and asked to exit.
            if (SetupConstants.ProductName == null)
            {
                return;
            }

            WriteLogFile.Log("Product Title: " + SetupConstants.ProductTitle);
            WriteLogFile.Log("Version Number: " + SetupConstants.VersionNumber);
            WriteLogFile.Log("OS: " + Utilities.GetOsVersion());

            string error = null;
            if (!Utilities.IsUserAdministrator())
            {
                error = MainFormResources.Error_Not_Admin;
            }
            else if (!Utilities.DoesOsMeetRequirements())
            {
                error = MainFormResources.Error_Unsupported_OS;
            }
            else if (IsTrue(SetupConstants.WindowsMediaPlayerRequired) && !Utilities.HasMediaPlayer10())
            {
                error = MainFormResources.Error_MediaPlayer_10;
            }

            if (error != null)
            {
                MessageBox.Show(error, SetupConstants.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Utilities.ExitApplication();
                return;
            }

            Utilities.CleanUpRegistry();
            Utilities.RemovePreviousVirbEditDirectory();

            if (IsTrue(SetupConstants.OpenAppAtEnd))
            {
                Utilities.LaunchProductAfterInstall();
            }
        }

        private static bool IsTrue(string setting)
        {
            // The match ignores case, so "TRUE" and "True" count; null, empty or any other text is
            // false.
            return String.Equals(setting, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
