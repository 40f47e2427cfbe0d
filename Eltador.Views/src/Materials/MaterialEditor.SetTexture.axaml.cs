namespace Eltador.Views.Materials;

using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Abstractions.Modifications;
using Eltador.Cad.Abstractions.Modifications.Settings.Textures;
using Eltador.CAD.Enumerations;
using Eltador.Common.Exceptions;
using Eltador.Models;
using Eltador.Models.Materials;
using Eltador.Models.Materials.Scripts;
using Eltador.Models.Settings.Textures;
using Eltador.Views.Materials.Textures;
using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Data;
using global::Avalonia.Input;
using IO = System.IO;
using Lang = Eltador.Localization.MaterialEditor;

/// <summary>
/// MaterialEditor
/// </summary>
public partial class MaterialEditor : UserControl
{
    /// <summary>
    /// An attached property for the <code>Eltador.Models.Materials.MaterialEditorViewModel.IsEditable</code> property.
    /// </summary>
    public static readonly AttachedProperty<bool> IsEditableProperty =
        AvaloniaProperty.RegisterAttached<MaterialEditor, InputElement, bool>("IsEditable");

    /// <summary>
    /// A regular expression which matches all characters that are not valid in a global resource key name.
    /// </summary>
    private static readonly Regex GlobalResourceNameFilterPattern = new(@"\W");

    /// <summary>
    /// Get the value of the <see cref="IsEditableProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="element">The element from which to read the property value.</param>
    /// <returns>The property value.</returns>
    public static bool GetIsEditable(InputElement element) => element.GetValue(IsEditableProperty);

    /// <summary>
    /// Set the value of the <see cref="IsEditableProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="element">The element on which to set the property value.</param>
    /// <param name="value">Property value.</param>
    public static void SetIsEditable(InputElement element, bool value) => element.SetValue(IsEditableProperty, value);

    /// <summary>
    /// Handles the <see cref="RoutedCommand{TTargetType,TParameterType}.CanExecute">CanExecute</see> event for the <see cref="TextureSettings.SetTextureCommand"/>.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    public void SetTexture_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        // A null parameter or a missing view model disables the command; otherwise it is available
        // only once the material data has loaded.
        if (e.Parameter == null || this.DataContext is not MaterialEditorViewModel mevm)
        {
            e.CanExecute = false;
        }
        else
        {
            e.CanExecute = mevm.DataIsLoaded;
        }
    }

    /// <summary>
    /// Handles the <see cref="RoutedCommand{TTargetType,TParameterType}.Executed">Executed</see> event for the <see cref="TextureSettings.SetTextureCommand"/>.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event arguments.</param>
    public void SetTexture_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        if (this.DataContext is not MaterialEditorViewModel mevm || e.Parameter is not Settings textureSettings)
        {
            return;
        }

        // The edited material is checked here as well as in SetTexture, so a missing selection
        // fails before any texture work starts.
        if (!mevm.TryGetEditedSetting(out ModifiedSimpleMaterialSettings? material))
        {
            throw new OperationFailedException();
        }

        this.SetTexture(textureSettings);
    }

    /// <summary>
    /// Assign the <paramref name="textureSettings"/> to the currently selected material.
    /// </summary>
    /// <param name="textureSettings">The texture settings.</param>
    /// <exception cref="OperationFailedException">Thrown when no material is selected.</exception>
    private void SetTexture(Settings textureSettings)
    {
        if (this.DataContext is not MaterialEditorViewModel mevm)
        {
            return;
        }

        // A texture file is rebased onto the view model's texture directory first, so the name and
        // file name rewritten below apply to that copy rather than to the command parameter.
        Settings? source = textureSettings switch
        {
            TextureFileSettings tf => TextureFileSettings.CreateFrom(mevm.TextureDirectory, tf),
            _ => textureSettings,
        };

        if (!mevm.TryGetEditedSetting(out ModifiedSimpleMaterialSettings? material))
        {
            throw new OperationFailedException();
        }

        // Only the last path segment of the material name is used, so directories in the name
        // never reach the texture or resource name.
        var materialName = IO.Path.GetFileName(material.Name);
        if (source is TextureFileSettings setting)
        {
            // The file name is the material's file name followed by the channel suffix, so each
            // channel of one material gets its own texture file name.
            var textureFileName = string.Concat(materialName, material.Channel.ToFileSuffix());
            source = setting with { Name = IO.Path.GetFileName(setting.Name), FileName = textureFileName };
        }
        else if (source is TextureColorSettings colorSetting)
        {
            // Colour names add an underscore before the suffix, then every non-word character
            // becomes an underscore so the result can be used as a global resource key;
            // "wall-1.mat" gives "wall_1_mat_" followed by the suffix with its own non-word
            // characters replaced.
            var unnormalizedName = string.Concat(materialName, "_", material.Channel.ToFileSuffix());
            var normalizedName = GlobalResourceNameFilterPattern.Replace(unnormalizedName, "_");
            source = colorSetting with { Name = normalizedName, };
        }

        // This is a reference comparison for classes and a value comparison for records: the
        // source is assigned only when one of the branches above produced a new instance,
        // otherwise the material keeps its current source.
        if (textureSettings != source)
        {
            material.Source = source;
        }
    }

    /// <summary>
    /// Handles the <see cref="ItemsControl.ContainerPrepared"/> event of the material type combo box.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="ContainerPreparedEventArgs"/> instance containing the event data.</param>
    private void MaterialTypeCombobox_ContainerPrepared(object? sender, ContainerPreparedEventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            // Without this revert, sizing applied while the container was prepared would stay on
            // the combo box items.
            comboBox.RevertContainerPreparedSizing(e);
        }
    }
}
