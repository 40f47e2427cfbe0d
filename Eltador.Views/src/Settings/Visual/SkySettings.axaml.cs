/*
 * Lets the user pick a skybox image file and store its path in the sky settings. The constructor
 * resolves its services from the application container before building the XAML content. A click
 * on the select button starts an async flow that opens a single-file picker, starting in the
 * folder of the current skybox when that folder exists. A valid local path is written to the view
 * model's SkyboxFile. An invalid one raises an error dialog whose OK button opens documentation
 * chosen for the host CAD.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.EltadorSettings;
using static Eltador.EltadorSettings.Setting;
using Eltador.Localization;
using Eltador.ViewModels.Settings.Visual;
using Autofac;
using System.Collections.Generic;
using System.IO;

namespace Eltador.Views.Settings.Visual
{
    public partial class SkySettings : UserControl
    {
        /// <summary>
        /// Its patterns are the union of HdrCross and LongLat, so this one filter shows every
        /// extension the other two accept.
        /// </summary>
        private static readonly FilePickerFileType AllFileTypes = new(VisualSettings.Atmosphere_LoadSkybox_AllFileTypes_Name)
        {
            Patterns = new[] { "*.hdr", "*.bmp", "*.jpg", "*.jpeg", "*.png", "*.tif", "*.tiff", "*.tga" },
            AppleUniformTypeIdentifiers = new[] { "public.image" },
            MimeTypes = new[] { "image/*" }
        };

        private static readonly FilePickerFileType HdrCross = new(VisualSettings.Atmosphere_LoadSkybox_HdrCross_Name)
        {
            Patterns = new[] { "*.hdr" },
            AppleUniformTypeIdentifiers = new[] { "public.hdr" },
            MimeTypes = new[] { "image/vnd.radiance" }
        };

        private static readonly FilePickerFileType LongLat = new(VisualSettings.Atmosphere_LoadSkybox_LongLat_Name)
        {
            Patterns = new[] { "*.bmp", "*.jpg", "*.jpeg", "*.png", "*.tif", "*.tiff", "*.tga" },
            AppleUniformTypeIdentifiers = new[] { "public.image" },
            MimeTypes = new[] { "image/*" }
        };

        private readonly ISettingsData _settingsData;
        private readonly SkyboxValidator _skyboxValidator;
        private readonly ICadEnvironment _cadEnvironment;
        private readonly ShellExecutor _shellExecutor;

        public SkySettings()
        {
            _settingsData = AvaloniaContext.Current.Resolve<SettingsDataProvider>().CurrentSettingsData;
            AvaloniaContext.Current.Resolve(out _skyboxValidator);
            AvaloniaContext.Current.Resolve(out _cadEnvironment);
            AvaloniaContext.Current.Resolve(out _shellExecutor);
            InitializeComponent();
        }

        private void Skybox_OnSelectFile(object sender, RoutedEventArgs e)
        {
            // Marks the click as handled so it does not route further up the tree.
            e.Handled = true;
            // The returned task is not awaited, so the handler returns at once while the picker
            // runs.
            Skybox_OnSelectFileAsync();
        }

        private async Task Skybox_OnSelectFileAsync()
        {
            // DataContext must be a SkySettingsViewModel. SerializedValue is read as the full path
            // of the current skybox, for example "C:\sky\a.hdr", which gives the start folder
            // "C:\sky".
            var initialDirectoryPath = ((SkySettingsViewModel)DataContext!).SkyboxFile.SerializedValue;
            string? initialDirectory;
#pragma warning disable CA1031
            // Any exception from parsing the path falls back to null, as does a folder that does
            // not exist. Null means the picker gets no suggested start location.
            try
#pragma warning restore CA1031
            {
                initialDirectory = Path.GetDirectoryName(initialDirectoryPath);
                if (!Directory.Exists(initialDirectory))
                {
                    initialDirectory = null;
                }
            }
            catch
            {
                initialDirectory = null;
            }

            // VisualRoot must be a TopLevel here, because it supplies the platform storage
            // provider.
            var storageProvider = ((TopLevel)VisualRoot!).StorageProvider;
            var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = VisualSettings.Atmosphere_LoadSkybox_Name,
                FileTypeFilter = new List<FilePickerFileType> { AllFileTypes, HdrCross, LongLat },
                SuggestedStartLocation = initialDirectory != null
                    ? await storageProvider.TryGetFolderFromPathAsync(initialDirectory)
                    : null,
                AllowMultiple = false
            });

            // A cancelled picker returns an empty list, so nothing changes.
            if (files.Count == 1)
            {
                // Items with no local file-system path give null and are ignored.
                if (files[0].TryGetLocalPath() is { } skyboxPath)
                {
                    // The local path is already decoded, so it is validated and stored as is.
                    // Only a path that passes validation reaches the view model. Otherwise the
                    // current skybox setting stays unchanged.
                    if (_skyboxValidator.ValidateSkyboxFile(skyboxPath))
                    {
                        ((SkySettingsViewModel)DataContext!).SkyboxFile.SerializedValue = skyboxPath;
                    }
                    else
                    {
                        // The dialog has only an OK button.
                        var result = await MessageBox.ShowAsync(
                            (EltadorWindow)VisualRoot!,
                            VisualSettings.Atmosphere_LoadSkybox_Error_Title,
                            VisualSettings.Atmosphere_LoadSkybox_Error_Body,
                            footer => footer.WithOkButton(VisualSettings.Atmosphere_LoadSkybox_Error_Button));
                        // Closing the dialog any other way returns a different result, and nothing
                        // else happens.
                        if (result == DialogResult.OK)
                        {
                            // The documentation link depends on which host CAD the environment
                            // reports.
                            _shellExecutor.Execute(ExternalLinks.DocsSkyboxAsBackground(_cadEnvironment.HostCad));
                        }
                    }
                }
            }
        }
    }
}
