/*
 * Names each supported host release with a fixed number and maps every release except UNKNOWN to
 * its year label. Lookups go through the dictionary, so a release missing from it cannot be turned
 * into a label.
 */
using System;
using System.Collections.Generic;

namespace Eltador.Revit.Plugin
{
	/// <summary>
	/// Members carry explicit numbers, so renumbering one changes what previously serialized values
	/// mean.
	/// </summary>
	[Serializable]
	public enum RevitVersion
	{
		UNKNOWN = 0,
		REVIT2014 = 1,
		REVIT2015 = 2,
		REVIT2016 = 3,
		REVIT2017 = 4,
		REVIT2017_1 = 5,
		REVIT2018 = 6,
		REVIT2019 = 7,
		REVIT2020 = 8,
		REVIT2021 = 9,
		REVIT2022 = 10,
		REVIT2023 = 11,
		REVIT2024 = 12,
		REVIT2025 = 13,
		REVIT2026 = 14
	}

	/// <summary>
	/// Contains the version names of the supported revit versions.
	/// </summary>
	internal static class RevitVersionMap
	{
		/// <summary>
		/// REVIT2017 and REVIT2017_1 both map to "2017", so a label does not identify a single
		/// release.
		/// </summary>
		public static readonly Dictionary<RevitVersion, string> VersionStrings = new Dictionary<RevitVersion, string>()
		{
			{ RevitVersion.REVIT2014, "2014" },
			{ RevitVersion.REVIT2015, "2015" },
			{ RevitVersion.REVIT2016, "2016" },
			{ RevitVersion.REVIT2017, "2017" },
			{ RevitVersion.REVIT2017_1, "2017" },
			{ RevitVersion.REVIT2018, "2018" },
			{ RevitVersion.REVIT2019, "2019" },
			{ RevitVersion.REVIT2020, "2020" },
			{ RevitVersion.REVIT2021, "2021" },
			{ RevitVersion.REVIT2022, "2022" },
			{ RevitVersion.REVIT2023, "2023" },
			{ RevitVersion.REVIT2024, "2024" },
			{ RevitVersion.REVIT2025, "2025" },
			{ RevitVersion.REVIT2026, "2026" }
		};

		internal static string GetRevitVersionAsString(RevitVersion revitVersion)
		{
			// The indexer throws KeyNotFoundException for UNKNOWN or any value absent from
			// VersionStrings.
			return VersionStrings[revitVersion];
		}
	}
}
