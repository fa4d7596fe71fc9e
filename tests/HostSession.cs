using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace ArcGisProConnect.Tests
{
    /// <summary>
    /// Runs the example host (stubs/ArcGISPro) as its own process, with an app data folder of its
    /// own, feeds it commands and gives back what it printed.
    /// </summary>
    internal sealed class HostSession : IDisposable
    {
        /// <summary>
        /// Settings that keep the automatic update check from reaching out of this machine.
        /// </summary>
        public const string NoUpdateCheck = "<CheckUpdates>false</CheckUpdates>";

        /// <summary>
        /// Opens the viewer at a spot and accepts the licence, as a user does on first use.
        /// </summary>
        public static readonly string[] Open = { "open -0.1276 51.5072", "press Accept" };

        /// <summary>
        /// Opens the viewer and logs in without remember-me.
        /// </summary>
        public static readonly string[] Login = { "open -0.1276 51.5072", "press Accept", "page login alice secret false" };

        /// <param name="settings">The elements of the saved settings file.</param>
        public HostSession(string settings = NoUpdateCheck)
        {
            Home = Path.Combine(Path.GetTempPath(), "cyvirel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            File.WriteAllText(SettingsFile, "<Settings>" + settings + "</Settings>");
        }

        public string Home { get; }

        public string AppData => Path.Combine(Home, ".config", "CyviRel");

        public string SettingsFile => Path.Combine(AppData, "Settings.xml");

        /// <summary>
        /// The user's locale, as LANG names it; the machine's when null.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Runs the host over these commands, then the extra ones, until it exits. Xvfb now and
        /// then refuses a connection while many windows open at once; the host then ends before
        /// it starts the add-in, and is started again.
        /// </summary>
        public string Run(string[] commands, params string[] more)
        {
            string output = RunOnce(commands, more);
            for (int tries = 1; tries < 3 && output.Contains("Could not open display"); tries++)
            {
                output = RunOnce(commands, more);
            }

            return output;
        }

        private string RunOnce(string[] commands, string[] more)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ArcGISPro.exe") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.EnvironmentVariables["HOME"] = Home;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
            if (Language != null)
            {
                start.EnvironmentVariables["LANG"] = Language;
                start.EnvironmentVariables["LC_ALL"] = Language;
            }

            using (var process = Process.Start(start))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> errors = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(string.Join("\n", commands) + "\n" + string.Join("\n", more) + "\n");
                process.StandardInput.Close();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("The host did not end: " + output.Result);
                }

                return output.Result + errors.Result;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Home, true);
        }
    }

    /// <summary>
    /// Points the app data folder of this test process at a folder of its own, before any add-in
    /// code in the process writes its log or settings there.
    /// </summary>
    internal static class TestAppData
    {
        static TestAppData()
        {
            Folder = Path.Combine(Path.GetTempPath(), "cyvirel-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }

        public static string Folder { get; }
    }
}
