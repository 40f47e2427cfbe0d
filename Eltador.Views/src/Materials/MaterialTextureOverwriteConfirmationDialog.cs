/*
 * Asks the user to confirm overwriting a texture file, showing its file name and a link that opens
 * its folder. The path given to ShowDialogAsync becomes the DataContext, which Filename and the
 * link both read.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Extensions;
using Eltador.Execution;
using Eltador.Localization;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Eltador.Views.Materials;

public partial class MaterialTextureOverwriteConfirmationDialog : DialogWindow
{
    private readonly IProcessProvider _processProvider;

    public string Filename
    {
        get
        {
            if (string.IsNullOrEmpty(Filepath))
            {
                return string.Empty;
            }
            return Path.GetFileName(Filepath);
        }
    }

    private string? Filepath => (string?)DataContext;

    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public MaterialTextureOverwriteConfirmationDialog()
    {
        // The process provider is resolved from the current Avalonia context because this
        // parameterless constructor receives no arguments.
        AvaloniaContext.Current.Resolve(out _processProvider!);
        InitializeComponent();
    }

    internal async Task<bool> ShowDialogAsync(string filepath, Window owner)
    {
        DataContext = filepath;
        // Closing the window without pressing a button yields null, which is treated as false,
        // meaning do not overwrite.
        return await ShowDialog<bool?>(owner) ?? false;
    }

    private void OverwriteButton_OnClick(object? sender, RoutedEventArgs e)
    {
        Close(true);
    }

    private void CancelButton_OnClick(object? sender, RoutedEventArgs e)
    {
        Close(false);
    }

    private void Hyperlink_OnClick(object? sender, RoutedEventArgs e)
    {
        if (!string.IsNullOrEmpty(Filepath))
        {
            try
            {
                // Opens the file's containing folder; any failure to start the process is
                // swallowed so the dialog stays usable.
                _processProvider.Start(Path.GetDirectoryName(Filepath));
            }
            catch
            {
                // Do nothing
            }
        }
    }
}
