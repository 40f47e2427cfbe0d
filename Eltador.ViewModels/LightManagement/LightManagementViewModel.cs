using System.Collections.ObjectModel;

namespace Eltador.ViewModels.LightManagement;

/// <summary>
/// The light manager panel: the presets, the entry of the CAD's values, and the lights as the active
/// preset (or the CAD) gives them. The CAD's values are read-only; a preset's lights can be edited.
/// </summary>
public class LightManagementViewModel : ObservableObject
{
    private readonly ILightManagement _lightManagement;
    private LightPresetViewModel? _selectedPreset;
    private bool _isPresetActive;

    public LightManagementViewModel(ILightManagement lightManagement)
    {
        _lightManagement = lightManagement;
        CadDefaults = [new LightPresetViewModel(this, null, Localization.LightManagement.CadDefaults_Title)];
        foreach (var preset in lightManagement.Presets)
        {
            Presets.Add(new LightPresetViewModel(this, preset, preset.Name));
        }
        _selectedPreset = Presets.FirstOrDefault(p => p.Preset == lightManagement.ActivePreset) ?? Presets.FirstOrDefault();
        _isPresetActive = lightManagement.ActivePreset is not null;
        RefreshLights();
        // The editor writes into the preset through the service: the list follows its changes.
        lightManagement.Changed += WeakEventHandler.Build((_, _) => RefreshLights(), this, h => lightManagement.Changed -= h);
    }

    public ObservableCollection<LightPresetViewModel> Presets { get; } = new();

    /// <summary>The one entry that stands for the CAD's values.</summary>
    public IReadOnlyList<LightPresetViewModel> CadDefaults { get; }

    public ObservableCollection<LightViewModel> Lights { get; } = new();

    /// <summary>The lights picked in the list, which the editor edits together.</summary>
    public ObservableCollection<LightViewModel> SelectedLights { get; } = new();

    /// <summary>The preset chosen in the list; choosing one applies it.</summary>
    public LightPresetViewModel? SelectedPreset
    {
        get => _selectedPreset;
        set
        {
            if (value?.Preset is null || !SetProperty(ref _selectedPreset, value))
            {
                return;
            }
            IsPresetActive = true;
            _lightManagement.ApplyPreset(value.Preset);
            RefreshLights();
        }
    }

    /// <summary>Whether a preset is applied (the preset toggle); off shows the CAD's values. Turning it on without a preset makes one.</summary>
    public bool IsPresetActive
    {
        get => _isPresetActive;
        set
        {
            if (!SetProperty(ref _isPresetActive, value))
            {
                return;
            }
            if (value)
            {
                if (SelectedPreset?.Preset is null)
                {
                    AddNewPreset();
                }
                else
                {
                    _lightManagement.ApplyPreset(SelectedPreset.Preset);
                }
            }
            else
            {
                _lightManagement.ApplyDefaults();
            }
            RaisePropertyChanged(nameof(IsReadOnly));
            RaisePropertyChanged(nameof(IsLightSelectionEnabled));
            RefreshLights();
        }
    }

    /// <summary>The CAD's values are shown and can't be edited here.</summary>
    public bool IsReadOnly => !IsPresetActive;

    public bool IsLightSelectionEnabled => !IsReadOnly && Lights.Count > 1;

    /// <summary>A preset made but not saved under a name yet.</summary>
    public bool HasTemporaryPreset => Presets.Any(p => p.IsNew);

    internal void DuplicatePreset(LightPresetViewModel source)
    {
        var copy = _lightManagement.AddPreset(NextPresetName(), source.Preset);
        AddPresetEntry(copy, isNew: true);
    }

    internal void RenamePreset(LightPresetViewModel entry, string name)
    {
        if (entry.Preset is not null)
        {
            _lightManagement.RenamePreset(entry.Preset, name);
        }
        RaisePropertyChanged(nameof(HasTemporaryPreset));
    }

    internal void ResetPreset(LightPresetViewModel entry)
    {
        if (entry.Preset is not null)
        {
            _lightManagement.ResetPreset(entry.Preset);
            entry.Refresh();
            RefreshLights();
        }
    }

    internal void DeletePreset(LightPresetViewModel entry)
    {
        if (entry.Preset is null)
        {
            return;
        }
        _lightManagement.DeletePreset(entry.Preset);
        Presets.Remove(entry);
        if (_selectedPreset == entry)
        {
            _selectedPreset = Presets.FirstOrDefault();
            RaisePropertyChanged(nameof(SelectedPreset));
            if (_selectedPreset?.Preset is { } next && IsPresetActive)
            {
                _lightManagement.ApplyPreset(next);
            }
            else
            {
                IsPresetActive = false;
            }
        }
        RaisePropertyChanged(nameof(HasTemporaryPreset));
        RefreshLights();
    }

    /// <summary>Writes edited lights into the active preset.</summary>
    internal void WriteLights(IEnumerable<LightState> lights)
    {
        _lightManagement.SetLights(lights);
        SelectedPreset?.Refresh();
    }

    private void AddNewPreset() => AddPresetEntry(_lightManagement.AddPreset(NextPresetName()), isNew: true);

    private void AddPresetEntry(LightPreset preset, bool isNew)
    {
        var entry = new LightPresetViewModel(this, preset, preset.Name, isNew);
        Presets.Add(entry);
        _selectedPreset = entry;
        RaisePropertyChanged(nameof(SelectedPreset));
        RaisePropertyChanged(nameof(HasTemporaryPreset));
        if (IsPresetActive)
        {
            _lightManagement.ApplyPreset(preset);
        }
        RefreshLights();
    }

    private string NextPresetName()
    {
        var n = Presets.Count + 1;
        while (Presets.Any(p => p.Name == string.Format(Localization.LightManagement.NewPreset_Name, n)))
        {
            n++;
        }
        return string.Format(Localization.LightManagement.NewPreset_Name, n);
    }

    private void RefreshLights()
    {
        // The picks go first, so the list tells their end (the edit command asks again).
        SelectedLights.Clear();
        Lights.Clear();
        foreach (var light in _lightManagement.CurrentLights)
        {
            Lights.Add(new LightViewModel(light, IsReadOnly ? null : state => WriteLights([state])));
        }
        RaisePropertyChanged(nameof(IsLightSelectionEnabled));
    }
}
