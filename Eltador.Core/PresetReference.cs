namespace Eltador.EltadorSettings;

/// <summary>A visual-settings preset by its id, with the name it had when referenced.</summary>
public readonly record struct PresetReference(Guid Id, string Name);

/// <summary>Where a view's settings come from: the preset it is linked to.</summary>
public sealed record PresetSettingsSource(Guid Identifier, string Name);
