using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using HostInstall;
using Microsoft.Win32;

namespace ValraTro.Tests
{
    /// <summary>
    /// A scratch host installation (HOME, MONO_REGISTRY_PATH and the layout root in one folder under
    /// the temp folder) that runs ValraTro.exe against it as a child process.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        /// <summary>Time a child run may take before it is killed.</summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

        /// <summary>The scratch folder holding everything below.</summary>
        public string Dir { get; }
        /// <summary>$HOME of the runs (HKCU lives in .mono/registry below it).</summary>
        public string Home { get; }
        /// <summary>$MONO_REGISTRY_PATH of the runs (HKLM).</summary>
        public string MachineRegistryDir { get; }
        /// <summary>The folder the host installation is laid out under.</summary>
        public string Root { get; }
        /// <summary>The older installed release (R24.0).</summary>
        public Release Older { get; }
        /// <summary>The newer installed release (R25.0).</summary>
        public Release Newer { get; }
        /// <summary>The ValraTro.exe the runs start; the built one unless a test sets another.</summary>
        public string Program { get; set; } = FindProgram();

        /// <summary>Makes the scratch folder and lays out the host installation in it.</summary>
        public HostFixture() : this(true)
        {
        }

        /// <summary>Makes the scratch folder; lays out the host installation in it when <paramref name="install"/> is set.</summary>
        public HostFixture(bool install)
        {
            Dir = Path.Combine(Path.GetTempPath(), "valratro-" + Guid.NewGuid().ToString("N"));
            Home = Path.Combine(Dir, "home");
            MachineRegistryDir = Path.Combine(Dir, "machine");
            Root = Path.Combine(Dir, "root");
            Directory.CreateDirectory(Home);
            Directory.CreateDirectory(MachineRegistryDir);
            var layout = new HostLayout(Root);
            Older = layout.Older;
            Newer = layout.Newer;
            if (!install)
                return;
            var result = Start(Path.Combine(AssemblyDir, "HostInstall.exe"), null, Root);
            if (result.ExitCode != 0)
            {
                Dispose();
                throw new InvalidOperationException("HostInstall failed: " + result.Output);
            }
        }

        /// <summary>Runs ValraTro.exe with <paramref name="args"/>; returns its exit code and stdout+stderr.</summary>
        public (int ExitCode, string Output) Run(params string[] args)
        {
            return Run(null, args);
        }

        /// <summary>
        /// Runs ValraTro.exe with extra environment variables; a null or empty value removes the variable
        /// (ValraTro_SuppressMC3=1 is set unless so removed).
        /// </summary>
        public (int ExitCode, string Output) Run(IDictionary<string, string> env, params string[] args)
        {
            return Start(Program, env, args);
        }

        (int ExitCode, string Output) Start(string exe, IDictionary<string, string> env, params string[] args)
        {
            var info = new ProcessStartInfo("mono")
            {
                Arguments = string.Join(" ", new[] { exe }.Concat(args).Select(Quote)),
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = MachineRegistryDir;
            info.EnvironmentVariables["ValraTro_SuppressMC3"] = "1";
            foreach (var pair in env ?? new Dictionary<string, string>())
            {
                if (string.IsNullOrEmpty(pair.Value))
                    info.EnvironmentVariables.Remove(pair.Key);
                else
                    info.EnvironmentVariables[pair.Key] = pair.Value;
            }
            var output = new StringBuilder();
            DataReceivedEventHandler append = (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            using (var process = new Process { StartInfo = info })
            {
                process.OutputDataReceived += append;
                process.ErrorDataReceived += append;
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                if (!process.WaitForExit((int)Timeout.TotalMilliseconds))
                {
                    process.Kill();
                    throw new TimeoutException(exe + " did not end in " + Timeout + ": " + output);
                }
                process.WaitForExit();
                lock (output)
                    return (process.ExitCode, output.ToString());
            }
        }

        static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        // The test assembly's own folder (the runner may run a shadow copy elsewhere).
        static string AssemblyDir => Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

        /// <summary>ValraTro.exe of src/bin/Release/net48 (beside its native library and data), else the one beside the tests.</summary>
        static string FindProgram()
        {
            for (var dir = new DirectoryInfo(AssemblyDir); dir != null; dir = dir.Parent)
            {
                string exe = Path.Combine(dir.FullName, "src", "bin", "Release", "net48", "ValraTro.exe");
                if (File.Exists(exe))
                    return exe;
            }
            return Path.Combine(AssemblyDir, "ValraTro.exe");
        }

        /// <summary>Reads a value of the scratch registry: string, int (DWORD), long, byte[] or string[]; null when absent.</summary>
        public object ReadValue(RegistryHive hive, string key, string name)
        {
            var element = FindValue(hive, key, name);
            if (element == null)
                return null;
            switch ((string)element.Attribute("type"))
            {
                case "int": return int.Parse(element.Value);
                case "qword": return long.Parse(element.Value);
                case "bytearray": return Convert.FromBase64String(element.Value);
                case "string-array": return element.Elements("string").Select(e => e.Value).ToArray();
                default: return element.Value;
            }
        }

        /// <summary>Whether a key exists in the scratch registry.</summary>
        public bool KeyExists(RegistryHive hive, string key)
        {
            return Directory.Exists(KeyDir(hive, key));
        }

        /// <summary>Removes a value from the scratch registry, if there.</summary>
        public void DeleteValue(RegistryHive hive, string key, string name)
        {
            var element = FindValue(hive, key, name);
            if (element == null)
                return;
            var doc = element.Document;
            element.Remove();
            File.WriteAllText(ValuesFile(hive, key), doc.Root.ToString());
        }

        /// <summary>Sets a string value in the scratch registry, making the key when missing.</summary>
        public void SetValue(RegistryHive hive, string key, string name, string value)
        {
            Directory.CreateDirectory(KeyDir(hive, key));
            string file = ValuesFile(hive, key);
            var doc = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("values"));
            doc.Root.Elements("value")
                .Where(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)).Remove();
            doc.Root.Add(new XElement("value", new XAttribute("name", name), new XAttribute("type", "string"), value));
            File.WriteAllText(file, doc.Root.ToString());
        }

        /// <summary>Removes a key and its sub-keys from the scratch registry, if there.</summary>
        public void DeleteKey(RegistryHive hive, string key)
        {
            if (KeyExists(hive, key))
                Directory.Delete(KeyDir(hive, key), true);
        }

        XElement FindValue(RegistryHive hive, string key, string name)
        {
            string file = ValuesFile(hive, key);
            if (!File.Exists(file))
                return null;
            return XDocument.Load(file).Root.Elements("value")
                .FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        string ValuesFile(RegistryHive hive, string key)
        {
            return Path.Combine(KeyDir(hive, key), "values.xml");
        }

        // Mono keeps a key as a folder, its name lower-cased, with its values in values.xml.
        string KeyDir(RegistryHive hive, string key)
        {
            string dir = hive == RegistryHive.LocalMachine
                ? Path.Combine(MachineRegistryDir, "LocalMachine")
                : hive == RegistryHive.CurrentUser
                    ? Path.Combine(Home, ".mono", "registry", "CurrentUser")
                    : throw new ArgumentException("only HKCU and HKLM are laid out", nameof(hive));
            foreach (string part in key.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                dir = Path.Combine(dir, part.ToLowerInvariant());
            return dir;
        }

        /// <summary>Deletes the scratch folder.</summary>
        public void Dispose()
        {
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
