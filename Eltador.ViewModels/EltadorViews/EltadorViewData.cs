using Eltador.EltadorSettings;

namespace Eltador.ViewModels.EltadorViews;

/// <summary>What the renderer keeps of a host view: favourite, and the visual preset (by id) and light preset (by name) it is linked to.</summary>
public sealed record EltadorViewData(string ViewName, bool IsFavorite = false, PresetSettingsSource? VisualPreset = null, string? LightPreset = null);
