namespace Eltador.Revit.Plugin
{
	public interface IRevitVersionInformation
	{
		RevitVersion RevitVersion { get; }
	}

	public class RevitVersionInformation : IRevitVersionInformation
	{
		public RevitVersionInformation()
		{
			RevitVersion = GetRevitVersion();
		}

		public RevitVersion RevitVersion { get; }

		private static RevitVersion GetRevitVersion()
		{
#if REVIT2026
			return RevitVersion.REVIT2026;
#elif REVIT2025
			return RevitVersion.REVIT2025;
#elif REVIT2024
			return RevitVersion.REVIT2024;
#elif REVIT2023
			return RevitVersion.REVIT2023;
#elif REVIT2022
			return RevitVersion.REVIT2022;
#elif REVIT2021
			return RevitVersion.REVIT2021;
#elif REVIT2020
			return RevitVersion.REVIT2020;
#elif REVIT2019
			return RevitVersion.REVIT2019;
#elif REVIT2018
			return RevitVersion.REVIT2018;
#elif REVIT2017
			return RevitVersion.REVIT2017;
#elif REVIT2016
			return RevitVersion.REVIT2016;
#elif REVIT2015
			return RevitVersion.REVIT2015;
#elif REVIT2014
			return RevitVersion.REVIT2014;
#else
			return RevitVersion.UNKNOWN;
#endif
		}
	}
}
