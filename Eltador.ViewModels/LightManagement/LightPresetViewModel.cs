using System.Windows.Input;

namespace Eltador.ViewModels.LightManagement;

/// <summary>A preset in the panel's list: rename (edit, then save or cancel), duplicate, reset and delete.</summary>
public class LightPresetViewModel : ObservableObject
{
    private readonly LightManagementViewModel _owner;
    private string _name;
    private bool _isEditing;
    private bool _isNew;

    public LightPresetViewModel(LightManagementViewModel owner, LightPreset? preset, string name, bool isNew = false)
    {
        _owner = owner;
        Preset = preset;
        _name = name;
        _isNew = isNew;
        _isEditing = isNew;
        EditCommand = new RelayCommand(() => IsEditing = true, () => Preset is not null && !IsEditing);
        DuplicateCommand = new RelayCommand(() => _owner.DuplicatePreset(this), () => Preset is not null);
        ResetCommand = new RelayCommand(() => _owner.ResetPreset(this), () => Preset is { Lights.Count: > 0 });
        DeleteCommand = new RelayCommand(() => _owner.DeletePreset(this), () => Preset is not null);
        SaveCommand = new RelayCommand(Save, () => !string.IsNullOrWhiteSpace(Name));
        CancelCommand = new RelayCommand(CancelEdit);
    }

    /// <summary>The preset, null for the entry of the CAD's values.</summary>
    public LightPreset? Preset { get; }

    public string Name
    {
        get => _name;
        set
        {
            if (SetProperty(ref _name, value))
            {
                ((RelayCommand)SaveCommand).RaiseCanExecuteChanged();
            }
        }
    }

    public bool IsEditing
    {
        get => _isEditing;
        private set => SetProperty(ref _isEditing, value);
    }

    /// <summary>A preset just made, not saved under a name yet.</summary>
    public bool IsNew
    {
        get => _isNew;
        private set => SetProperty(ref _isNew, value);
    }

    public ICommand EditCommand { get; }

    public ICommand DuplicateCommand { get; }

    public ICommand ResetCommand { get; }

    public ICommand DeleteCommand { get; }

    public ICommand SaveCommand { get; }

    public ICommand CancelCommand { get; }

    /// <summary>Leaves the rename: the name goes back, and a new preset is dropped.</summary>
    public void CancelEdit()
    {
        if (!IsEditing)
        {
            return;
        }
        IsEditing = false;
        if (IsNew)
        {
            _owner.DeletePreset(this);
            return;
        }
        Name = Preset?.Name ?? Name;
    }

    private void Save()
    {
        if (Preset is null || string.IsNullOrWhiteSpace(Name))
        {
            return;
        }
        Name = Name.Trim();
        _owner.RenamePreset(this, Name);
        IsEditing = false;
        IsNew = false;
    }

    /// <summary>Asks the commands to check again (the preset's values changed).</summary>
    internal void Refresh()
    {
        foreach (var command in new[] { EditCommand, DuplicateCommand, ResetCommand, DeleteCommand })
        {
            ((RelayCommand)command).RaiseCanExecuteChanged();
        }
    }
}
