using System.Reflection;

// The app's version and build, as VersionTracking reads them.
[assembly: AssemblyInformationalVersion(ThisAssembly.Git.SemVer.Major + "." + ThisAssembly.Git.SemVer.Minor + "." + ThisAssembly.Git.SemVer.Patch + ThisAssembly.Git.SemVer.DashLabel)]
[assembly: AssemblyMetadata("Build", ThisAssembly.Git.Commits)]
