/*
 * Holds one component's name, license text, license id, component and feature flags; the four
 * strings are required at creation, and flags default to empty.
 */
namespace Eltador.Views.LicenseAcknowledgement;

public class LicenseAcknowledgementComponentEntryViewModel
{
    public required string Name { get; init; }
    public required string LicenseText { get; init; }
    public required string LicenseId { get; init; }
    public required string Component { get; init; }
    public string[] FeatureFlags { get; init; } = [];
}
