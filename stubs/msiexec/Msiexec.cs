// Stand-in for Windows Installer (msiexec.exe), which these machines do not have. It does only the
// removal that the setup calls, "/x GUID": the product registered under the Uninstall key is
// removed by deleting its entry, with exit code 0; an unknown product exits 1605, as Windows
// Installer does.
using System;
using Microsoft.Win32;

namespace Msiexec
{
    static class Program
    {
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        private const int UnknownProduct = 1605;

        private const int InvalidCommandLine = 1639;

        static int Main(string[] args)
        {
            int x = Array.IndexOf(args, "/x");
            if (x < 0 || x + 1 >= args.Length || args[x + 1].Length == 0)
            {
                return InvalidCommandLine;
            }

            string product = Uninstall + args[x + 1];
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(product))
            {
                if (key == null)
                {
                    return UnknownProduct;
                }
            }
            Registry.LocalMachine.DeleteSubKeyTree(product);
            return 0;
        }
    }
}
