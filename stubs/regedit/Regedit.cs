// Stand-in for the Windows registry editor (regedit.exe), which these machines do not have. It
// does only what the setup calls, on the registry that Microsoft.Win32.Registry gives this
// process: "/e FILE KEY" writes KEY, its subkeys and their values to FILE as .reg text, and
// "/s FILE" reads such a file back. Keys under HKEY_LOCAL_MACHINE only; text and dword values.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Regedit
{
    static class Program
    {
        private const string Root = "HKEY_LOCAL_MACHINE\\";

        static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "/e")
            {
                return Export(args[1], args[2]);
            }
            if (args.Length == 2 && args[0] == "/s")
            {
                Import(args[1]);
                return 0;
            }
            Console.Error.WriteLine("usage: regedit /e FILE KEY | regedit /s FILE");
            return 1;
        }

        private static int Export(string file, string keyName)
        {
            string subKey = SubKey(keyName);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                if (key == null)
                {
                    Console.Error.WriteLine("regedit: key not found: " + keyName);
                    return 1;
                }
                var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
                Write(text, key, Root + subKey);
                File.WriteAllText(file, text.ToString(), Encoding.Unicode);
            }
            return 0;
        }

        private static void Write(StringBuilder text, RegistryKey key, string name)
        {
            text.Append("\r\n[" + name + "]\r\n");
            foreach (string valueName in key.GetValueNames())
            {
                object value = key.GetValue(valueName);
                // This stub writes every value kind other than dword as quoted ToString text,
                // where regedit writes hex(...) data, and writes the unnamed default value as ""
                // rather than regedit's @.
                string data = key.GetValueKind(valueName) == RegistryValueKind.DWord
                    ? "dword:" + ((int)value).ToString("x8")
                    : Quote(value.ToString());
                text.Append(Quote(valueName) + "=" + data + "\r\n");
            }
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                {
                    Write(text, subKey, name + "\\" + subKeyName);
                }
            }
        }

        private static void Import(string file)
        {
            RegistryKey key = null;
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (key != null)
                    {
                        key.Close();
                    }
                    key = Registry.LocalMachine.CreateSubKey(SubKey(line.Substring(1, line.Length - 2)));
                }
                else if (line.StartsWith("\"") && key != null)
                {
                    int end;
                    string valueName = Unquote(line, out end);
                    string data = line.Substring(end + 2);
                    // This stub reads only dword: and quoted string data. Regedit also reads hex
                    // data and the leading-minus forms that delete keys and values.
                    if (data.StartsWith("dword:"))
                    {
                        key.SetValue(valueName, (int)Convert.ToUInt32(data.Substring(6), 16), RegistryValueKind.DWord);
                    }
                    else
                    {
                        key.SetValue(valueName, Unquote(data, out end), RegistryValueKind.String);
                    }
                }
            }
            if (key != null)
            {
                key.Close();
            }
        }

        /// <summary>
        /// The key's path below HKEY_LOCAL_MACHINE.
        /// </summary>
        private static string SubKey(string keyName)
        {
            // Keys under other roots, such as HKEY_CURRENT_USER, throw here, while regedit exports
            // and imports them.
            if (!keyName.StartsWith(Root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("only keys under " + Root + " are supported: " + keyName);
            }
            return keyName.Substring(Root.Length).TrimEnd('\\');
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Reads the quoted text that starts the line; end is left at its closing quote.
        /// </summary>
        private static string Unquote(string line, out int end)
        {
            var text = new StringBuilder();
            for (end = 1; line[end] != '"'; end++)
            {
                if (line[end] == '\\')
                {
                    end++;
                }
                text.Append(line[end]);
            }
            return text.ToString();
        }
    }
}
