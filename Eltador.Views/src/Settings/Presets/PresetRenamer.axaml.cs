/*
 * Lets the user rename a preset by switching between a read-only name block and an edit grid.
 * BeginRenaming shows the edit box. The Enter and Tab keys and the confirm button lead to
 * ConcludeRenaming, while Escape and the cancel button lead to AbortRenaming. The _duplicateId
 * field links a rename to the duplication that began it, so cancelling can remove the duplicate. A
 * confirmed name leaves the control through ConfirmRenamePresetCommand.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using Eltador.Localization;
using Eltador.ViewModels.Presets;
using JetBrains.Annotations;

namespace Eltador.Views.Settings.Presets;

/// <summary>
/// This class is a view which describes the control for preset naming/renaming.
/// </summary>
[MustDisposeResource(false)]
public partial class PresetRenamer : UserControl
{
    /// <summary>
    /// Command raised when the new name of a preset is confirmed.
    /// </summary>
    public static readonly RoutedCommand ConfirmRenamePresetCommand = new RoutedCommand("ConfirmRenamePreset");

    /// <summary>
    /// Gets the viewmodel associated with this control.
    /// </summary>
    public PresetViewModel ViewModel => (PresetViewModel) DataContext!;

    /// <summary>
    /// Initializes a new instance of the <see cref="PresetRenamer"/> class.
    /// </summary>
    public PresetRenamer()
    {
        InitializeComponent();
    }

    private void Rename_Click(object sender, PointerPressedEventArgs e)
    {
        BeginRenaming();
    }

    /// <inheritdoc />
    protected override void OnKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
            case Key.Tab:
                ConcludeRenaming();
                e.Handled = true;
                break;

            case Key.Escape:
                AbortRenaming();
                e.Handled = true;
                break;

            default:
                // Only unhandled keys reach the base class, so normal typing keeps its default
                // handling.
                base.OnKeyDown(e);
                break;
        }
    }

    /// <summary>
    /// Set by BeginRenaming and cleared by both ConcludeRenaming and AbortRenaming.
    /// </summary>
    private Guid? _duplicateId;

    /// <summary>
    /// Initiates the renaming of the preset.
    /// </summary>
    /// <param name="duplicatedId">
    /// The id of the preset that was duplicated, to undo the duplication if the renaming is aborted.
    /// </param>
    public void BeginRenaming(Guid? duplicatedId = null)
    {
        _duplicateId = duplicatedId;
        ViewModel.BeginRenaming();

        RenameGrid.IsVisible = true;
        NameBlock.IsVisible = false;

        // Focusing and selecting are posted at Input priority so they run after the visibility
        // change, letting the newly shown box take focus.
        Dispatcher.UIThread.Post(() =>
                {
                    RenameBox.Focus();
                    RenameBox.SelectAll();
                },
                DispatcherPriority.Input);
    }

    private void ConcludeRenaming()
    {
        // If validation errors are present, the edit box stays open and nothing is sent.
        if (!DataValidationErrors.GetHasErrors(RenameBox))
        {
            ViewModel.EndRenaming();
            // The sent name is trimmed, so "  Draft " is sent as "Draft".
            ConfirmRenamePresetCommand.Execute(new PresetReference(ViewModel.Id, RenameBox.Text.Trim()), this);
            HideRenameBox();
        }

        _duplicateId = null;
    }

    private void AbortRenaming()
    {
        HideRenameBox();

        ViewModel.Reset();

        // Only a rename that began with a duplicated id removes that preset on cancel.
        if (_duplicateId != null)
        {
            ViewModel.PanelViewModel.DeletePresetAsync(_duplicateId.Value);
            _duplicateId = null;
        }
    }

    private void HideRenameBox()
    {
        RenameGrid.IsVisible = false;
        NameBlock.IsVisible = true;
    }

    private void ConfirmRename_OnClick(object sender, RoutedEventArgs e)
    {
        ConcludeRenaming();
        e.Handled = true;
    }

    private void CancelRename_OnClick(object sender, RoutedEventArgs e)
    {
        AbortRenaming();
        e.Handled = true;
    }

    private void MeatballMenuIcon_Click(object sender, PointerPressedEventArgs e)
    {
        // Opens the menu at the pointer position and marks this preset as the panel's selected
        // one.
        PresetContextMenu.PlacementTarget = NameBlock;
        PresetContextMenu.Placement = PlacementMode.Pointer;
        PresetContextMenu.Open();
        ViewModel.PanelViewModel.SelectedPreset = ViewModel;

        e.Handled = true;
    }
    
    /// <summary>
    /// Compares a preset view model on the left with a plain string on the right, ignoring case and
    /// surrounding spaces, so a preset named "Draft " equals "draft". A null on either side gives
    /// false, and hashing throws.
    /// </summary>
    public class PresetComparer : System.Collections.IEqualityComparer
    {
        public bool Equals(object? x, object? y)
        {
            if (x == null || y == null)
                return false;
            PresetViewModel preset1 = (PresetViewModel)x;
            string name2 = (string)y;
            return StringComparer.InvariantCultureIgnoreCase.Equals(preset1.Name?.Trim(), name2.Trim());
        }

        public int GetHashCode(object obj) => throw new NotSupportedException();
    }
}
