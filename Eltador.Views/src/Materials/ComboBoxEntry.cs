namespace Eltador.Views.Materials;

/// <summary>
/// Represents the model of one of the combo box entries of the BRDF model UI selection combo box.
/// </summary>
/// <param name="LocalizedText">The localized text to display in the combo box.</param>
/// <param name="Value">The value represented by this entry.</param>
/// <param name="ClickTrackingId">The click tracking ID used when this entry is selected.</param>
public sealed record ComboBoxEntry(string LocalizedText, object? Value, string ClickTrackingId);
