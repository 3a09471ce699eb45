/*
 * Launches the Host stub as a separate dotnet process that uses a fresh temp data folder, feeds it
 * a script of commands on standard input, and returns everything it wrote to standard output.
 * DataHome prepares that folder before a run. It creates the Chronometer subfolder, can write a
 * version-tracking line so the run counts as a repeat launch of this build, and writes a settings
 * file, by default the JSON from Settings. Tests may call Run several times on one folder, so
 * files saved by one run are read by the next, and ReadFile inspects what the host left behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Chronometer;

namespace Chronometer.Tests
{
    /// <summary>
    /// Runs the console phone (stubs/Host) with its own data folder and a script of commands.
    /// </summary>
    static class HostProcess
    {
        /// <summary>
        /// The App assembly's informational version; together with Build it fills
        /// versiontracking.txt and appears in the update alert that the launch tests expect.
        /// </summary>
        public static string Version => typeof(App).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;

        /// <summary>
        /// First throws if the assembly has no AssemblyMetadata entry keyed "Build".
        /// </summary>
        public static string Build => typeof(App).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "Build").Value;

        /// <summary>
        /// A data folder; launched: this build has run before; settings: the settings file's text.
        /// </summary>
        public static string DataHome(bool launched = true, string settings = null)
        {
            var home = Directory.CreateTempSubdirectory("chronometer-").FullName;
            Directory.CreateDirectory(Path.Combine(home, "Chronometer"));
            // With launched false no version file is written, which gives the welcome alert in the
            // launch tests.
            if (launched)
            {
                File.WriteAllText(Path.Combine(home, "Chronometer", "versiontracking.txt"), $"{Version} {Build}\n");
            }
            // A null settings argument falls back to the default JSON, while an empty string is
            // written as is and leaves an empty settings file.
            File.WriteAllText(Path.Combine(home, "Chronometer", "chronofitness_settings.json"), settings ?? Settings());
            return home;
        }

        /// <summary>
        /// Only countdown.enabled and executions vary; the countdown length stays 4 seconds.
        /// </summary>
        public static string Settings(bool countdown = false, int executions = 1) =>
            "{\"countdown\":{\"enabled\":" + (countdown ? "true" : "false") + ",\"seconds\":4},\"vocal_instructions\":{\"enabled\":true}," +
            "\"clock\":{\"visible\":true},\"rounds_counter\":{\"enable\":false,\"dont_show_help_again\":false},\"timer\":{\"ticks\":0}," +
            "\"intervals\":{\"working_time\":0,\"resting_time\":0,\"rounds_number\":0,\"rounds_upordown\":{},\"intervals_option\":null}," +
            "\"executions\":" + executions + ",\"already_rated\":false,\"hide_share_dialog\":false}";

        public static string ReadFile(string home, string name) => File.ReadAllText(Path.Combine(home, "Chronometer", name));

        /// <summary>
        /// Gives the host the commands, one a line, and returns all it printed.
        /// </summary>
        public static string Run(string home, string commands, string platform = null)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            if (platform != null)
            {
                start.ArgumentList.Add(platform);
            }
            // Each run gets its own data folder through XDG_DATA_HOME.
            start.Environment["XDG_DATA_HOME"] = home;
            using (var host = Process.Start(start))
            {
                // Reading starts before the script is written, so a host that fills its output
                // pipe cannot stall while input is still being sent.
                var output = host.StandardOutput.ReadToEndAsync();
                // Carriage returns are dropped and the script is trimmed, so a CRLF verbatim
                // script becomes newline-separated commands ending in exactly one newline.
                host.StandardInput.Write(commands.Replace("\r", "").Trim() + "\n");
                host.StandardInput.Close();
                // Waits up to 120 seconds and kills a host that is still running; the output then
                // holds whatever it printed before that.
                if (!host.WaitForExit(120000))
                {
                    host.Kill();
                }
                return output.Result;
            }
        }
    }
}
