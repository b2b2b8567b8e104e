using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// The classes under test share the process's current directory, registry and environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldaTo.Tests
{
    /// <summary>
    /// Points the registry, the setup log and PATH of the test process at places of its own, before
    /// any test touches them: the registry at a new folder, PATH first at the stand-ins in stubs/bin.
    /// </summary>
    static class TestEnvironment
    {
        public static readonly string Root = Folder();

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            string repository = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repository, "ZaldaTo.sln")))
            {
                repository = Path.GetDirectoryName(repository);
            }
            Environment.SetEnvironmentVariable("PATH", Path.Combine(repository, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// The setup log that WriteLogFile writes, as it stands.
        /// </summary>
        public static string Log
        {
            get
            {
                string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dorleren", "WebUpdate", "SetupLog.txt");
                return File.Exists(log) ? File.ReadAllText(log) : String.Empty;
            }
        }

        /// <summary>
        /// What the action adds to the setup log.
        /// </summary>
        public static string LogOf(Action action)
        {
            int before = Log.Length;
            action();
            return Log.Substring(before);
        }

        /// <summary>
        /// A value as Mono's registry in that folder holds it on disk, where another process wrote
        /// it.
        /// </summary>
        public static string RegistryValue(string registry, string key, string name)
        {
            string folder = Path.Combine(registry, "LocalMachine", key.ToLowerInvariant().Replace('\\', '/').TrimEnd('/'));
            return XDocument.Load(Path.Combine(folder, "values.xml")).Root.Elements("value")
                .Single(value => (string)value.Attribute("name") == name).Value;
        }

        /// <summary>
        /// A new empty folder.
        /// </summary>
        public static string Folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zaldato-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a productInfo.xml of these elements in a new folder, which becomes the current
        /// directory and the program files folder (ProgramFiles(x86), 64-bit Mono's).
        /// </summary>
        public static string Product(string elements)
        {
            string folder = Folder();
            File.WriteAllText(Path.Combine(folder, "productInfo.xml"), "<ProductInfo>" + elements + "</ProductInfo>");
            Directory.SetCurrentDirectory(folder);
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", folder);
            return folder;
        }
    }
}
