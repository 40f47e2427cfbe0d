/*
 * Shows the V-Ray scene export limitations dialog. Save stores whether to keep prompting before
 * V-Ray scene export, saves the general settings and closes with true. Cancel closes with false
 * and changes nothing.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using Eltador.Localization;

namespace Eltador.Views.VrayScene
{
    public partial class VrayExportLimitationsDialog : DialogWindow
    {
        private ISettingsDataProvider _settingsDataProvider;

        [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", error: true)]
        public VrayExportLimitationsDialog()
        {
            AvaloniaContext.Current.Resolve(out _settingsDataProvider);

            InitializeComponent();
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The prompt stays on only when the checkbox is explicitly unchecked. A checked or
            // indeterminate box (null) stores false.
            _settingsDataProvider.CurrentSettingsData
                .SetValue<Setting.PromptToVraySceneExport, bool>(DoNotShowAgainCheckBox.IsChecked == false);

            _settingsDataProvider.SaveGeneralSettings();

            Close(true);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }
    }
}
