using Eltador.EltadorSettings;

namespace Eltador.ViewModels.EltadorViews;

/// <summary>What the renderer keeps of a host view: favourite, and the visual and light presets it is linked to.</summary>
public sealed record EltadorViewData(string ViewName, bool IsFavorite = false, PresetSettingsSource? VisualPreset = null, Guid? LightPreset = null);
