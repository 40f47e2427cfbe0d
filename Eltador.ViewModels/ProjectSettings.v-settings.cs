namespace Eltador.ViewModels;

public partial class ProjectSettings
{
    /// <summary>Names the switch that opens the developer tab of the general settings.</summary>
    public const string DeveloperVariable = "ELTADOR_DEVELOPER";

    public bool ShowLicenseExpirationWindow { get; set; } = true;

    public bool IsDeveloper => Environment.GetEnvironmentVariable(DeveloperVariable) == "1";
}
