/// <summary>
/// Holds source-control and version facts as compile-time constants in nested classes, so callers
/// read branch, commit and version parts with no runtime lookup or shared state.
/// </summary>
class ThisAssembly
{
	public ThisAssembly ()
	{
	}

	public class Git
	{
		/// <summary>
		/// Const values are copied into any assembly that compiles against them, so such callers
		/// keep old values until rebuilt.
		/// </summary>
		public const bool IsDirty = false;
		/// <summary>
		/// Holds the same value as IsDirty, written as text.
		/// </summary>
		public const string IsDirtyString = "false";
		public const string Branch = "release-4.1.0-sr1";
		public const string Commit = "daeb45b1";
		public const string Sha = "daeb45b158b83facf5550957cb19b19665fabedc";
		public const string Commits = "287";
		public const string Tag = "release-4.1.0-sr1";
		public const string BaseTag = "release-4.1.0-sr1";
		public class BaseVersion
		{
			public const string Major = "4";
			public const string Minor = "1";
			public const string Patch = "0";
		}
		public class SemVer
		{
			public const string Major = "4";
			public const string Minor = "1";
			/// <summary>
			/// Matches Commits (287), while BaseVersion.Patch stays 0.
			/// </summary>
			public const string Patch = "287";
			public const string Label = "";
			public const string DashLabel = "";
			public const string Source = "File";
		}
	}
}
