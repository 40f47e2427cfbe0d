/*
 * Plain holder pairing an optional setting name with an optional file path.
 */
namespace Eltador.Views.Settings
{
	public class ExportSettingsError
	{
		public string? Setting { get; set; }
		public string? FilePath { get; set; }
	}
}
