// Stand-in for the device's version tracking: the versions and builds launched, kept in a file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static bool tracked;

        public static bool IsFirstLaunchEver { get; private set; }

        public static bool IsFirstLaunchForCurrentVersion { get; private set; }

        public static string PreviousBuild { get; private set; }

        /// <summary>
        /// Reads the record once a process, taking the current version and build from the calling
        /// assembly, and adds them to it when they are new.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Track()
        {
            var assembly = Assembly.GetCallingAssembly();
            if (tracked)
            {
                return;
            }
            tracked = true;

            var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            var build = assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "Build")?.Value;

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), assembly.GetName().Name);
            var file = Path.Combine(folder, "versiontracking.txt");

            // One line a version, "version build", in the order they were first launched.
            var launched = new List<string[]>();
            if (File.Exists(file))
            {
                launched.AddRange(File.ReadAllLines(file).Where(l => l.Length > 0).Select(l => l.Split(' ')));
            }

            IsFirstLaunchEver = launched.Count == 0;

            var current = launched.FindIndex(l => l[0] == version);
            IsFirstLaunchForCurrentVersion = current < 0;
            if (current < 0)
            {
                launched.Add(new[] { version, build });
                current = launched.Count - 1;
                Directory.CreateDirectory(folder);
                File.WriteAllLines(file, launched.Select(l => string.Join(" ", l)));
            }

            PreviousBuild = current > 0 ? launched[current - 1][1] : null;
        }
    }
}
