using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace UninstallDrivers.Tests
{
    /// <summary>
    /// A stand-in Windows of one test's own (TEMP, systemroot, MONO_REGISTRY_PATH), and the start
    /// script run on it as a user runs it.
    /// </summary>
    public class StandInWindows
    {
        public readonly string Temp;
        public readonly string SystemRoot;
        public readonly string Registry;
        public string Output = "";

        public StandInWindows()
        {
            string root = NewFolder();
            Temp = Path.Combine(root, "temp");
            SystemRoot = Path.Combine(root, "windows");
            Registry = Path.Combine(root, "registry");
            Directory.CreateDirectory(Temp);
            Directory.CreateDirectory(Path.Combine(SystemRoot, "INF"));
        }

        public string Log
        {
            get { return ReadOrEmpty(Path.Combine(Temp, "uninstall.log")); }
        }

        public string CmdLog
        {
            get { return ReadOrEmpty(Path.Combine(Temp, "cmd.log")); }
        }

        /// <summary>
        /// Writes a file under the stand-in Windows folder, e.g. "INF\oem1.inf".
        /// </summary>
        public void Write(string relativePath, string text)
        {
            string path = Path.Combine(SystemRoot, relativePath.Replace('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// TcUpdateState under HKLM\SYSTEM\ControlSet001\Services\t62m\Parameters, as Mono keeps it.
        /// </summary>
        public void SetUpdateState(string type, string value)
        {
            string key = Path.Combine(Registry, "LocalMachine", "system", "controlset001",
                                      "services", "t62m", "parameters");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"),
                "<values><value name=\"TcUpdateState\" type=\"" + type + "\">" + value
                + "</value></values>");
        }

        /// <summary>
        /// Runs the start script with the arguments and returns its exit code as the shell gives
        /// it (-4 comes back as 252).
        /// </summary>
        public int Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("bash",
                "\"" + StartScript() + "\" " + string.Join(" ", args));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["TEMP"] = Temp;
            start.EnvironmentVariables["systemroot"] = SystemRoot;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            using (Process process = Process.Start(start))
            {
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Waits for the exit line of the copy that the program started in %TEMP%, after the
        /// first process's own, and returns its code.
        /// </summary>
        public int CopyExitCode()
        {
            for (int i = 0; i < 600; i++)
            {
                MatchCollection exits = Regex.Matches(Log, @"Exit uninstaller with code -> (-?\d+)");
                if (exits.Count > 1)
                {
                    return int.Parse(exits[1].Groups[1].Value);
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("The copy in TEMP wrote no exit line:\n" + Log);
        }

        /// <summary>
        /// Starts a copy of sleep under the given process name.
        /// </summary>
        public static Process StartProcessNamed(string name)
        {
            string path = Path.Combine(NewFolder(), name);
            File.Copy("/bin/sleep", path);
            ProcessStartInfo start = new ProcessStartInfo(path, "120");
            start.UseShellExecute = false;
            return Process.Start(start);
        }

        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "uninstalldrivers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        private static string StartScript()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "run.sh")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return Path.Combine(dir, "run.sh");
        }

        private static string ReadOrEmpty(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
