/*
 * One row of the presets list, tracking its name and its rename state. A rename runs from
 * BeginRenaming to EndRenaming or Reset, and holds a modification operation open on the panel for
 * that time. Each real change of Name is validated against the panel's other presets. Errors are
 * reported for Name only through INotifyDataErrorInfo.
 */
using System.Collections;
using System.ComponentModel;
using Eltador.Localization;

namespace Eltador.ViewModels.Presets;

/// <summary>One visual-settings preset in the list; its name is checked while it is edited (not empty, not another preset's).</summary>
public class PresetViewModel(Guid id, PresetsPanelViewModel panelViewModel) : ObservableObject, INotifyDataErrorInfo
{
    private string _name = string.Empty;
    /// <summary>
    /// The name Reset restores. BeginRenaming and SetStoredName set it.
    /// </summary>
    private string _savedName = string.Empty;
    private string? _error;
    private bool _isRenaming;

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public Guid Id { get; } = id;

    public PresetsPanelViewModel PanelViewModel { get; } = panelViewModel;

    public string Name
    {
        get => _name;
        set
        {
            if (SetProperty(ref _name, value))
            {
                // Validation runs only when the value actually changes.
                Validate();
            }
        }
    }

    /// <summary>While a preset is renamed or created, the other presets are not editable.</summary>
    public bool EditingIsEnabled => !PanelViewModel.PresetModificationOperationInProgress || _isRenaming;

    public bool HasErrors => _error is not null;

    /// <summary>
    /// The one error belongs to Name, and is also returned when the whole object is asked (null or
    /// empty property name).
    /// </summary>
    public IEnumerable GetErrors(string? propertyName) =>
        _error is not null && (string.IsNullOrEmpty(propertyName) || propertyName == nameof(Name)) ? new[] { _error } : Array.Empty<string>();

    public void BeginRenaming()
    {
        _savedName = _name;
        _isRenaming = true;
        // This increments the panel counter, which disables editing of the other presets.
        // EndRenaming must follow to decrement it.
        PanelViewModel.BeginPresetModificationOperation();
    }

    public void EndRenaming()
    {
        _isRenaming = false;
        PanelViewModel.EndPresetModificationOperation();
    }

    /// <summary>Drops an unfinished rename: the name it had comes back.</summary>
    public void Reset()
    {
        if (_isRenaming)
        {
            // Setting the name through the property validates it again, so an error shown during
            // the rename is cleared when it no longer applies.
            Name = _savedName;
            EndRenaming();
        }
    }

    internal void SetStoredName(string name)
    {
        // Both the saved name and the current name are set, so a later Reset comes back to this
        // name rather than to an older one.
        _savedName = name;
        Name = name;
    }

    internal void RaiseEditingIsEnabledChanged() => RaisePropertyChanged(nameof(EditingIsEnabled));

    private void Validate()
    {
        // A blank or whitespace name gives the empty-name error. Otherwise the trimmed name is
        // checked against the other presets, leaving out this preset's own id.
        string? error = string.IsNullOrWhiteSpace(_name)
            ? VisualSettings.Preset_NameEmpty_Error
            : PanelViewModel.IsNameTaken(_name.Trim(), Id) ? VisualSettings.Preset_NameTaken_Error : null;
        // ErrorsChanged and HasErrors are raised only when the error text differs from the last
        // one.
        if (error == _error)
        {
            return;
        }
        _error = error;
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Name)));
        RaisePropertyChanged(nameof(HasErrors));
    }
}
