/*
 * Handles removing and choosing the texture of a texture slot in the material editor. Choosing
 * opens a single-file picker that uses the slot's filter and starts in the current texture's
 * folder. It validates the chosen path, then loads the file into the slot under a cancellable
 * loading overlay on the owning window. During the load the slot can call Ask for a yes/no alpha
 * decision. Closing the window cancels the wait, and a NotSupportedException ends in the same
 * unsupported-file message.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.ExtensionMethods;
using Eltador.ViewModels.Materials.Textures;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable CS1591
namespace Eltador.Views.Materials
{
  public partial class MaterialEditor : UserControl
  {
    private async void OnTextureRemove(object? sender, RoutedEventArgs? e) => await textureSlot.ClearTextureInteractivelyAsync();

    private async void OnTextureSelect(object? sender, RoutedEventArgs? e)
    {
      textureSlot.GetFileSystemLocationOfCurrentTexture(out string location);
      string strFilter = textureSlot.GetTextureSourceSelectionFilter();
      IStorageProvider provider = TopLevel.GetTopLevel(this).StorageProvider;
      FilePickerOpenOptions filePickerOption = new()
      {
        FileTypeFilter = strFilter.GetFilePickerTypesList(),
        SuggestedStartLocation = string.IsNullOrEmpty(location) ? null : await provider.TryGetFolderFromPathAsync(location),
        AllowMultiple = false
      };

      IReadOnlyList<IStorageFile> files = await provider.OpenFilePickerAsync(filePickerOption);
      // A dismissed picker returns an empty list, so nothing is loaded and requery is not
      // triggered.
      if (files.Count == 0) return;

      string filename = files[0].TryGetLocalPath();
      IFilenameValidationResult validationResult = _textureSlotFileValidator.Validate(filename);
      // The body always returns, so any invalid result with an error status ends the handler; only
      // UnsupportedSymbolsInFilename shows a message first.
      while (!validationResult.IsValid && validationResult.FileNameErrorStatus != FileNameErrorStatus.NoError)
      {
        switch (validationResult.FileNameErrorStatus)
        {
          case FileNameErrorStatus.UnsupportedSymbolsInFilename:
            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this),
              Localization.MaterialEditor.ImageFiles_Unsupported_Title,
              Localization.MaterialEditor.Imagefiles_Unsupported_Body,
              builder => builder.WithOkButton(),
              null);
            break;
          default:
            break;
        }
        // Return because when there is an error nothing needs to be done.
        return;
      }
      try
      {
        using CancellationTokenSource cts = new();
        EltadorWindow? window = EltadorWindow.GetWindow(this);

        if (window is not null)
        {
          // The handler is removed in the finally below, so a later window close no longer touches
          // this token source.
          window.Closed += Cancel;
          ModalOperation.SetModalOperation(window, new(Localization.Miscellaneous.Generic_Loading_Name, new ProgressBar() { IsIndeterminate = true }, cts));
        }

        try
        {
          // WaitAsync ends the await as soon as the token is cancelled, even if the slot task is
          // still running; that cancellation is swallowed.
          await textureSlot.SetTextureInteractivelyAsync(filename, Ask, cts.Token).WaitAsync(cts.Token);
        }
        catch (OperationCanceledException) { }
        finally
        {
          if (window is not null)
          {
            window.Closed -= Cancel;
            ModalOperation.ClearModalOperation(window);
          }
        }

        async Task<bool> Ask()
        {
          DialogResult result = DialogResult.None;
          if (window is not null)
          {
            // The loading overlay is removed before the question and is not restored afterwards.
            ModalOperation.ClearModalOperation(window);
            result = await MessageBox.ShowAsync(window,
                 Localization.MaterialEditor.Alpha_Title,
                 Localization.MaterialEditor.Alpha_Use_Body,
                 builder => builder.WithYesButton().WithNoButton(), null);
          }
          // Without a window the result stays None, so the answer counts as No.
          return result == DialogResult.Yes;
        }

        void Cancel(object? sender, EventArgs e) => cts.Cancel();
      }
      catch (NotSupportedException)
      {
        EltadorWindow? window = EltadorWindow.GetWindow(this);
        await MessageBox.ShowAsync(window,
            Localization.MaterialEditor.ImageFiles_Unsupported_Title,
            Localization.MaterialEditor.Imagefiles_Unsupported_Body,
            builder => builder.WithOkButton(),
            null);
      }
      // Runs after a successful, cancelled or unsupported load, but not after the early returns
      // above.
      RoutedCommand.InvalidateRequerySuggested();
    }
  }
}
#pragma warning restore CS1591
