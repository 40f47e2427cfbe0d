namespace Eltador.EltadorSettings;

/// <summary>Whether a value may be set, with the reason when it may not.</summary>
public partial class ValidationResult(bool isValid, string? errorContent)
{
    public static ValidationResult ValidResult { get; } = new(true, null);

    public bool IsValid { get; } = isValid;

    public string? ErrorContent { get; } = errorContent;
}
